namespace ZusiOSBridge
{
    /// <summary>
    /// Side of the train on which passengers leave at a station.
    /// </summary>
    public enum StationExit
    {
        None,
        Left,
        Right,
        Both
    }
}
