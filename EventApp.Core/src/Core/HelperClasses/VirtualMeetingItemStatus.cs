namespace EventApp.Core.HelperClasses;

/// <summary>
/// The default value 0 is None.
/// </summary>
public enum VirtualMeetingItemStatus
{
    None = 0x00,
    NotStartedYet = 0x01,
    Started = 0x02,
    Ended = 0x03,
    Deleted = 0x04,
    // The names the menu uses for a stream not yet started and for one without a status.
    Upcoming = NotStartedYet,
    NotAvailable = None,
    // The name the session detail uses for a meeting not started yet.
    InFuture = NotStartedYet,
    // The names the legacy menu helper (BaseActivityHelper) uses for a stream not started yet and one
    // that has ended.
    NOT_ACTIVE_YET = NotStartedYet,
    ALREADY_DONE = Ended
}
