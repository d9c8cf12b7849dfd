/*
 * Pairs a timetable entry with the track station it was matched to, and records which exit side
 * was last announced for that stop.
 */
namespace ZusiOSBridge
{
    public class TimeTableStop
    {
        public TimeTableItem Stop
        {
            get; private set;
        }

        public Station Station
        {
            get; private set;
        }

        public StationExit AnnouncedExit
        {
            get; set;
        }


        /// <summary>
        /// A stand-alone terminus has a null Stop, so code that reads Stop must check for null when
        /// given such a stop.
        /// </summary>
        public static TimeTableStop CreateTerminus(string longName)
        {
            return new TimeTableStop(null, Station.CreateTerminus(longName));
        }

        public TimeTableStop(TimeTableItem stop, Station station)
        {
            Stop = stop;
            Station = station;
            AnnouncedExit = StationExit.None;
        }
    }
}
