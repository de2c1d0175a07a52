namespace RenleDex.Standard.Model
{
    /// <summary>
    /// Shares names with MenuItemClickType but not its numbering, so cast between them by name,
    /// never by value.
    /// </summary>
    public enum CustomMenuItemType
    {
        MyTickets,
        WatchLive,
        ActivityFeed,
        Program,
        Information,
        Dialogue,
        Participants,
        Notes,
        ImageGallery,
        Settings,
        MyInformation,
        ChangeEvent
    }
}
