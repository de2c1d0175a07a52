/*
 * Keeps launcher-wide values, the current app id and a splash URL, in the single "RenleDexGoPrefs"
 * file, which has no app id in its name. The app id it returns decides which per-app files
 * PrevUserSettingManager reads and writes, and one shared instance is created lazily.
 */
using Android.Content;
using RenleDex.LauncherLib.Models;
using System.Text;

namespace EventApp.HelperClasses.EventApp
{
    class PrevLauncherPrefs
    {
        private string CurrentAppId = "CurrentAppId";
        private string splashUrl = "SplashUrl";
        /// <summary>
        /// Opened once when the instance is built, so the Android application context must exist by
        /// the first getInstance call.
        /// </summary>
        ISharedPreferences sharedPreference = Android.App.Application.Context.GetSharedPreferences("RenleDexGoPrefs", FileCreationMode.Private);

        private static PrevLauncherPrefs _instance;

        public static PrevLauncherPrefs getInstance()
        {
            if (_instance == null)
            {
                _instance = new PrevLauncherPrefs();
            }

            return _instance;
        }

        public int GetCurrentAppId()
        {
            // Returns 0 when no app has been set yet.
            return sharedPreference.GetInt(CurrentAppId, 0);
        }

        public void SetCurrentAppId(int id)
        {
            var editor = sharedPreference.Edit();
            editor.PutInt(CurrentAppId, id);
            editor.Commit();
        }

        public void setCurrentSplash(string url)
        {
            var editor = sharedPreference.Edit();
            editor.PutString(splashUrl, url);
            editor.Commit();
        }

        public string   getCurrentSplash()
        {
            return sharedPreference.GetString(splashUrl, "");
        }

        /// <summary>
        /// Held only in memory on the instance and never written to preferences.
        /// </summary>
        public MySubscribedApp CurrentApp
        {
            get;
            set;
        }

    }
}
