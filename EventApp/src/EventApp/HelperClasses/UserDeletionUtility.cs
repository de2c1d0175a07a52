/*
 * Removes the current user's local and server-side data for the running app. A standalone app
 * wipes its stored preferences, asks the state-management service to clear the user's data, and
 * deletes its database file. The launcher variant does the same for its active app and then
 * removes that app from its list.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.UserStateAPI;
using RenleDex.LauncherLib;
using RenleDex.LauncherLib.DB;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
namespace EventApp.HelperClasses
{
    class UserDeletionUtility
    {
        public async Task<bool> DeleteUserData()
        {
            int appId;
            string eventId,authToken;

            var isLauncher = Core.Utils.IsLauncherApp();
            if (!isLauncher)
            {
                appId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                // The event id and auth token are read before the app's preferences are deleted,
                // so the values are in hand for the server request that follows.
                eventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), SecureKeys.GlobalEventId));
                authToken = await AndroidSecureStorage.GetInstance()
                    .GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId),
                        SecureKeys.AuthToken));
                AndroidSecureStorage.GetInstance()
                            .DeleteAllPreferencesForApp(Convert.ToInt32(appId), eventId);
                IUserStateManagement stateManager = new StateManager(new StateManagerParams(new UserStateLocalDB(),
                    Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_API_KEY"));
                // A non-numeric stored event id makes Convert.ToInt32 throw here, after the
                // preferences are already gone. A null id becomes 0.
                stateManager.ClearDataFromServer(authToken,
                    Convert.ToInt32(eventId));
                SQLClient.getInstance().DeleteDatabaseFile(appId.ToString());
            }
            else
            {
                // Launcher mode keys every store by the active app's EncryptedAppId instead of the
                // current app id.
                var MyApp = LauncherSQLClient.GetInstance((MobileOS)0).GetMyActiveApp();
                eventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(MyApp.EncryptedAppId), SecureKeys.GlobalEventId));
                authToken = await AndroidSecureStorage.GetInstance()
                    .GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(MyApp.EncryptedAppId),
                        SecureKeys.AuthToken));
                AndroidSecureStorage.GetInstance()
                            .DeleteAllPreferencesForApp(Convert.ToInt32(MyApp.EncryptedAppId), eventId);
                IUserStateManagement stateManager = new StateManager(new StateManagerParams(new UserStateLocalDB(),
                    Core.AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_API_KEY"));
                stateManager.ClearDataFromServer(authToken,
                    Convert.ToInt32(eventId));
                var res = RenleDex.LauncherLib.LauncherApp.DeleteAppFromMyApps(MyApp.EncryptedAppId);
                // The database file is deleted only when the app was removed from the launcher
                // list, and that removal result is what the caller receives.
                if (res)
                    DBFactory.DeleteDatabaseFile(MyApp.EncryptedAppId);
                return res;
            }

           
            // Standalone result: true when DBFactory no longer finds a database after the file
            // deletion.
            return !DBFactory.IsDBExists();
        }
    }
}
