/*
 * Implements the same settings interface as PrevUserSettingManager, but gets the current app id
 * and event id from SecureStorageWrapper, blocking on each async call through .Result. The auth
 * token and check-in status go through secure storage, while ints and the refresh token still use
 * the per-app shared preference files. Check-in state is written both to secure storage and to the
 * event's row in the local database.
 */
using EventApp.Core.HelperClasses;
using Android.Content;
using RenleDex.Standard.Model;
using RenleDex.Standard.DB;
using System;

namespace EventApp.HelperClasses
{
    public class UserSettingsManager : global::EventApp.Core.Interfaces.IUserSettingsManager
    {
        private static UserSettingsManager _instance;

        /// <summary>
        /// Holds the event loaded by the most recent SetCheckInStatus call and is replaced on every
        /// call.
        /// </summary>
        private AllEvents _currentEventInfo;
        public static UserSettingsManager getInstance()
        {
            if (_instance == null)
            {
                _instance = new UserSettingsManager();
            }
            return _instance;
        }

        public string GetCheckInStatus()
        {
            // .Result blocks the calling thread until the stored value has been read.
            int currentAppId = SecureStorageWrapper.GetCurrentAppId().Result;
            int eventId = SecureStorageWrapper.GetEventId(currentAppId).Result;
            // The key is built from the app id, the event id and "IsCheckIn".
            return SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(currentAppId, eventId, "IsCheckIn")).Result;
        }

        public int GetInt(string name, int defaultValue = 0)
        {
            // The file name carries the app id, so app id 12 reads "RenleDexForms_12".
            return Android.App.Application.Context.GetSharedPreferences(string.Format("RenleDexForms_{0}", SecureStorageWrapper.GetCurrentAppId().Result), FileCreationMode.Private).GetInt(name, defaultValue);
        }

        public void SetCheckInStatus(bool value)
        {
            int currentAppId = SecureStorageWrapper.GetCurrentAppId().Result;
            int eventId = SecureStorageWrapper.GetEventId(currentAppId).Result;
            // Looks the event up in the local event list, and nothing is stored when no event with
            // that id is found.
            _currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
            if (_currentEventInfo != null)
            {
                _currentEventInfo.IsCheckedIn = value;
                // Convert.ToString on a bool stores "True" or "False", and the key uses the loaded
                // record's own Id.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(currentAppId, Convert.ToString(_currentEventInfo.Id), "IsCheckIn"), Convert.ToString(value));
                // Saves the changed IsCheckedIn flag back to the event's database row.
                EventSQLClient.GetInstance(Util.DBManagerParams).UpdateRecord<AllEvents>(_currentEventInfo, string.Empty);
            }
        }

        public void SetInt(string name, int value)
        {
            ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences(string.Format("RenleDexForms_{0}", SecureStorageWrapper.GetCurrentAppId().Result), FileCreationMode.Private).Edit();
            editor.PutInt(name, value);
            editor.Commit();
        }
        public string GetMyAuthToken()
        {
            // The auth token comes from secure storage, keyed by the app id and "AuthToken",
            // unlike the refresh token below, which is read from shared preferences.
            return SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(SecureStorageWrapper.GetCurrentAppId().Result, "AuthToken")).Result;
        }

        public void OpenChatMainPage()
        {
        }

        public string GetRefreshToken()
        {
            return Android.App.Application.Context.GetSharedPreferences(string.Format("PrefAuthToken_{0}", SecureStorageWrapper.GetCurrentAppId().Result), FileCreationMode.Private).GetString("RefreshToken", "");
        }

        public void SetRefreshToken(string token)
        {
            ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences(string.Format("PrefAuthToken_{0}", SecureStorageWrapper.GetCurrentAppId().Result), FileCreationMode.Private).Edit();
            editor.PutString("RefreshToken", token);
            editor.Commit();
        }

        public ISharedPreferences GetPref(string Preference)
        {
            return (Android.App.Application.Context.GetSharedPreferences(Preference, FileCreationMode.Private));
        }

        public int GetEventId()
        {
            return SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
        }




        public string GetAppID()
        {
            // The id is turned into a decimal string, so app id 12 gives "12".
            int currentAppId = SecureStorageWrapper.GetCurrentAppId().Result;
            return Convert.ToString(currentAppId);
        }

        public void DeletePreferences(int AppId)
        {
            // Only the two shared preference files are cleared; values in secure storage, such as
            // the auth token and check-in status, are not touched.
            Android.App.Application.Context.GetSharedPreferences(string.Format("RenleDexForms_{0}", AppId), FileCreationMode.Private).Edit().Clear().Commit();
            Android.App.Application.Context.GetSharedPreferences(string.Format("PrefAuthToken_{0}", AppId), FileCreationMode.Private).Edit().Clear().Commit();
        }

        public string GetString(string name, string defaultValue = "")
        {
            return string.Empty;
        }
        public void SetString(string name, string value)
        {

        }
    }
}
