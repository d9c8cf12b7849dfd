using System;

namespace ZusiOSBridge
{
    /// <summary>
    /// Which timetables besides the passenger trains a timetable search may return.
    /// </summary>
    [Flags]
    public enum TimeTableSearchOptions
    {
        None = 0,
        SearchDecoTrains = 1,
        SearchFreightTrains = 2
    }
}
