/*
 * Base class for XML data files. The constructor only stores the file name and its directory;
 * Parse loads the document and passes it to the subclass's ParseDocument.
 */
using log4net;
using System.IO;
using System.Xml.Linq;
using System.Xml;

namespace ZusiOSBridge
{
    public abstract class ZDAFile
    {
        private string _filename;
        private string _path;

        protected abstract void ParseDocument(XDocument doc);

        public string Filename
        {
            get { return _filename; }
        }

        public string Path
        {
            get { return _path; }
        }

        public ZDAFile(string filename)
        {
            _filename = filename;
            // Directory with a trailing backslash, used to resolve relative sound file names.
            _path = StringHelper.EnsureTrailingBackslash(System.IO.Path.GetDirectoryName(filename));
        }

        public void Parse()
        {
            // Opens the file read-only and lets other readers share it.
            using (FileStream st = new FileStream(_filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                XDocument doc = XDocument.Load(XmlReader.Create(st));
                ParseDocument(doc);
            }
        }
    }
}
