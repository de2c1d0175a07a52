namespace EventApp
{
    /// <summary>
    /// The application's authentication modes, as ApplicationInformation.authenticationMode names them.
    /// </summary>
    public enum ConfirmationMode
    {
        Confirmedemail
    }
}
