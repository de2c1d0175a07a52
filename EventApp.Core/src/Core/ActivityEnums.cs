namespace EventApp.Core
{
    /// <summary>
    /// Where the chat was opened from, as the COME_FROM byte of its intent: the legacy menu's live
    /// video opens it with LiveVideo, the code the drawer gives the chat of a live stream.
    /// </summary>
    public enum ActivityEnums : sbyte
    {
        LiveVideo = 7
    }
}
