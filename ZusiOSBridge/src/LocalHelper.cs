using System;
using System.Xml.Linq;

namespace ZusiOSBridge
{
    /// <summary>
    /// Attribute readers for the data files. A missing element, a missing attribute or a value that
    /// doesn't parse gives null or the default.
    /// </summary>
    public static class LocalHelper
    {
        public static string SafeGetAttributeString(this XElement x, string name)
        {
            XAttribute attr = x != null ? x.Attribute(name) : null;
            return attr != null ? attr.Value : null;
        }

        public static int SafeGetAttributeInt(this XElement x, string name, int defaultValue)
        {
            int value;
            return Int32.TryParse(x.SafeGetAttributeString(name), out value) ? value : defaultValue;
        }

        public static bool SafeGetAttributeBool(this XElement x, string name, bool defaultValue)
        {
            bool value;
            return Boolean.TryParse(x.SafeGetAttributeString(name), out value) ? value : defaultValue;
        }
    }
}
