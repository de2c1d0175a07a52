/*
 * Keeps one lazily created instance holding the current subscribed app, and stores or reads a
 * splash URL in secure storage under a key scoped to the current app id, so each app keeps its own
 * URL.
 */
using EventApp;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.LauncherLib.Models;

namespace EventApp
{
    class LauncherPreferences
    {
        static LauncherPreferences _instance;

        private string CurrentAppId = "CurrentAppId";

        private string splashUrl = "SplashUrl";

        public MySubscribedApp CurrentApp { get; set; }

        /// <summary>
        /// Created on first call and reused afterwards.
        /// </summary>
        public static LauncherPreferences getInstance()
        {
            if (_instance == null)
            {
                _instance = new LauncherPreferences();
            }

            return _instance;
        }

        public void setCurrentSplash(string url)
        {
            // Both accessors block on the async app-id lookup through Result before building the
            // per-app key.
            int id = SecureStorageWrapper.GetCurrentAppId().Result;
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(id, "SplashUrl"), url);
        }

        public string getCurrentSplash()
        {
            int id = SecureStorageWrapper.GetCurrentAppId().Result;
            // The storage read is also awaited synchronously through Result.
            return AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(id, "SplashUrl")).Result;
        }
    }
}
