namespace RenleDex.LauncherLib
{
    /// <summary>
    /// The platform the launcher runs on.
    /// </summary>
    public enum MobileOS
    {
        Android,
        MAUI
    }
}
