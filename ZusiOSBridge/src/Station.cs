/*
 * Describes one timetable station and locates its announcement sound file; the station is built
 * either from an XML element or, for a terminus, from a bare name. Unknown attributes are only
 * logged, and missing ones leave fields null or at their defaults. The name properties fall back
 * from timetable text to short name to long name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using log4net;

namespace ZusiOSBridge
{
    public class Station
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Attribute names accepted without a log entry; each is matched case-sensitively against
        /// the local name.
        /// </summary>
        static List<String> __knownAttributes = new List<String>{ "AnnounceExit", "AdditionalAnnounce", "AdditionalAnnounceTerminus", "FplNameText", "Name", "DemandStop" };
        private string _announce;
        private string _additionalAnnounce;
        private string _additionalAnnounceTerminus;
        private StationExit _exit;
        private string _fplNameText;
        private string _longName;
        private string _shortName;
        private bool _demandStop;
        public string Announce { get { return _announce; } }
        public string AdditionalAnnounce { get { return _additionalAnnounce; } }
        public string AdditionalAnnounceTerminus { get { return _additionalAnnounceTerminus; } }
        public StationExit Exit { get { return _exit; } }
        /// <summary>
        /// Falls back twice: with neither FplNameText nor a Name attribute, this yields the
        /// element's text, the long name.
        /// </summary>
        public string FplNameText { get { return String.IsNullOrEmpty(_fplNameText) ? ShortName : _fplNameText; } }
        public bool IsDemandStop { get { return _demandStop; } }
        public string LongName { get { return _longName; } }
        public string ShortName { get { return String.IsNullOrEmpty(_shortName) ? _longName : _shortName; } }
        /// <summary>
        /// A terminus has no XML, so both names are the given name and every other field keeps its
        /// default.
        /// </summary>
        public static Station CreateTerminus(String longName)
        {
            return new Station(longName);
        }
        public Station(XElement x, String path)
        {
            foreach (XAttribute attr in x.Attributes())
            {
                if (!__knownAttributes.Contains(attr.Name.LocalName))
                {
                    Log.FatalFormat(">>>unknown station attribute '{0}'!", attr.Name.LocalName);
                }
            }
            String exit = LocalHelper.SafeGetAttributeString(x, "AnnounceExit");
            if (!String.IsNullOrEmpty(exit))
            {
                // Only the exact lowercase values are mapped; anything else leaves _exit at the
                // enum default.
                if (exit == "left") _exit = StationExit.Left;
                else if (exit == "right") _exit = StationExit.Right;
                else if (exit == "both") _exit = StationExit.Both;
            }
            _additionalAnnounce = LocalHelper.SafeGetAttributeString(x, "AdditionalAnnounce");
            _additionalAnnounceTerminus = LocalHelper.SafeGetAttributeString(x, "AdditionalAnnounceTerminus");
            _shortName = LocalHelper.SafeGetAttributeString(x, "Name");
            // The element's text content, which also includes the text of any child elements.
            _longName = x.Value;
            _fplNameText = LocalHelper.SafeGetAttributeString(x, "FplNameText");
            _demandStop = LocalHelper.SafeGetAttributeBool(x, "DemandStop", false);
            // Runs last in each constructor because it passes this station to the abbreviation
            // lookup.
            InitAnnounce();
        }
        private Station(String longName)
        {
            _shortName = _longName = longName;
            InitAnnounce();
        }
        private void InitAnnounce()
        {
            String announceFile = String.Format("{0}.ogg", BridgeServiceProvider.Betriebsstellen.GetAbbrForStation(this));
            _announce = StringHelper.BuildPath(BridgeServiceProvider.ZusiDataPath, @"Timetables\Deutschland\Infrastrukturdaten\ZusiDisplay\Stationen", announceFile);
            // The path is kept even when the file is missing; only a warning is logged.
            if (!File.Exists(_announce))
            {
                Log.WarnFormat("station announcement file '{0}' for station '{1}' doesn't exist!", announceFile, this._longName);
            }
        }
    }
}
