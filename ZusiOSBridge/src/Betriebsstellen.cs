using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZusiOSBridge
{
    /// <summary>
    /// betriebsstellen.zda: the abbreviation of each station name. The abbreviation names the
    /// station's announcement, Stationen\&lt;Abbr&gt;.ogg.
    /// </summary>
    public class Betriebsstellen : ZDAFile
    {
        private Dictionary<string, string> _abbrs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Betriebsstellen(string filename)
            : base(filename)
        {
        }

        protected override void ParseDocument(XDocument doc)
        {
            foreach (XElement x in doc.Root.Elements("Betriebsstelle"))
            {
                string name = x.SafeGetAttributeString("Name");
                if (name != null && !_abbrs.ContainsKey(name))
                {
                    _abbrs.Add(name, x.SafeGetAttributeString("Abbr"));
                }
            }
        }

        /// <summary>
        /// Tries the station's timetable name, then its long and its short name; null when none is
        /// listed.
        /// </summary>
        public string GetAbbrForStation(Station station)
        {
            return GetAbbrForStationName(station.FplNameText) ?? GetAbbrForStationName(station.LongName) ?? GetAbbrForStationName(station.ShortName);
        }

        public bool TryGetAbbrForStation(Station station)
        {
            return GetAbbrForStation(station) != null;
        }

        public bool TryGetAbbrForStationName(string name)
        {
            return GetAbbrForStationName(name) != null;
        }

        private string GetAbbrForStationName(string name)
        {
            string abbr;
            return name != null && _abbrs.TryGetValue(name, out abbr) ? abbr : null;
        }
    }
}
