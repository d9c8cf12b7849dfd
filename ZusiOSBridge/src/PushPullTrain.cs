using System;

namespace ZusiOSBridge
{
    /// <summary>
    /// One PushPullTrains setting "Kind.Number:Kind.Number:N": the first train runs the timetable
    /// up to the stop with index N, where the second train takes over.
    /// </summary>
    class PushPullTrain
    {
        public string FirstKind { get; private set; }
        public string FirstNumber { get; private set; }
        public string SecondKind { get; private set; }
        public string SecondNumber { get; private set; }
        public int Terminus { get; private set; }

        public PushPullTrain(String setting)
        {
            string[] parts = setting.Split(':');
            string[] first = parts[0].Split('.');
            string[] second = parts[1].Split('.');
            FirstKind = first[0];
            FirstNumber = first[1];
            SecondKind = second[0];
            SecondNumber = second[1];
            Terminus = Int32.Parse(parts[2]);
        }
    }
}
