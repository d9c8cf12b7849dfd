namespace ZusiOSBridge
{
    /// <summary>
    /// The announcements every train shares; each name is an attribute of grunddaten.zda.
    /// </summary>
    public enum BasicAnnouncements
    {
        AnnounceGongFile,
        AnnounceGenericGreetingsFile,
        AnnounceGenericTrainFile,
        AnnounceToFile,
        AnnounceNextStopFile,
        DemandStopAnnounce,
        DemandStopAnnounceShort,
        AnnounceExitLeftFile,
        AnnounceExitRightFile,
        AnnounceExitBothFile,
        AnnounceExitLeftChangedFile,
        AnnounceExitRightChangedFile,
        AnnounceExitBothChangedFile,
        AnnounceExitLeftShortFile,
        AnnounceExitRightShortFile,
        AnnounceExitBothShortFile
    }
}
