using System;
using System.Linq;

namespace ZusiOSBridge
{
    /// <summary>
    /// Folders below Timetables whose files are not read, from the FolderBlacklist setting.
    /// </summary>
    static class FolderBlacklist
    {
        /// <summary>
        /// The path is relative to Timetables; every part but the last (the file name) is a folder.
        /// </summary>
        public static bool IsBlacklisted(String path)
        {
            string[] parts = path.Split('\\', '/');
            return parts.Take(parts.Length - 1).Any(folder => Properties.Settings.Default.FolderBlacklist.Cast<string>().Any(b => String.Compare(folder, b, true) == 0));
        }
    }
}
