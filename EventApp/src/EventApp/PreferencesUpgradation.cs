/*
 * Copies each app's settings from the older per-app Android shared preferences into secure
 * storage, then passes the old preferences to deletion. UpdateLatestPreferences chooses the app
 * ids: every app in the launcher database when running as the launcher, otherwise the single
 * current app. For each id, Initialize loads the old preference files into static fields and
 * Upgratepreference reads those fields, so the two must run in that order for the same id.
 * Upgratepreference copies the fields, then calls UpdateAuditPreferences, SetAppPreferences and
 * DeletePreviousPrefs in turn, so deletion comes after every read of the old values.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.HelperClasses.EventApp;
using EventApp.HelperClasses.EventApp.HelperClasses;
using RenleDex.LauncherLib.DB;
using RenleDex.Standard.DB;
using System;
using System.Threading.Tasks;

namespace EventApp
{
    internal class PreferencesUpgradation
    {
        /// <summary>
        /// Handles to the old preference files, refilled by Initialize for each app; all but
        /// CurrentPushRegistrationId and AuditSharedPrefs are opened with the app id as a name
        /// suffix, so those two point to the same files for every app.
        /// </summary>
        private static ISharedPreferences PrefEventId, PrefAuthToken, PrefEventCode, PrefEmailRegistration, PrefTimerService, PushInstanceId, CurrentCheckInStatus, ActivityType, FolderId, TrackTitle, StartDate, CurrentPushRegistrationId, AuditSharedPrefs;
        /// <summary>
        /// App id used to build most secure-storage keys during the copy; UpdateLatestPreferences
        /// sets it before each Initialize call so it matches the appId passed to Upgratepreference.
        /// </summary>
        private static int AppId;

        /// <summary>
        /// Has no await, so the whole migration runs synchronously and the returned task is already
        /// complete when the call returns.
        /// </summary>
        public async static Task UpdateLatestPreferences()
        {
            // Any exception, including one from UpdateAuditPreferences, is swallowed here; in the
            // launcher loop it also stops the apps not yet processed, whose old preferences are
            // then neither copied nor deleted.
            try
            {
                // Launcher mode migrates every installed app; otherwise only the app id stored in
                // the old launcher preferences is migrated.
                if (Core.Utils.IsLauncherApp())
                {
                    AppId = System.Convert.ToInt32(PrevUserSettingManager.getInstance().GetAppID());
                    // An id of zero or less means there is nothing to migrate, and no keys are
                    // written.
                    if (AppId > 0)
                    {
                        string splshUrl = PrevLauncherPrefs.getInstance().getCurrentSplash();
                        // The splash URL and the AppId key are written once for the launcher's own
                        // app, before the loop reassigns AppId.
                        SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "SplashUrl"), splshUrl);
                        SecureStorageWrapper.Set("AppId", AppId);
                        LauncherSQLClient launcherSQLClient = LauncherSQLClient.GetInstance();
                        var myApps = launcherSQLClient.GetMyAllApps();
                        // A null list skips the loop; the splash and AppId entries written above
                        // remain.
                        if (myApps != null)
                        {
                            foreach (var item in myApps)
                            {
                                var appKey = System.Convert.ToInt32(item.EncryptedAppId);
                                // AppId must be set before Initialize and Upgratepreference
                                // because the copy builds keys from the field; after the loop it
                                // holds the last app's id.
                                AppId = appKey;
                                var userPrefs1 = Initialize(appKey);
                                Upgratepreference(appKey, userPrefs1);
                            }
                        }
                    }
                }
                else
                {
                    AppId = PrevLauncherPrefs.getInstance().GetCurrentAppId();
                    if (AppId > 0)
                    {
                        string splshUrl = PrevLauncherPrefs.getInstance().getCurrentSplash();

                        SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "SplashUrl"), splshUrl);
                        SecureStorageWrapper.Set("AppId", AppId);
                        var userPrefs1 = Initialize(AppId);
                        Upgratepreference(AppId, userPrefs1);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens the old preference files for appId into the static fields and returns the same
        /// settings manager singleton it reads them from.
        /// </summary>
        private static PrevUserSettingManager Initialize(int appId)
        {
            var PrefManager = PrevUserSettingManager.getInstance();

            PrefAuthToken = PrefManager.GetPref("PrefAuthToken_" + appId);
            PrefEventId = PrefManager.GetPref("PrefEventId_" + appId);
            PrefEventCode = PrefManager.GetPref("PrefEventCode_" + appId);
            PrefEmailRegistration = PrefManager.GetPref("PrefEmailRegistration_" + appId);
            PrefTimerService = PrefManager.GetPref("PrefTimerService_" + appId);
            PushInstanceId = PrefManager.GetPref("PushInstanceId_" + appId);
            CurrentCheckInStatus = PrefManager.GetPref("CurrentCheckInStatus_" + appId);
            ActivityType = PrefManager.GetPref("ActivityType_" + appId);
            FolderId = PrefManager.GetPref("FolderId_" + appId);
            TrackTitle = PrefManager.GetPref("TrackTitle_" + appId);
            StartDate = PrefManager.GetPref("StartDate_" + appId);
            // The push token and audit preferences use fixed names, so every app in the launcher
            // loop reads the same values.
            CurrentPushRegistrationId = PrefManager.GetPref("FCMToken");
            AuditSharedPrefs = PrefManager.GetPref("com.auditmyapp.preferences");



            return PrefManager;
        }

        /// <summary>
        /// Each old value is copied only when non-empty, using "" as the missing default, so an
        /// absent value leaves any existing secure-storage entry untouched.
        /// </summary>
        private static void Upgratepreference(int appId, PrevUserSettingManager userPrefs)
        {
            if (!string.IsNullOrEmpty(PrefAuthToken.GetString("AuthToken", "")))
            {
                Core.Utils.AuthToken = PrefAuthToken.GetString("AuthToken", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "AuthToken"), Core.Utils.AuthToken);
            }
            // Filter, interest and tag selections are copied only alongside an event id, and may
            // themselves be empty strings.
            if (!string.IsNullOrEmpty(PrefEventId.GetString("GlobleEventId", "")))
            {
                var globleEventId = PrefEventId.GetString("GlobleEventId", "");
                var chooseFilter = PrefEventId.GetString("filterChoose", "");
                var interests = PrefEventId.GetString("findInterestCommit", "");
                var tags = PrefEventId.GetString("findTagsCheck", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "GlobalEventId"), globleEventId);
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "ChooseFilter"), chooseFilter);
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "SelectedInterests"), interests);
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "SelectedTags"), tags);
            }
            if (!string.IsNullOrEmpty(PrefEventCode.GetString("GlobleEventCode", "")))
            {
                var globleEventCode = PrefEventCode.GetString("GlobleEventCode", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "GlobalEventCode"), globleEventCode);
            }

            if (!string.IsNullOrEmpty(PrefEmailRegistration.GetString("MyUsername", "")))
            {
                var myUserName = PrefEmailRegistration.GetString("MyUsername", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "MyUserName"), myUserName);
            }

            if (!string.IsNullOrEmpty(PrefEmailRegistration.GetString("MyPassword", "")))
            {
                var myPassword = PrefEmailRegistration.GetString("MyPassword", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "MyPassword"), myPassword);
            }

            if (!string.IsNullOrEmpty(PrefEmailRegistration.GetString("MyUniqueId", "")))
            {
                var myUniqueId = PrefEmailRegistration.GetString("MyUniqueId", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "MyUniqueId"), myUniqueId);
            }

            // The social-media time is kept in the old file under a key suffixed with the raw
            // event id string, and in secure storage under the parsed int.
            if (!string.IsNullOrEmpty(PrefTimerService.GetString("LastRefreshMenuTime", "")))
            {
                var refreshMenu = PrefTimerService.GetString("LastRefreshMenuTime", "");
                var globleEventId = PrefEventId.GetString("GlobleEventId", "");
                int intValue;
                // TryParse leaves 0 when the id is not numeric: "42" gives 42, "abc" gives 0, so
                // the new key then uses event 0.
                int.TryParse(globleEventId, out intValue);
                var lastSocialMediTime_ = PrefTimerService.GetString("LastSocialMediaTime_" + globleEventId, "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "LastRefreshMenuTime"), refreshMenu);
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, intValue, "LastSocialMediaTime_"), lastSocialMediTime_);
            }

            if (!string.IsNullOrEmpty(PushInstanceId.GetString("PushInstanceId", "")))
            {
                var pushInstanceId = PushInstanceId.GetString("PushInstanceId", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "PushInstanceId"), pushInstanceId);
            }

            // A bool's text is never empty, so this branch writes "True" or "False" on every run,
            // "False" when no status was saved; it goes through AndroidSecureStorage directly
            // rather than the wrapper.
            if (!string.IsNullOrEmpty(CurrentCheckInStatus.GetBoolean("Status", false).ToString()))
            {
                var currentCheckInSttus = CurrentCheckInStatus.GetBoolean("Status", false).ToString();
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "CheckInStatus"), currentCheckInSttus);
            }

            if (!string.IsNullOrEmpty(ActivityType.GetString("GlobleActivityType", "")))
            {
                var globleActivityType = ActivityType.GetString("GlobleActivityType", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "ActivityType"), globleActivityType);
            }



            if (!string.IsNullOrEmpty(FolderId.GetString("FolderId", "")))
            {
                var folderId = FolderId.GetString("FolderId", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "FolderId"), folderId);
            }

            if (!string.IsNullOrEmpty(TrackTitle.GetString("GlobleTrackTitle", "")))
            {
                var globleTrackTitle = TrackTitle.GetString("GlobleTrackTitle", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "ProgramTrackTitle"), globleTrackTitle);
            }

            if (!string.IsNullOrEmpty(StartDate.GetString("GlobleStart_Date", "")))
            {
                var globleStartDate = StartDate.GetString("GlobleStart_Date", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "ProgramTrackTitle"), globleStartDate);
            }

            if (!string.IsNullOrEmpty(CurrentPushRegistrationId.GetString("CurrentPushRegistrationId", "")))
            {
                var currentPushRegistrationId = CurrentPushRegistrationId.GetString("CurrentPushRegistrationId", "");
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "PushRegistrationId"), currentPushRegistrationId);
            }

            // The audit and app-level copies read old preferences, so DeletePreviousPrefs goes
            // last. An exception from UpdateAuditPreferences skips both later calls, while
            // SetAppPreferences catches its own, so deletion still runs after it.
            UpdateAuditPreferences();
            SetAppPreferences(appId);
            DeletePreviousPrefs(appId);
        }

        /// <summary>
        /// Leaves the old preferences in place for non-positive ids.
        /// </summary>
        private static void DeletePreviousPrefs(int appId)
        {
            if (appId > 0)
            {
                PrevUserSettingManager.getInstance().DeleteUpgradePreferences(appId);
            }
        }

        /// <summary>
        /// Copies app-level and event-scoped values from the settings manager's own store; unlike
        /// Upgratepreference it writes every key, including empty or zero values.
        /// </summary>
        private static void SetAppPreferences(int appId)
        {
            try
            {
                // Old event-scoped keys are named with the raw event id text (for "42",
                // "MyProgramReminders_42"), while the new keys use its parsed int, 0 when
                // unparseable.
                var GlobleEventId = PrefEventId.GetString("GlobleEventId", "");
                int eventIdAsInt;
                int.TryParse(GlobleEventId, out eventIdAsInt);
                var ClientGuid = PrevUserSettingManager.getInstance().GetString("ClientGuid", "");
                var lastKey = PrevUserSettingManager.getInstance().GetString("LastKey", "");
                var firebasedeeplink = PrevUserSettingManager.getInstance().GetString("firebasedeeplink", "");
                var LastMessageId = PrevUserSettingManager.getInstance().GetString("LastMessageId", "");
                var policyId = PrevUserSettingManager.getInstance().GetInt("policyId", 0);
                var isAppRated = PrevUserSettingManager.getInstance().GetString("isAppRated", "");
                var CurrentCheckedInStatus = PrevUserSettingManager.getInstance().GetString("CurrentCheckedInStatus", "");

                var myProgramReminders = PrevUserSettingManager.getInstance().GetInt("MyProgramReminders_" + GlobleEventId, 0);
                var currentPointsCount = PrevUserSettingManager.getInstance().GetInt("CurrentPointsCount_" + GlobleEventId, 0);
                var IsCheckedIn = PrevUserSettingManager.getInstance().GetString("IsCheckedIn_" + GlobleEventId, "");

                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, eventIdAsInt, "IsCheckIn"), IsCheckedIn);


                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, "ClientGuid"), ClientGuid);
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, "LastKey"), lastKey);
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, "LastMessageId"), LastMessageId);
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, "FirebaseDeepLink"), firebasedeeplink);
                // Policy id defaults to 0 and is stored as text, so a missing value becomes "0".
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, "PolicyId"), System.Convert.ToString(policyId));
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, "IsAppRated"), isAppRated);
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, "CheckInStatus"), CurrentCheckedInStatus);


                // A count of 0, which is also the default for a missing key, is stored as an empty
                // string; a count of 3 is stored as "3".
                if (myProgramReminders == 0)
                {
                    SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, eventIdAsInt, "MyProgramReminders"), string.Empty);
                }
                else
                {
                    SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, eventIdAsInt, "MyProgramReminders"), System.Convert.ToString(myProgramReminders));
                }

                if (currentPointsCount == 0)
                {
                    SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, eventIdAsInt, "CurrentPointsCount"), string.Empty);
                }
                else
                {
                    SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, eventIdAsInt, "CurrentPointsCount"), System.Convert.ToString(currentPointsCount));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so that DeletePreviousPrefs still runs
                // afterwards.
                System.Console.WriteLine("ON Preference upgradation Exception :" + ex);
            }
        }

        /// <summary>
        /// Copies the rating-prompt state from the shared audit preferences into secure storage as
        /// text, keyed with the AppId field; it has no try block, so a failure propagates to the
        /// caller.
        /// </summary>
        private static void UpdateAuditPreferences()
        {
            bool remindLater = AuditSharedPrefs.GetBoolean("com.auditmyapp.remindlater", false);                         // "Remind me Later" or not
            bool remindLaterDate = AuditSharedPrefs.GetBoolean("com.auditmyapp.remindlaterdate", false);                 // Date of "Remind me Later" (if it's true)
            long dateInstalledMs = AuditSharedPrefs.GetLong("com.auditmyapp.dateinstalled", -1);                         // Date of app install time in Milliseconds
            // The -1 default marks a missing install time and maps to DateTime.MinValue; any
            // non-negative value is passed to the DateTime constructor.
            DateTime appinstallDate = dateInstalledMs < 0 ? System.DateTime.MinValue : new System.DateTime(dateInstalledMs);       //conver to DateTime
            bool versionDontRemind = AuditSharedPrefs.GetBoolean("com.auditmyapp.versionsdontremind", false);            // "Don't Remind" is checked or not
            int versionUsesCounter = AuditSharedPrefs.GetInt("com.auditmyapp.versionuses", 0);                           // Number of uses (app rating is being ignored)
            int lastKnownVersionCode = AuditSharedPrefs.GetInt("com.auditmyapp.lastversion", 0);                         // The app's last known version code

            // Booleans become "True" or "False" and integers their decimal text through
            // Convert.ToString.
            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "com.auditmyapp.remindlater"), Convert.ToString(remindLater));
            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "com.auditmyapp.remindlaterdate"), Convert.ToString(remindLaterDate));
            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "com.auditmyapp.dateinstalled"), Convert.ToString(appinstallDate));
            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "com.auditmyapp.versionsdontremind"), Convert.ToString(versionDontRemind));
            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "com.auditmyapp.versionuses"), Convert.ToString(versionUsesCounter));
            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(AppId, "com.auditmyapp.lastversion"), Convert.ToString(lastKnownVersionCode));
        }
    }
}
