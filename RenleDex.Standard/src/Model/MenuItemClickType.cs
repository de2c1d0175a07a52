namespace RenleDex.Standard.Model
{
  /// <summary>
  /// Null is 0, so an unset value means no menu item.
  /// </summary>
  public enum MenuItemClickType
  {
    Null,
    MyTickets,
    Program,
    Information,
    PinnedInformation,
    Participant,
    Dialogue,
    Social,
    Settings,
    Notes,
    ImageGallery,
    ActivityFeed,
    MyInformation,
    WebApp,
    CheckIn,
    // No menu entry chosen (the event list resets to it).
    None,
    // The start page: no menu entry is marked (a push opening a dialogue sets it).
    Dashboard,
    // The names the legacy menu helper (BaseActivityHelper) gives the same entries.
    Ticket = MyTickets,
    Polls = Dialogue,
    SocialWalll = Social,
    Setting = Settings,
    CustomFolder = PinnedInformation,
    WebAccess = WebApp
  }
}
