namespace EventApp.HelperClasses
{
    /// <summary>
    /// Names of per-app stored values (AndroidSecureStorage.GetFormattedAppString).
    /// </summary>
    public static class SharedPref
    {
        /// <summary>The code of the event joined with its code.</summary>
        public const string GlobalEventCode = "GlobalEventCode";
    }
}
