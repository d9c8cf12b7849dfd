/*
 * Holds one route's stations and its groups of trains, both read from an XML element, and searches
 * across all groups for a train by type and number.
 */
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Xml.Linq;

namespace ZusiOSBridge
{
    public class Track
    {
        public int RouteId
        {
            get; set;
        }

        public List<Station> Stations
        {
            get { return _stations; }
        }

        public int TrainCount
        {
            get { return _trains.Sum(t => t.Count); }
        }

        List<Trains> _trains = new List<Trains>();
        List<Station> _stations = new List<Station>();


        /// <summary>
        /// Stations must be loaded before the trains: each Train constructor matches its timetable
        /// stops against this track's Stations list.
        /// </summary>
        public Track(AnnouncementsFile parent, XElement x, string path)
        {
            foreach (XElement e in x.Elements("Station"))
            {
                _stations.Add(new Station(e, path));
            }

            foreach (XElement s in x.Elements("Trains"))
            {
                _trains.Add(new Trains(this, parent, s));
            }
        }

        /// <summary>
        /// Groups are searched in document order and the first hit wins; null when no group has the
        /// train.
        /// </summary>
        public Train FindTrain(string kind, string number)
        {
            foreach (Trains e in _trains)
            {
                Train q = e.FindTrain(kind, number);
                if (q != null) return q;
            }

            return null;
        }

        public bool RevFindTrain(string kind, string number)
        {
            foreach (Trains e in _trains)
            {
                if (e.RevFindTrain(kind, number))
                    return true;
            }
            return false;
        }
    }
}
