using RenleDex.LauncherLib.Models;
using SQLite;

namespace RenleDex.LauncherLib.DB
{
    /// <summary>
    /// Reads the launcher's database. Each call opens its own connection, creating the table when
    /// it is missing; without the file there are no apps.
    /// </summary>
    public class LauncherSQLClient
    {
        private static LauncherSQLClient instance;
        private readonly MobileOS mobileOS;

        private LauncherSQLClient(MobileOS mobileOS)
        {
            this.mobileOS = mobileOS;
        }

        public static LauncherSQLClient GetInstance(MobileOS mobileOS = MobileOS.Android)
        {
            if (instance == null || instance.mobileOS != mobileOS)
            {
                instance = new LauncherSQLClient(mobileOS);
            }
            return instance;
        }

        private SQLiteConnection Open()
        {
            var db = new SQLiteConnection(LauncherDBFactory.GetDBPath(mobileOS));
            db.CreateTable<MySubscribedApp>();
            return db;
        }

        public List<MySubscribedApp> GetMyAllApps()
        {
            if (!LauncherDBFactory.IsDBExists(mobileOS))
            {
                return new List<MySubscribedApp>();
            }
            using var db = Open();
            return db.Table<MySubscribedApp>().ToList();
        }

        /// <summary>
        /// The active app, or null when none is active.
        /// </summary>
        public MySubscribedApp GetMyActiveApp()
        {
            return GetMyAllApps().FirstOrDefault(x => x.IsActive);
        }

        /// <summary>
        /// The app with this id, or null.
        /// </summary>
        public MySubscribedApp GetMyApp(string encryptedAppId)
        {
            return GetMyAllApps().FirstOrDefault(x => x.EncryptedAppId == encryptedAppId);
        }

        public void SaveMyApp(MySubscribedApp app)
        {
            using var db = Open();
            db.InsertOrReplace(app);
        }

        /// <summary>
        /// Returns whether the app was stored.
        /// </summary>
        public bool DeleteMyApp(string encryptedAppId)
        {
            using var db = Open();
            return db.Delete<MySubscribedApp>(encryptedAppId) > 0;
        }
    }
}
