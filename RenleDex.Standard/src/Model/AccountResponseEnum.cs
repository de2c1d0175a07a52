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
        UnAuthorizedAccount,
        // The names the app compares a verification answer with (RegistrationCodeActivity).
        AccountRecognized,
        AccountNotRecognized,
        AccountDisabled
    }
}
