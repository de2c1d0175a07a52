using RenleDex.LauncherLib.DB;
using RenleDex.LauncherLib.Models;

namespace RenleDex.LauncherLib
{
    /// <summary>
    /// The launcher's My Apps: the apps the user added, their session tokens and the active one.
    /// </summary>
    public static class LauncherApp
    {
        /// <summary>
        /// The id of the active app, or null when none is active.
        /// </summary>
        public static string GetActiveAppIdFromDB(MobileOS mobileOS)
        {
            return LauncherSQLClient.GetInstance(mobileOS).GetMyActiveApp()?.EncryptedAppId;
        }

        /// <summary>
        /// Adds the app, or updates its name and icon when it is already there; false for no app.
        /// </summary>
        public static bool AddAppToMyApps(MySubscribedApp app, MobileOS mobileOS = MobileOS.Android)
        {
            if (string.IsNullOrEmpty(app?.EncryptedAppId))
            {
                return false;
            }
            var client = LauncherSQLClient.GetInstance(mobileOS);
            var stored = client.GetMyApp(app.EncryptedAppId);
            if (stored != null)
            {
                app.AuthToken ??= stored.AuthToken;
                app.IsActive = app.IsActive || stored.IsActive;
            }
            client.SaveMyApp(app);
            return true;
        }

        /// <summary>
        /// Makes the app the active one (the others become inactive), or inactive.
        /// </summary>
        public static void UpdateMyAppStatusInDB(string appId, bool isActive, MobileOS mobileOS = MobileOS.Android)
        {
            var client = LauncherSQLClient.GetInstance(mobileOS);
            foreach (var app in client.GetMyAllApps())
            {
                bool active = app.EncryptedAppId == appId ? isActive : app.IsActive && !isActive;
                if (app.IsActive != active)
                {
                    app.IsActive = active;
                    client.SaveMyApp(app);
                }
            }
        }

        /// <summary>
        /// A push for another app makes that app the active one.
        /// </summary>
        public static void SwitchAppOnPushReceive(string appId, MobileOS mobileOS = MobileOS.Android)
        {
            UpdateMyAppStatusInDB(appId, true, mobileOS);
        }

        public static void UpdateMyAppAuthTokenInDB(string appId, string authToken, MobileOS mobileOS = MobileOS.Android)
        {
            var client = LauncherSQLClient.GetInstance(mobileOS);
            var app = client.GetMyApp(appId);
            if (app != null)
            {
                app.AuthToken = authToken;
                client.SaveMyApp(app);
            }
        }

        /// <summary>
        /// The stored app, or null.
        /// </summary>
        public static MySubscribedApp GetMyAppInfoFromDB(string appId, MobileOS mobileOS)
        {
            return LauncherSQLClient.GetInstance(mobileOS).GetMyApp(appId);
        }

        /// <summary>
        /// Returns whether the app was in My Apps.
        /// </summary>
        public static bool DeleteAppFromMyApps(string appId, MobileOS mobileOS = MobileOS.Android)
        {
            return LauncherSQLClient.GetInstance(mobileOS).DeleteMyApp(appId);
        }
    }
}
