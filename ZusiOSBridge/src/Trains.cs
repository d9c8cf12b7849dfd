/*
 * Reads one group of trains that share a timetable file and group-level announcement texts. Its
 * constructor builds each Train from the child elements, passing itself as the group so trains can
 * fall back to its greetings and destination text. Invalid trains are dropped, and lookups match
 * type and number ignoring case.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ZusiOSBridge
{
    public class Trains
    {
        private Track _track;
        private string _relTimeTablePath;
        private string _announceDestinationComplete;
        private string _announceGreetings;
        private List<Train> _trains = new List<Train>();

        static private readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Unknown attributes are only logged.
        /// </summary>
        static private List<string> __knownAttributes = new List<string> { "AnnounceDestinationComplete", "AnnounceGreetings", "AnnounceTrainType", "Timetable" };

        public string AnnounceDestinationComplete { get { return _announceDestinationComplete; } }
        public string AnnounceGreetings { get { return _announceGreetings; } }
        public int Count { get { return _trains.Count; } }

        public Trains(Track track, AnnouncementsFile parent, XElement x)
        {
            foreach (XAttribute e in x.Attributes())
            {
                if (!__knownAttributes.Contains(e.Name.LocalName))
                {
                    Log.FatalFormat(">>>unknown trains attribute '{0}'!", e.Name.LocalName);
                }
            }
            _track = track;
            // Timetable is required: without it, Attribute returns null and reading Value throws.
            _relTimeTablePath = x.Attribute("Timetable").Value;
            _announceDestinationComplete = x.SafeGetAttributeString("AnnounceDestinationComplete");
            _announceGreetings = x.SafeGetAttributeString("AnnounceGreetings");
            foreach (XElement e in x.Elements("Train"))
            {
                Train t = new Train(track, parent, this, e, _relTimeTablePath);
                // Trains without a Number are not kept, so Count and the lookups never see them.
                if (!t.IsInvalid)
                    _trains.Add(t);
            }
        }

        /// <summary>
        /// Returns the first match in document order, or null.
        /// </summary>
        public Train FindTrain(string kind, string number)
        {
            foreach (Train e in _trains)
            {
                if (String.Compare(e.Type, kind, true) == 0 && String.Compare(e.Number, number, true) == 0)
                {
                    return e;
                }
            }

            return null;
        }


        /// <summary>
        /// Same match rule as FindTrain, but only reports whether a match exists.
        /// </summary>
        public bool RevFindTrain(string kind, string number)
        {
            return _trains.Find(t => String.Compare(t.Type, kind, true) == 0 && String.Compare(t.Number, number, true) == 0) != null;
        }
    }
}
