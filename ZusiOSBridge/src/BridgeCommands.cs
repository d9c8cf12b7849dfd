namespace ZusiOSBridge
{
    /// <summary>
    /// Commands of the client protocol, sent as little-endian 32-bit ints. The first four come from
    /// the client, the last two go to every client around each sound.
    /// </summary>
    public enum BridgeCommands
    {
        CMD_SET_TRAIN = 1,
        CMD_RESET_TRAIN = 2,
        CMD_SET_NEXT_STOP = 3,
        CMD_PLAY_SOUND = 4,
        CMD_WILL_PLAY_SOUND = 100,
        CMD_DID_PLAY_SOUND = 101
    }
}
