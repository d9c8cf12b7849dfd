using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZusiOSBridge
{
    /// <summary>
    /// grunddaten.zda: the root element's attributes name the file of each basic announcement.
    /// </summary>
    public class BasicData : ZDAFile
    {
        private Dictionary<BasicAnnouncements, string> _files = new Dictionary<BasicAnnouncements, string>();

        public BasicData(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// The full path of the announcement; a relative name is taken from this file's folder. null
        /// when it isn't set.
        /// </summary>
        public string this[BasicAnnouncements announcement]
        {
            get
            {
                string file;
                if (!_files.TryGetValue(announcement, out file) || String.IsNullOrEmpty(file))
                    return null;
                return StringHelper.IsFullPath(file) ? file : StringHelper.BuildPath(Path, file);
            }
        }

        protected override void ParseDocument(XDocument doc)
        {
            foreach (XAttribute attr in doc.Root.Attributes())
            {
                BasicAnnouncements announcement;
                if (Enum.TryParse(attr.Name.LocalName, out announcement))
                {
                    _files[announcement] = attr.Value;
                }
            }
        }
    }
}
