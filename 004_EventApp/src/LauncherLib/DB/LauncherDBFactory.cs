namespace RenleDex.LauncherLib.DB
{
    public static class LauncherDBFactory
    {
        /// <summary>
        /// The launcher's SQLite file in the data folder; the same place on every MobileOS.
        /// </summary>
        internal static string GetDBPath(MobileOS mobileOS)
        {
            return Path.Combine(Ixvovik.Core.HelperClasses.Database.PathConstant.HomeDirectory, "Launcher.db3");
        }

        public static bool IsDBExists(MobileOS mobileOS)
        {
            return File.Exists(GetDBPath(mobileOS));
        }
    }
}
