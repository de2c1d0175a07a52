namespace EventApp
{
    /// <summary>
    /// Names of stored values; a member's name is the key (the same names SecureKeys and Constants
    /// use).
    /// </summary>
    public enum SecureStorageEnum
    {
        AuthToken,
        GlobalEventId,
        GlobalEventCode,
        SelectedTags,
        MyProgramReminders
    }
}
