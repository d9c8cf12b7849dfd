using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZusiOSBridge
{
    /// <summary>
    /// Announcements file (.zda) of one or more routes; each Track element of the root is a route.
    /// </summary>
    public class AnnouncementsFile : ZDAFile
    {
        private List<Track> _tracks = new List<Track>();

        public int TrainCount
        {
            get { return _tracks.Sum(t => t.TrainCount); }
        }

        public AnnouncementsFile(string filename)
            : base(filename)
        {
        }

        protected override void ParseDocument(XDocument doc)
        {
            foreach (XElement x in doc.Root.Elements("Track"))
            {
                Track track = new Track(this, x, Path);
                track.RouteId = x.SafeGetAttributeInt("RouteId", 0);
                _tracks.Add(track);
            }
        }

        /// <summary>
        /// Returns the first track's match in file order, or null.
        /// </summary>
        public Train FindTrain(string kind, string number)
        {
            foreach (Track t in _tracks)
            {
                Train q = t.FindTrain(kind, number);
                if (q != null) return q;
            }
            return null;
        }

        public bool RevFindTrain(string kind, string number)
        {
            return _tracks.Any(t => t.RevFindTrain(kind, number));
        }
    }
}
