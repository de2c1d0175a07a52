namespace Ixvovik.Core.HelperClasses.Database
{
    public static class PathConstant
    {
        /// <summary>
        /// The app's data folder (HOME), where the databases and stored values live. Read on every
        /// use. UserProfile, not Personal: on .NET 8+ for Unix, Personal is HOME/Documents and empty
        /// when that folder is missing; 002's DBFactory also uses UserProfile for Android.
        /// </summary>
        public static string HomeDirectory => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    }
}
