/*
 * Builds one train's announcement data from a Train XML element and plays its announcements. The
 * constructor looks up the train's timetable in the timetable containers and keeps only the
 * timetable stops that match a station of the given Track. It then derives the origin, terminus
 * and via text either from attributes or from the first and last matched stops. A caller moves the
 * current stop with Reset and SetNextStop and passes a list of sound kinds to PlaySound; each kind
 * reads the current stop or the one after it and queues files through SoundPlayer. AnnouncedExit
 * on the stops is state shared by the full next-stop announcement and the exit-side announcements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using log4net;
using System.Reflection;

namespace ZusiOSBridge
{
    public class Train
    {
        private AnnouncementsFile _parent;
        private Trains _group;
        private string _type;
        private string _number;
        private string _origin;
        /// <summary>
        /// Index into _stops. It starts at 0 and changes only through Reset and SetNextStop, which
        /// keep it in range, so CurrentStop is null only when the train has no stops.
        /// </summary>
        private int _nCurStop;
        private bool _isFirstStationOrigin;
        private TimeTableStop _terminus;
        private int _nTerminus;
        /// <summary>
        /// Matched stops in timetable order; a push-pull part holds only its own share of the
        /// route.
        /// </summary>
        private List<TimeTableStop> _stops = new List<TimeTableStop>();
        private string _announceGreetings;
        private string _announceTrainType;
        private string _displayType;
        private string _typeDisplay;
        /// <summary>
        /// Announce strings of the Via stations that matched the track, joined by '|' and used for
        /// %viaafter%. Null when the attribute is empty.
        /// </summary>
        private string _via;

        static private readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Attributes not in this list are only logged; parsing goes on.
        /// </summary>
        static private List<string> __knownAttributes = new List<string> { "Number", "Type", "Origin",  "Destination", "AnnounceGreetings", "AnnounceTrainType", "DisplayType", "TypeDisplay", "Via" };

        public string AnnounceGreetings { get { return _announceGreetings; } }

        public TimeTableStop CurrentStop
        {
            get { return _nCurStop >= 0 && _nCurStop < _stops.Count ? _stops[_nCurStop] : null; }
        }

        public bool IsInvalid
        {
            // The constructor returns right after finding an empty Number, so every other field of
            // an invalid train stays unset.
            get { return String.IsNullOrEmpty(_number); }
        }

        public bool IsFirstStationOrigin
        {
            get { return _isFirstStationOrigin; }
        }

        public bool IsLastStationTerminus
        {
            // Reference comparison: a terminus made from a Destination name that matches no stop
            // is never the last stop, nor is a train without stops or terminus.
            get { return _terminus != null && _terminus == _stops.LastOrDefault(); }
        }

        public string Number
        {
            get { return _number; }
        }

        public string Origin
        {
            get { return _origin; }
        }

        public AnnouncementsFile Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Sound lists in attributes and announce strings hold several sound files joined by '|'.
        /// </summary>
        static char[] __delim = new[] { '|' };

        public List<TimeTableStop> Stops
        {
            get { return _stops; }
        }

        public TimeTableStop Terminus
        {
            get { return _terminus; }
        }

        public string Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Returns early in two cases: with no Number, which makes the train invalid, or with no
        /// timetable, which leaves the train valid but without stops or terminus. Both
        /// parent.Filename and track.Stations must be set before this runs.
        /// </summary>
        public Train(Track track, AnnouncementsFile parent, Trains group, XElement x, string relTimeTableFile)
        {
            foreach (XAttribute e in x.Attributes())
            {
                if (!__knownAttributes.Contains(e.Name.LocalName))
                {
                    Log.FatalFormat(">>>unknown train attribute '{0}'!", e.Name.LocalName);
                }
            }

            _parent = parent;
            _group = group;
            _number = x.SafeGetAttributeString("Number");
            if (String.IsNullOrEmpty(_number))
                return;
            _type = x.SafeGetAttributeString("Type");
            // For files whose name starts with this prefix, the two listed RE numbers are read as
            // type RB. This also changes what FindTrain matches.
            if (Path.GetFileNameWithoutExtension(parent.Filename).StartsWith("Kbs135"))
            {
                if ((_number == "11100" || _number == "11109") && _type == "RE")
                {
                    _type = "RB";
                }
            }
            _origin = x.SafeGetAttributeString("Origin");
            string destination = x.SafeGetAttributeString("Destination");

            _announceGreetings = x.SafeGetAttributeString("AnnounceGreetings");
            _announceTrainType = x.SafeGetAttributeString("AnnounceTrainType");
            _displayType = x.SafeGetAttributeString("DisplayType");
            _typeDisplay = x.SafeGetAttributeString("TypeDisplay");

            // nSubPos selects the push-pull part: 0 keeps every matched stop, 1 and 2 split the
            // route. pushPullTrain is read only when nSubPos is 1 or 2.
            PushPullTrain pushPullTrain = PushPullTrains.Find(_type, _number, out int nSubPos);
            TimeTable tt = null;
            string path = StringHelper.BuildPath(BridgeServiceProvider.ZusiDataPath, relTimeTableFile);
            TimeTableContainer ttc = TimeTableContainers.GetTimeTableContainer(path);
            if (ttc != null)
            {
                // The second part is looked up under the first part's kind and number, so both
                // parts walk the same timetable.
                string kind = nSubPos == 2 ? pushPullTrain.FirstKind : _type;
                string number = nSubPos == 2 ? pushPullTrain.FirstNumber : _number;
                tt = ttc.GetTimeTableForTrain(kind, number, TimeTableSearchOptions.None);
                if (tt == null)
                {
                    // This wider search only decides whether to log. Its result is discarded, so a
                    // train found only among deco or freight trains still gets no stops.
                    if (ttc.GetTimeTableForTrain(kind, number, TimeTableSearchOptions.SearchDecoTrains | TimeTableSearchOptions.SearchFreightTrains) == null)
                    {
                        Log.DebugFormat("{0}{1}: no timetable found", kind, number);
                    }
                }
            }
            else
            {
                Log.DebugFormat("{0}{1}: timetable container not found: {2}", _type, _number, path);
            }
            // With no timetable, CurrentStop is null and the terminus is unset. Next-stop and exit
            // announcements then play nothing.
            if (tt == null)
                return;

            int n = 0;
            foreach (TimeTableItem stop in tt.Stops)
            {
                // The first track station matching by timetable name (when set), long name or
                // short name, ignoring case, wins. Timetable items that match no station are
                // dropped.
                Station s = track.Stations.FirstOrDefault(st => (!String.IsNullOrEmpty(st.FplNameText) && String.Compare(stop.Betriebsstelle, st.FplNameText, true) == 0) || String.Compare(stop.Betriebsstelle, st.LongName, true) == 0 || String.Compare(stop.Betriebsstelle, st.ShortName, true) == 0);
                if (s != null)
                {
                    // Only matched stations count towards n. The first part keeps stops up to and
                    // including index pushPullTrain.Terminus, the second keeps them from there on,
                    // so both share the switch station.
                    if (nSubPos == 0 || (nSubPos == 1 && n <= pushPullTrain.Terminus) || (nSubPos == 2 && n >= pushPullTrain.Terminus))
                        _stops.Add(new TimeTableStop(stop, s));
                    // n counts every matched station, kept or not, so Terminus indexes the full
                    // matched list. With Terminus 2 and matched stations A, B, C, D, E, part 1
                    // keeps A, B, C and part 2 keeps C, D, E.
                    ++n;
                }
            }

            if (String.IsNullOrEmpty(_origin))
            {
                TimeTableStop stop = _stops.FirstOrDefault();
                // The first stop becomes the origin only if its station has a known abbreviation;
                // otherwise _origin stays empty.
                if (stop == null || BridgeServiceProvider.Betriebsstellen.TryGetAbbrForStation(stop.Station) == false)
                {
                    Log.FatalFormat("{0}{1}: couldn't find a valid origin for '{2}'", _type, _number, _origin);
                }
                else
                {
                    _origin = stop.Station.LongName;
                }
                // Set even when no origin was found.
                _isFirstStationOrigin = true;
            }
            else
            {
                TimeTableStop stop = _stops.FirstOrDefault();
                // Without a matched stop the origin is not the first station.
                _isFirstStationOrigin = stop != null && (String.Compare(stop.Station.LongName, _origin, true) == 0 || String.Compare(stop.Station.ShortName, _origin, true) == 0);
            }

            if (String.IsNullOrEmpty(destination))
            {
                // Without a Destination attribute, the last matched stop becomes the terminus, but
                // only if its station has a known abbreviation.
                TimeTableStop stop = _stops.LastOrDefault();
                if (stop == null || BridgeServiceProvider.Betriebsstellen.TryGetAbbrForStation(stop.Station) == false)
                {
                    Log.FatalFormat("{0}{1}: couldn't find a valid destination for last stop '{2}'", _type, _number, stop != null ? stop.Station.LongName : null);
                }
                else
                {
                    _terminus = stop;
                    _nTerminus = _stops.Count - 1;
                }
            }
            else
            {
                // A given Destination must be a known station name; if it is not, the train gets
                // no terminus.
                if (BridgeServiceProvider.Betriebsstellen.TryGetAbbrForStationName(destination) == false)
                {
                    Log.FatalFormat("{0}{1}: couldn't find a valid destination '{2}'", _type, _number, destination);
                }
                else
                {
                    // nDest only records whether the long or the short name matched. For example,
                    // destination "x" against a last stop with long name "X" gives nDest 1, so the
                    // terminus is that stop and IsLastStationTerminus is true.
                    int nDest = 0;
                    TimeTableStop last = _stops.LastOrDefault();
                    if (last != null && String.Compare(destination, last.Station.LongName, true) == 0)
                        nDest = 1;
                    else if (last != null && String.Compare(destination, last.Station.ShortName, true) == 0)
                        nDest = 2;
                    // A destination off this route, or of a train without matched stops, becomes a
                    // stand-alone terminus with no timetable item.
                    _terminus = (nDest == 0) ? TimeTableStop.CreateTerminus(destination) : last;
                }
            }

            // A missing terminus is only logged. The train is still built, and announcements that
            // need the terminus are skipped later.
            if (_terminus == null)
            {
                Log.FatalFormat("{0}{1}: has no terminus", _type, _number);
            }

            // Via holds short names joined by '|'. With "A|Q|B", where Q is not on this track,
            // _via becomes A's announce, '|', then B's announce.
            string via = x.SafeGetAttributeString("Via");
            if (!String.IsNullOrEmpty(via))
            {
                StringBuilder b = new StringBuilder();
                string[] viaStations = via.Split(__delim);
                foreach (string s in viaStations)
                {
                    Station viaStation = track.Stations.FirstOrDefault(st => String.Compare(s, st.ShortName, true) == 0);
                    if (viaStation != null)
                    {
                        if (b.Length > 0) b.Append('|');
                        b.Append(viaStation.Announce);
                    }
                }
                _via = b.ToString();
            }
        }

        /// <summary>
        /// Plays the parts in list order. Once a Gong kind is seen, the flag stays set for the rest
        /// of the list, so every later part that takes it plays its own gong first.
        /// </summary>
        public void PlaySound(List<SoundKind> sounds, bool cancel)
        {
            bool gong = false;
            foreach (SoundKind k in sounds)
            {
                switch (k)
                {
                    case SoundKind.Gong:
                        // The gong plays with the next part, so it keeps the cancel for it.
                        gong = true;
                        continue;

                    case SoundKind.Greetings:
                        PlayGreetings(gong, cancel);
                        break;

                    case SoundKind.Destination:
                        PlayDestination(gong, false, cancel);
                        break;

                    // For next-stop kinds, the gong plays first with the cancel. The announcement
                    // cancels only when no gong was played before it.
                    case SoundKind.NextStop1:
                        if (gong)
                            PlayGong(cancel);
                        PlayNextStation1(!gong && cancel);
                        break;

                    case SoundKind.NextStop2:
                        if (gong)
                            PlayGong(cancel);
                        PlayNextStation2(!gong && cancel);
                        break;

                    case SoundKind.NextStop3:
                        if (gong)
                            PlayGong(cancel);
                        PlayNextStation3(!gong && cancel);
                        break;

                    // Current-stop, outdoor and exit kinds ignore the gong flag.
                    case SoundKind.CurrentStop:
                        PlayCurrentStop(cancel);
                        break;

                    case SoundKind.OutdoorAnnounce:
                        PlayOutdoorAnnounce(cancel);
                        break;

                    case SoundKind.SideOfExitLeft:
                    case SoundKind.SideOfExitRight:
                    case SoundKind.SideOfExitBoth:
                        AnnounceExit(k, cancel);
                        break;


                    case SoundKind.SideOfExitLeftShort:
                    case SoundKind.SideOfExitRightShort:
                    case SoundKind.SideOfExitBothShort:
                        AnnounceExitShort(k, cancel);
                        break;
                }
                // Only the first part that plays may cancel what is currently playing.
                cancel = false;
            }
        }

        public void Reset()
        {
            _nCurStop = 0;
        }

        /// <summary>
        /// An index out of range returns false and leaves the current stop unchanged.
        /// </summary>
        public bool SetNextStop(int nextStop)
        {
            if (nextStop >= 0 && nextStop < _stops.Count)
            {
                _nCurStop = nextStop;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Plays nothing when this side was already announced for the current stop. If the station
        /// has a configured exit on a different side, the "changed" variant plays instead: a
        /// station with Exit Left asked for Right plays the changed-right file, and a second Right
        /// request then plays nothing.
        /// </summary>
        private void AnnounceExit(SoundKind sound, bool cancel)
        {
            TimeTableStop currentStop = CurrentStop;
            if (currentStop == null)
                return;
            StationExit exit;
            switch (sound)
            {
                case SoundKind.SideOfExitBoth:
                    exit = StationExit.Both;
                    break;

                case SoundKind.SideOfExitLeft:
                    exit = StationExit.Left;
                    break;

                case SoundKind.SideOfExitRight:
                    exit = StationExit.Right;
                    break;

                default:
                    return;
            }

            // Fires for any earlier announcement of this side, including the one made by
            // PlayNextStation3.
            if (currentStop.AnnouncedExit == exit)
                return;

            if (currentStop.Station.Exit != StationExit.None && currentStop.Station.Exit != exit)
            {
                switch (sound)
                {
                    case SoundKind.SideOfExitBoth:
                        SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitBothChangedFile], cancel);
                        break;

                    case SoundKind.SideOfExitLeft:
                        SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitLeftChangedFile], cancel);
                        break;

                    case SoundKind.SideOfExitRight:
                        SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitRightChangedFile], cancel);
                        break;
                }
            }
            else
            {
                switch (sound)
                {
                    case SoundKind.SideOfExitBoth:
                        SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitBothFile], cancel);
                        break;

                    case SoundKind.SideOfExitLeft:
                        SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitLeftFile], cancel);
                        break;

                    case SoundKind.SideOfExitRight:
                        SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitRightFile], cancel);
                        break;
                }
            }
            currentStop.AnnouncedExit = exit;
        }


        /// <summary>
        /// Unlike AnnounceExit, it neither checks nor records AnnouncedExit, so it plays every time
        /// it is asked.
        /// </summary>
        private void AnnounceExitShort(SoundKind sound, bool cancel)
        {
            TimeTableStop currentStop = CurrentStop;
            if (currentStop == null)
                return;

            switch (sound)
            {
                case SoundKind.SideOfExitBothShort:
                    SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitBothShortFile], cancel);
                    break;

                case SoundKind.SideOfExitLeftShort:
                    SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitLeftShortFile], cancel);
                    break;

                case SoundKind.SideOfExitRightShort:
                    SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitRightShortFile], cancel);
                    break;
            }
        }


        /// <summary>
        /// Maps a %name% token, ignoring case, to a sound string that may itself hold several
        /// '|'-joined files. Null means nothing plays. %viabefore% always gives null, and text that
        /// is not a token comes back unchanged.
        /// </summary>
        private string EvaluateSoundVar(string v)
        {
            if (String.Compare(v, "%to%", true) == 0)
            {
                return BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceToFile];
            }
            else if (String.Compare(v, "%destination%", true) == 0)
            {
                return _terminus != null ? _terminus.Station.Announce : null;
            }
            else if (String.Compare(v, "%viabefore%", true) == 0)
            {
                return null;
            }
            else if (String.Compare(v, "%viaafter%", true) == 0)
            {
                return _via;
            }
            else if (v.StartsWith("%") && v.EndsWith("%"))
            {
                Log.WarnFormat("EvaluateSoundVar: unknown var {0}", v);
                return null;
            }
            return v;
        }

        /// <summary>
        /// Null when the current stop is the last one or there are no stops.
        /// </summary>
        private TimeTableStop GetNextStop()
        {
            int n = _nCurStop >= 0 ? _nCurStop + 1 : -1;
            return n >= 0 && n < _stops.Count ? _stops[n] : null;
        }

        /// <summary>
        /// Uses the group's complete destination text when it has one. outdoor selects the filtered
        /// full-volume path in PlaySounds, and a played gong takes the cancel in place of the text.
        /// </summary>
        public void PlayDestination(bool gong, bool outdoor, bool cancel)
        {
            string destination = _group.AnnounceDestinationComplete;
            if (String.IsNullOrEmpty(destination))
            {
                // Fallback with no group text: generic train, "to", then the terminus; nothing is
                // announced without a terminus.
                if (_terminus == null)
                    return;
                destination = String.Format("{0}|{1}|{2}", BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceGenericTrainFile], BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceToFile], _terminus.Station.Announce);
            }
            if (gong)
            {
                PlayGong(cancel);
            }
            PlaySounds(destination.Split(__delim), outdoor, !gong && cancel);
        }


        /// <summary>
        /// Precedence is the train's own greetings, then the group's, then the generic greetings
        /// file. Nothing plays if all three are empty.
        /// </summary>
        private void PlayGreetings(bool gong, bool cancel)
        {
            string greetings = _announceGreetings;
            if (String.IsNullOrEmpty(greetings))
            {
                greetings = _group.AnnounceGreetings;
            }
            if (String.IsNullOrEmpty(greetings))
            {
                greetings = BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceGenericGreetingsFile];
            }
            if (!String.IsNullOrEmpty(greetings))
            {
                if (gong)
                {
                    PlayGong(cancel);
                }
                PlaySounds(greetings.Split(__delim), false, !gong && cancel);
            }
        }

        /// <summary>
        /// Announces the stop after the current one. The stop parameter is the cancel flag, used
        /// for the first file only.
        /// </summary>
        private void PlayNextStation1(bool stop)
        {
            TimeTableStop next = GetNextStop();
            if (next != null)
            {
                SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceNextStopFile], stop);
                Station s = next.Station;
                SoundPlayer.PlaySound(s.Announce, false);
                if (next.Stop.StopOnDemand || next.Station.IsDemandStop)
                {
                    SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.DemandStopAnnounceShort]);
                }
            }
            else
            {
                Log.Debug("No next station");
            }
        }


        /// <summary>
        /// Uses the same next-stop wording as PlayNextStation1, but names the current stop instead
        /// of the following one.
        /// </summary>
        private void PlayNextStation2(bool stop)
        {
            TimeTableStop next = CurrentStop;
            if (next != null)
            {
                SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceNextStopFile], stop);
                Station s = next.Station;
                SoundPlayer.PlaySound(s.Announce, false);
                if (next.Stop.StopOnDemand || next.Station.IsDemandStop)
                {
                    SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.DemandStopAnnounceShort]);
                }
            }
            else
            {
                Log.Debug("No next station");
            }
        }

        /// <summary>
        /// Full announcement of the current stop: name, additional sounds, terminus-only sounds,
        /// then either the demand-stop text or the exit side.
        /// </summary>
        private void PlayNextStation3(bool stop)
        {
            TimeTableStop current = CurrentStop;
            if (current != null)
            {
                Station s = current.Station;
                SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceNextStopFile], stop);
                SoundPlayer.PlaySound(s.Announce, false);
                if (!String.IsNullOrEmpty(s.AdditionalAnnounce))
                {
                    PlaySounds(s.AdditionalAnnounce.Split(__delim), false, false);
                }
                // Reference comparison: only a terminus taken from the stop list can match here,
                // not a stand-alone one.
                if (current == _terminus)
                {
                    if (!String.IsNullOrEmpty(s.AdditionalAnnounceTerminus))
                    {
                        PlaySounds(s.AdditionalAnnounceTerminus.Split(__delim), false, false);
                    }
                }
                if (current.Stop.StopOnDemand || current.Station.IsDemandStop)
                {
                    SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.DemandStopAnnounce]);
                    // Clearing AnnouncedExit lets a later exit-side kind play for this stop.
                    current.AnnouncedExit = StationExit.None;
                }
                else
                {
                    // Recording the side makes a following AnnounceExit for the same side play
                    // nothing. With Exit None, nothing plays and AnnouncedExit stays as it was.
                    switch (s.Exit)
                    {
                        case StationExit.Left:
                            SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitLeftFile]);
                            current.AnnouncedExit = StationExit.Left;
                            break;

                        case StationExit.Right:
                            SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitRightFile]);
                            current.AnnouncedExit = StationExit.Right;
                            break;

                        case StationExit.Both:
                            SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceExitBothFile]);
                            current.AnnouncedExit = StationExit.Both;
                            break;
                    }
                }
            }
            else
            {
                Log.Debug("No current station");
            }
        }

        private void PlayCurrentStop(bool cancel)
        {
            TimeTableStop current = CurrentStop;
            if (current != null)
            {
                SoundPlayer.PlaySound(current.Station.Announce, cancel);
            }
        }

        private void PlayOutdoorAnnounce(bool cancel)
        {
            // Skipped at the terminus. The destination always plays without cancelling, whatever
            // the argument.
            if (CurrentStop != _terminus)
            {
                PlayDestination(false, true, false);
            }
        }

        private void PlayGong(bool cancel)
        {
            SoundPlayer.PlaySound(BridgeServiceProvider.BasicData[BasicAnnouncements.AnnounceGongFile], cancel);
        }

        /// <summary>
        /// Expands tokens first and then plays the files in order. For example, ["%destination%",
        /// "a.ogg"] with a terminus announce of "b.ogg|c.ogg" plays b.ogg, c.ogg, a.ogg.
        /// </summary>
        private void PlaySounds(string[] sounds, bool outdoor, bool stop)
        {
            List<string> play = new List<string>();
            foreach (string s in sounds)
            {
                if (s.StartsWith("%") && s.EndsWith("%"))
                {
                    string e = EvaluateSoundVar(s);
                    if (!String.IsNullOrEmpty(e))
                    {
                        play.AddRange(e.Split(__delim));
                    }
                }
                else
                {
                    play.Add(s);
                }
            }

            foreach (string s in play)
            {
                // Relative names are resolved against the directory of the announcements file.
                string p = StringHelper.IsFullPath(s) ? s : StringHelper.BuildPath(_parent.Path, s);
                if (outdoor)
                {
                    // Outdoor sounds play at full volume, filtered at 1550 Hz.
                    SoundPlayer.PlaySound(p, SoundPlayer.MAX_VOLUME, 1550, stop);
                }
                else
                {
                    SoundPlayer.PlaySound(p, stop);
                }
                stop = false;
            }
        }

    }
}
