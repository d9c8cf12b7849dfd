namespace ZusiOSBridge
{
    /// <summary>
    /// Announcement a client asks for; the protocol sends it as an int.
    /// </summary>
    public enum SoundKind
    {
        Gong = 0,
        Greetings,
        Destination,
        NextStop1,
        NextStop2,
        NextStop3,
        CurrentStop,
        OutdoorAnnounce,
        SideOfExitLeft,
        SideOfExitRight,
        SideOfExitBoth,
        SideOfExitLeftShort,
        SideOfExitRightShort,
        SideOfExitBothShort
    }
}
