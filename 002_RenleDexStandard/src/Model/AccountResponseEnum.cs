namespace RenleDex.Standard.Model
{
    /// <summary>
    /// Confirmed is 0, so an uninitialised value reads as confirmed.
    /// </summary>
    public enum AccountResponseEnum
    {
        Confirmed,
        NotConfirmed,
        BlockedAccount,
        UnAuthorizedAccount
    }
}
