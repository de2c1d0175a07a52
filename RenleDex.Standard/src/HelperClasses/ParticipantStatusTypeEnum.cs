namespace RenleDex.Standard.HelperClasses
{
    /// <summary>
    /// Values follow declaration order, 0 to 4; ErrorOccured is 3.
    /// </summary>
    public enum ParticipantStatusTypeEnum
    {
        ParticipantExists,
        ParticipantNotExists,
        ParticipantDeletedSuccessfully,
        ErrorOccured,
        Deleted
    }
}
