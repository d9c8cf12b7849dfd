/*
 * Joins Windows-style paths with backslashes and recognises absolute paths.
 */
using System;
using System.Linq;
using System.Text;

namespace ZusiOSBridge
{
    static class StringHelper
    {
        /// <summary>
        /// Every part except the last gets a trailing backslash, and then doubled backslashes
        /// collapse: dir C:\Zusi with Data and x.ogg gives C:\Zusi\Data\x.ogg. With no components,
        /// dir is returned unchanged.
        /// </summary>
        public static String BuildPath(String dir, params String[] components)
        {
            StringBuilder sb = new StringBuilder();
            if (components.Length > 0)
            {
                sb.Append(EnsureTrailingBackslash(dir));
                for (int i = 0; i < components.Length - 1; ++i)
                {
                    sb.Append(EnsureTrailingBackslash(components[i]));
                }
                sb.Append(components[components.Length - 1]);
            }
            else
            {
                sb.Append(dir);
            }
            return sb.ToString().Replace("\\\\", "\\");
        }
        /// <summary>
        /// A drive letter path, or one from the root ('/') as Mono gives them.
        /// </summary>
        public static bool IsFullPath(String path)
        {
            return !String.IsNullOrEmpty(path) && (path[0] == '/' || path.Length >= 2 && path[1] == ':');
        }
        /// <summary>
        /// s must not be empty, since Last throws on an empty sequence.
        /// </summary>
        public static String EnsureTrailingBackslash(String s)
        {
            return s.Last<char>() != '\\' ? s + "\\" : s;
        }
    }
}
