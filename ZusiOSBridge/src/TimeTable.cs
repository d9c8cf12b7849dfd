/*
 * Loads the simulator's timetable data into memory and answers lookups by train kind and number.
 * Every .trn train file under the data path's Timetables folder is parsed into a TimeTable, which
 * holds the train's kind, number, deco and passenger flags and its stop rows. These are kept in
 * one process-wide list that is built on the first call to a static TimeTables method. Each .fpn
 * container file is then parsed and resolves its trains against that list by full path, sorting
 * them into passenger, deco and freight lists. Container lookups search the passenger list first
 * and the other two lists only when the caller's option flags ask for them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using log4net;

namespace ZusiOSBridge
{
    /// <summary>
    /// One timetable row; it counts as a stop only when both arrival and departure are set.
    /// </summary>
    public class TimeTableItem
    {
        private string _betriebsstelle;
        private bool _isStop;
        private bool _stopOnDemand;
        public string Betriebsstelle { get { return _betriebsstelle; } }
        public bool IsStop { get { return _isStop; } }
        public bool StopOnDemand { get { return _stopOnDemand; } }
        public TimeTableItem(XElement x)
        {
            // A missing attribute yields null or empty here, so a row with only a departure time,
            // such as a pass-through, is not a stop.
            String ank = LocalHelper.SafeGetAttributeString(x, "Ank");
            String abf = LocalHelper.SafeGetAttributeString(x, "Abf");
            _isStop = !String.IsNullOrEmpty(ank) && !String.IsNullOrEmpty(abf);
            _betriebsstelle = LocalHelper.SafeGetAttributeString(x, "Betrst");
            // An entry value of 2 marks a request stop.
            _stopOnDemand = LocalHelper.SafeGetAttributeInt(x, "FplEintrag", 0) == 2;
        }
    }
    public class TimeTable
    {
        private string _filename;
        private string _gattung;
        private string _number;
        private bool _deko;
        /// <summary>
        /// Set only by ParseDocument, and only for non-deco trains whose type is 1; it stays false
        /// otherwise.
        /// </summary>
        private Boolean _passengerTrain;
        private List<TimeTableItem> _stops = new List<TimeTableItem>();
        public string Filename { get { return _filename; } }
        public string Gattung { get { return _gattung; } }
        public bool IsDecoTrain { get { return _deko; } }
        public bool IsPassengerTrain { get { return _passengerTrain; } }
        public string Number { get { return _number; } }
        /// <summary>
        /// Returns the live list, not a copy, so a caller that changes it changes this timetable.
        /// </summary>
        public List<TimeTableItem> Stops { get { return _stops; } }
        public TimeTable(string filename)
        {
            _filename = filename;
            // The stream is opened read-only with shared read access and closed once
            // XDocument.Load has read the whole document.
            using (FileStream s = new FileStream(_filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ParseDocument(XDocument.Load(XmlReader.Create(s)));
            }
        }
        /// <summary>
        /// The number may list several numbers joined by '_'; any one of them matches,
        /// case-insensitively.
        /// </summary>
        public bool Match(string kind, string number)
        {
            if (String.Compare(_gattung, kind, true) == 0)
            {
                // Example: a number of "1234_1236" with kind "RE" matches ("re", "1236"). It does
                // not match ("RE", "1234_1236"), because each part is compared on its own.
                String[] split = _number.Split('_');
                foreach (String s in split)
                {
                    if (String.Compare(s, number, true) == 0) return true;
                }
            }
            return false;
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Example output: "RE 1234 (P)" for a passenger train, or "RE 1234" otherwise.
            sb.Append(_gattung);
            sb.Append(" ");
            sb.Append(_number);
            if (_passengerTrain)
            {
                sb.Append(" (P)");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Stops are collected only for non-deco trains with train type 1; other trains keep an
        /// empty stop list.
        /// </summary>
        private void ParseDocument(XDocument doc)
        {
            // Kind, number and flags all come from the single Zug child of the root element.
            XElement zug = doc.Root.Element("Zug");
            _gattung = LocalHelper.SafeGetAttributeString(zug, "Gattung");
            _number = LocalHelper.SafeGetAttributeString(zug, "Nummer");
            // Any non-zero Dekozug value marks a deco train, and a missing attribute counts as 0.
            _deko = LocalHelper.SafeGetAttributeInt(zug, "Dekozug", 0) != 0;
            if (!_deko)
            {
                // A missing Zugtyp defaults to 0, so such a train is treated as non-passenger and
                // gets no stops.
                int zugtyp = LocalHelper.SafeGetAttributeInt(zug, "Zugtyp", 0);
                if (zugtyp == 1)
                {
                    _passengerTrain = true;

                    foreach (XElement e in zug.Elements("FahrplanEintrag"))
                    {
                        TimeTableItem i = new TimeTableItem(e);
                        if (i.IsStop)
                        {
                            _stops.Add(i);
                        }
                    }
                }
            }
        }        
    }
    public class TimeTables
    {
        private static TimeTables _instance = null;
        private TimeTables()
        {
            EnumerateTimeTables();
        }
        /// <summary>
        /// Loads every .trn file under Timetables at first use; paths relative to that root are
        /// checked against the blacklist.
        /// </summary>
        private void EnumerateTimeTables()
        {
            // The root is built by plain concatenation, so ZusiDataPath must end with a backslash.
            // Example: with root "D:\Z\Timetables\" and file "D:\Z\Timetables\A\b.trn", the
            // blacklist sees "A\b.trn".
            String root = BridgeServiceProvider.ZusiDataPath + "Timetables\\";
            foreach (String filename in System.IO.Directory.EnumerateFiles(root, "*.trn", System.IO.SearchOption.AllDirectories))
            {
                String partOfFilename = filename.Substring(root.Length);
                if (!FolderBlacklist.IsBlacklisted(partOfFilename))
                {
                    // Files are parsed eagerly. If any file throws, the exception leaves the
                    // constructor, _instance stays null, and the next call scans again.
                    _timeTables.Add(new TimeTable(filename));
                }
            }
        }
        private static TimeTables GetInstance()
        {
            if (_instance == null)
            {
                _instance = new TimeTables();
            }
            return _instance;
        }
        private List<TimeTable> _timeTables = new List<TimeTable>();
        private TimeTable GetTimeTableByFile_impl(string filename)
        {
            // Both sides pass through GetFullPath, so relative paths or differently cased
            // spellings still match. The first match in enumeration order is returned, or null
            // when there is none.
            return _timeTables.Find(t => String.Compare(Path.GetFullPath(t.Filename), Path.GetFullPath(filename), true) == 0);
        }
        private TimeTable GetTimeTableForTrain_impl(string kind, string number)
        {
            return _timeTables.Find(t => t.Match(kind, number));
        }
        public static TimeTable GetTimeTableByFile(string filename)
        {
            return GetInstance().GetTimeTableByFile_impl(filename);
        }
        private void Init_impl()
        {
        }
        private List<TimeTable> GetTimeTables_impl(Predicate<TimeTable> match)
        {
            // FindAll returns a new list in enumeration order, which is empty when nothing
            // matches.
            return _timeTables.FindAll(match);
        }
        public static List<TimeTable> GetTimeTables(Predicate<TimeTable> match)
        {
            return GetInstance().GetTimeTables_impl(match);
        }
        /// <summary>
        /// The loading happens in the constructor reached through GetInstance, so calling Init
        /// forces the full scan up front; Init_impl itself does nothing.
        /// </summary>
        public static void Init()
        {
            GetInstance().Init_impl();
        }
    }

    /// <summary>
    /// Timetable file that sorts its trains into passenger, deco and freight lists.
    /// </summary>
    class TimeTableContainer : ZDAFile
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private List<TimeTable> _decos = new List<TimeTable>();
        private List<TimeTable> _freights = new List<TimeTable>();
        /// <summary>
        /// Holds the passenger trains; _decos and _freights hold the rest.
        /// </summary>
        private List<TimeTable> _items = new List<TimeTable>();

        public TimeTableContainer(String filename) : base(filename)
        {
        }
        /// <summary>
        /// Passenger trains are searched first; deco and then freight trains only when the option
        /// flags allow it.
        /// </summary>
        public TimeTable GetTimeTableForTrain(String kind, String number, TimeTableSearchOptions options)
        {
            // Within each list the first matching timetable wins. Null is returned when no allowed
            // list matches.
            TimeTable result = _items.Find(t => t.Match(kind, number));
            if (result == null && options.HasFlag(TimeTableSearchOptions.SearchDecoTrains))
            {
                result = _decos.Find(t => t.Match(kind, number));
            }
            if (result == null && options.HasFlag(TimeTableSearchOptions.SearchFreightTrains))
            {
                result = _freights.Find(t => t.Match(kind, number));
            }
            return result;
        }
        public bool Match(String path)
        {
            // Compares full paths case-insensitively, as GetTimeTableByFile does for train files.
            return String.Compare(System.IO.Path.GetFullPath(this.Filename), System.IO.Path.GetFullPath(path), true) == 0;
        }
        protected override void ParseDocument(XDocument doc)
        {
            IEnumerable<XElement> fpls = doc.Root.Elements("Fahrplan");
            // Calling Elements on the sequence gathers the Zug children of every Fahrplan element,
            // not only the first one.
            foreach (XElement itemZug in fpls.Elements("Zug"))
            {
                XElement itemDatei = itemZug.Element("Datei");
                // Looks up the train in the global list by full path, compared case-insensitively.
                String filename = StringHelper.BuildPath(BridgeServiceProvider.ZusiDataPath, LocalHelper.SafeGetAttributeString(itemDatei, "Dateiname"));

                // The first container parse triggers the scan of all .trn files if TimeTables has
                // not been built yet.
                TimeTable trn = TimeTables.GetTimeTableByFile(filename);
                if (trn != null)
                {
                    // Deco is checked first. Freight is everything else, meaning any non-deco
                    // train whose type is not 1.
                    if (trn.IsDecoTrain)
                    {
                        _decos.Add(trn);
                    }
                    else if (trn.IsPassengerTrain)
                    {
                        _items.Add(trn);
                    }
                    else
                    {
                        _freights.Add(trn);
                    }
                }
                else
                {
                    // A train that cannot be resolved is only logged; the remaining trains of the
                    // container are still sorted.
                    Log.FatalFormat("{0}: file not found: {1}", Filename, filename);
                }
            }
        }        
    }

    class TimeTableContainers
    {
        private static TimeTableContainers _instance = null;
        private TimeTableContainers()
        {
            EnumerateTimeTableContainers();
        }

        private void EnumerateTimeTableContainers()
        {
            String root = BridgeServiceProvider.ZusiDataPath + "Timetables\\";
            foreach (String filename in System.IO.Directory.EnumerateFiles(root, "*.fpn", System.IO.SearchOption.AllDirectories))
            {
                // This one container file is skipped by a case-insensitive full-path comparison,
                // before the blacklist is consulted.
                if (String.Compare(filename, root + @"Deutschland\Marschbahn\Eiderstedtquerbahn.fpn", true) == 0)
                {
                    continue;
                }
                String partOfFilename = filename.Substring(root.Length);
                if (!FolderBlacklist.IsBlacklisted(partOfFilename))
                {
                    TimeTableContainer ttc = new TimeTableContainer(filename);
                    // Each container is parsed as soon as it is found, so its trains are resolved
                    // while the registry is being built.
                    ttc.Parse();
                    _timeTableContainers.Add(ttc);
                }
            }
        }

        private static TimeTableContainers GetInstance()
        {
            if (_instance == null)
            {
                _instance = new TimeTableContainers();
            }
            return _instance;
        }
        private List<TimeTableContainer> _timeTableContainers = new List<TimeTableContainer>();
        private TimeTableContainer GetTimeTableContainer_impl(string path)
        {
            // Returns the first container whose full path matches, or null when none does.
            return _timeTableContainers.Find(t => t.Match(path));
        }
        public static TimeTableContainer GetTimeTableContainer(String path)
        {
            return GetInstance().GetTimeTableContainer_impl(path);
        }
    }
}
