/*
 * Reads and writes per-app settings in Android shared preferences, picking each preference file by
 * the current app id that PrevLauncherPrefs stores. Every call looks that id up again, so changing
 * the current app id sends later reads and writes to another set of files. General values live in
 * "RenleDexForms_{id}", the auth token, refresh token and stored app id in "PrefAuthToken_{id}",
 * and the event id in "PrefEventId_{id}". Callers share one instance through getInstance.
 */
using System;
using Android.Content;
using EventApp.HelperClasses.EventApp;

namespace EventApp.HelperClasses.EventApp.HelperClasses
{
    public class PrevUserSettingManager : global::EventApp.Core.Interfaces.IUserSettingsManager
    {
        /// <summary>
        /// Created on the first getInstance call and reused after that.
        /// </summary>
        private static PrevUserSettingManager _instance;

        public static PrevUserSettingManager getInstance()
        {
            if (_instance == null)
            {
                _instance = new PrevUserSettingManager();
            }
            return _instance;
        }

        public string GetString(string name, string defaultValue = "")
        {
            // The file name carries the current app id, so app id 7 reads "RenleDexForms_7"; a key
            // that is not present returns defaultValue.
            return Android.App.Application.Context.GetSharedPreferences(string.Format("RenleDexForms_{0}", PrevLauncherPrefs.getInstance().GetCurrentAppId()), FileCreationMode.Private).GetString(name, defaultValue);
        }

        public int GetInt(string name, int defaultValue = 0)
        {
            return Android.App.Application.Context.GetSharedPreferences(string.Format("RenleDexForms_{0}", PrevLauncherPrefs.getInstance().GetCurrentAppId()), FileCreationMode.Private).GetInt(name, defaultValue);
        }

        public void SetString(string name, string value)
        {
            ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences(string.Format("RenleDexForms_{0}", PrevLauncherPrefs.getInstance().GetCurrentAppId()), FileCreationMode.Private).Edit();
            editor.PutString(name, value);
            // Commit writes synchronously before returning, so a Get call that follows sees the
            // new value.
            editor.Commit();
        }

        public void SetInt(string name, int value)
        {
            ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences(string.Format("RenleDexForms_{0}", PrevLauncherPrefs.getInstance().GetCurrentAppId()), FileCreationMode.Private).Edit();
            editor.PutInt(name, value);
            editor.Commit();
        }

        public string GetMyAuthToken()
        {
            // The token sits in the separate "PrefAuthToken_{id}" file, and an empty string comes
            // back when none is stored.
            return Android.App.Application.Context.GetSharedPreferences(string.Format("PrefAuthToken_{0}", PrevLauncherPrefs.getInstance().GetCurrentAppId()), FileCreationMode.Private).GetString("AuthToken", "");
        }

        public void OpenChatMainPage()
        {
        }

        public string GetRefreshToken()
        {
            return Android.App.Application.Context.GetSharedPreferences(string.Format("PrefAuthToken_{0}", PrevLauncherPrefs.getInstance().GetCurrentAppId()), FileCreationMode.Private).GetString("RefreshToken", "");
        }

        public void SetRefreshToken(string token)
        {
            ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences(string.Format("PrefAuthToken_{0}", PrevLauncherPrefs.getInstance().GetCurrentAppId()), FileCreationMode.Private).Edit();
            editor.PutString("RefreshToken", token);
            editor.Commit();
        }

        /// <summary>
        /// Opens the file by its exact name, with no app id suffix added.
        /// </summary>
        public ISharedPreferences GetPref(string Preference)
        {
            return (Android.App.Application.Context.GetSharedPreferences(Preference, FileCreationMode.Private));
        }

        public int GetEventId()
        {
            try
            {
                // The event id is stored as a string under "GlobleEventId"; when it is absent, the
                // default "0" converts to 0.
                return Convert.ToInt32(Android.App.Application.Context.GetSharedPreferences(string.Format("PrefEventId_{0}", PrevLauncherPrefs.getInstance().GetCurrentAppId()), FileCreationMode.Private).GetString("GlobleEventId", "0"));
            }
            catch (Exception)
            {
                // A stored value that is not a valid int makes Convert.ToInt32 throw, and the
                // caller then gets 0.
                return 0;
            }
        }
        public string GetAppID()
        {
            // Reads the "AppId" string stored in the token file, or "0" if absent, which can
            // differ from the launcher's current app id used to choose the file.
            return Android.App.Application.Context.GetSharedPreferences(string.Format("PrefAuthToken_{0}", PrevLauncherPrefs.getInstance().GetCurrentAppId()), FileCreationMode.Private).GetString("AppId", "0");
        }

        public void DeletePreferences(int AppId)
        {
            // Only the settings and token files for the given id are cleared; the event-id and
            // event-code files and the launcher file are kept.
            Android.App.Application.Context.GetSharedPreferences(string.Format("RenleDexForms_{0}", AppId), FileCreationMode.Private).Edit().Clear().Commit();
            Android.App.Application.Context.GetSharedPreferences(string.Format("PrefAuthToken_{0}", AppId), FileCreationMode.Private).Edit().Clear().Commit();
        }

        public string GetCheckInStatus()
        {
            return string.Empty;
        }
        public void SetCheckInStatus(bool value)
        {
        }

        public void DeleteUpgradePreferences(int AppId)
        {
            Android.App.Application.Context.GetSharedPreferences(string.Format("RenleDexForms_{0}", AppId), FileCreationMode.Private).Edit().Clear().Commit();
            Android.App.Application.Context.GetSharedPreferences(string.Format("PrefAuthToken_{0}", AppId), FileCreationMode.Private).Edit().Clear().Commit();
            // The shared launcher file holds the current app id and splash URL, so after this
            // GetCurrentAppId returns 0 and later calls use the "_0" files.
            Android.App.Application.Context.GetSharedPreferences("RenleDexGoPrefs", FileCreationMode.Private).Edit().Clear().Commit();
            Android.App.Application.Context.GetSharedPreferences(string.Format("PrefEventCode_{0}", AppId), FileCreationMode.Private).Edit().Clear().Commit();
            Android.App.Application.Context.GetSharedPreferences(string.Format("PrefEventId_{0}", AppId), FileCreationMode.Private).Edit().Clear().Commit();
        }
    }
}
