namespace EventApp.Core.HelperClasses;

/// <summary>
/// Source category for video on demand.
/// </summary>
public enum MuxVodType
{
    Program = 0x00,
    Event = 0x01,
    CustomCategory = 0x02,
    Live = 0x03,
    // A recorded video of an information item.
    VOD = 0x04,
    // A recorded video played as it is (the session detail's YouTube and Vimeo links).
    VodNormal = 0x05,
    // The event's live stream, and one of the streams that run at the same time, as the players tell them.
    LiveStreaming = 0x06,
    ConcurrentLiveStreaming = 0x07
}
