/*
 * Holds one timetable train number that no announcements file matched.
 */
namespace TestZusiOSBridge
{
    class MissingTrain
    {
        public string Filename { get; set; }
        public string Kind { get; set; }
        public string Number { get; set; }
    }
}
