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

        /// <summary>
        /// Creates the file and its table when they are missing.
        /// </summary>
        public static void CreateDatabase(MobileOS mobileOS)
        {
            using var db = new SQLite.SQLiteConnection(GetDBPath(mobileOS));
            db.CreateTable<Models.MySubscribedApp>();
        }

        public static bool IsDBExists(MobileOS mobileOS)
        {
            return File.Exists(GetDBPath(mobileOS));
        }
    }
}
