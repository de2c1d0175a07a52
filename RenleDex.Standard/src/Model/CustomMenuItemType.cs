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
        ChangeEvent,
        // The keys of the event's menu name translations.
        SocialMenuTitleKey,
        MyTicketsMenuTitleKey,
        MyInformationMenuTitleKey,
        MyInformationLabel,
        ParticipantListMenuTitleKey,
        DialogueLBLMenuTitleKey,
        InformationMenuTitleKey,
        ProgramMenuTitleKey,
        NotesMenuTitleKey,
        ImageGalleryMenuTitleKey,
        SettingsMenuTitleKey,
        LiveMenuTitleKey,
        ChangeEventMenuTitleKey,
        // The key of the dialogue list's own name.
        MoreMessages,
        // The keys the agenda reads its own names under.
        Agenda,
        Programs,
        ProgramStaticText,
        // The key of the event's own name for its participants.
        Attendees,
        // The keys the legacy menu helper (BaseActivityHelper) reads its names under.
        LiveStream,
        PersonalQR,
        Programme,
        Categories,
        ParticipantList,
        ImageArchive
    }
}
