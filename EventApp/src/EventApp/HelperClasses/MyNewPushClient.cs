/*
 * Keeps push registration state for the current app in AndroidSecureStorage: the registration id,
 * the app version code it was saved with, a registered-on-server flag and a retry backoff. Each is
 * stored under a key formatted with the current app id. Every method looks up the app id and
 * blocks on the storage tasks with .Result. GetRegistrationId treats a stored id as stale when the
 * app's version code has changed since it was saved, and clears it so the caller registers again.
 */
using EventApp.Core.HelperClasses;

namespace EventApp.HelperClasses
{
    using System;
    using System.Linq;
    using System.Text;
    using Android.Util;
    using Android.Content;
    using Android.Preferences;

    class MyNewPushClient
    {
        const string TAG = "PushRegistrar";
        /// <summary>
        /// Backoff in milliseconds, used when none is stored or it cannot be parsed, and by
        /// ResetBackoff.
        /// </summary>
        const int DEFAULT_BACKOFF_MS = 3000;
        /**
   * Gets the current registration ID for application on GCM service.
   * <p>
   * If result is empty, the app needs to register.
   *
   * @return registration ID, or empty string if there is no existing
   *         registration ID.
   */
        public static string GetRegistrationId(Context context)
        {
            var int_appid = SecureStorageWrapper.GetCurrentAppId().Result;
            string registrationId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(int_appid, PROPERTY_REG_ID)).Result;
            string registeredVersion = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(int_appid, PROPERTY_APP_VERSION)).Result;
            // With no stored version there is nothing to compare, so the id is returned as stored.
            if (string.IsNullOrEmpty(registeredVersion))
            {
                return registrationId;
            }
            // A stored version that is not a number throws here.
            int registeredVersionValue = Convert.ToInt32(registeredVersion);
            int currentVersion = GetAppVersion(context);
            // E.g. stored 41 and installed 42: the id is cleared, version 42 is saved with the
            // empty id, and the empty string is returned.
            if (registeredVersionValue != currentVersion)
            {
                Log.Verbose(TAG, $"App version changed from {registeredVersionValue} to {currentVersion}; resetting registration ID.");
                ClearRegistrationId(context);
                return string.Empty;
            }
            return registrationId;
        }
        public static bool IsRegistered(Context context)
        {
            // Registered means a non-empty id that passed the version check.
            return !string.IsNullOrEmpty(MyNewPushClient.GetRegistrationId(context));
        }
        /**
 * Clears the registration id as well as other persisted preferences.
 */
        public static string ClearRegistrationId(Context context)
        {
            // Stores the empty string as the id along with the current version, and returns the id
            // it replaced.
            return SetRegistrationId(context, "");
        }
        /**
 * Stores the registration ID and app versionCode in the application's
 * {@code SharedPreferences}.
 *
 * @param context application's context.
 * @param registrationId registration ID
 */
        public static string SetRegistrationId(Context context, string registrationId)
        {
            var int_appid = SecureStorageWrapper.GetCurrentAppId().Result;
            string oldRegistrationId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(int_appid, PROPERTY_REG_ID)).Result;
            // The version is saved with the id so GetRegistrationId can detect an app update
            // later.
            int versionCode = GetAppVersion(context);
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(int_appid, PROPERTY_REG_ID), registrationId);
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(int_appid, PROPERTY_APP_VERSION), versionCode.ToString());
            return oldRegistrationId;
        }
        public static void SetRegisteredOnServer(Context context, bool flag)
        {
            var int_appid = SecureStorageWrapper.GetCurrentAppId().Result;
            // Stored as the text of bool.ToString, "True" or "False", which IsRegisteredOnServer
            // parses back.
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(int_appid, PROPERTY_ON_SERVER), flag.ToString());
        }
        public static bool IsRegisteredOnServer(Context context)
        {
            var int_appid = SecureStorageWrapper.GetCurrentAppId().Result;
            bool isRegisteredOnServer;
            string result = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(int_appid, PROPERTY_ON_SERVER)).Result;
            bool isParsedSuccessfully = bool.TryParse(result, out isRegisteredOnServer);
            // A missing or unparsable value counts as not registered.
            bool returnValue = isParsedSuccessfully && isRegisteredOnServer;
            return returnValue;
        }
        public static void ResetBackoff(Context context)
        {
            SetBackoff(context, MyNewPushClient.DEFAULT_BACKOFF_MS);
        }
        /**
 * Gets the application's version code from the package manager.
 */
        static int GetAppVersion(Context context)
        {
            try
            {
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;
            }
            catch (Exception e)
            {
                Log.Error(MyNewPushClient.TAG, "Unable to get app version: " + e.Message);
                // -1 on failure, so a stored real version code does not match and
                // GetRegistrationId clears the id.
                return -1;
            }
        }
        /// <summary>
        /// Names combined with the app id by GetFormattedAppString to form the storage keys.
        /// </summary>
        const string PROPERTY_REG_ID = "regId";
        const string PROPERTY_APP_VERSION = "appVersion";
        const string PROPERTY_ON_SERVER = "onServer";
        const string BACKOFF_MS = "backoff_ms";

        public static int GetBackoff(Context context)
        {
            var int_appid = SecureStorageWrapper.GetCurrentAppId().Result;
            string _backoff = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(int_appid, BACKOFF_MS)).Result;
            int backoff;
            // A missing or non-numeric value falls back to 3000 ms; a stored value is returned
            // without range checks, zero or negative included.
            if (!int.TryParse(_backoff, out backoff))
            {
                return MyNewPushClient.DEFAULT_BACKOFF_MS;
            }
            return backoff;
        }
        public static void SetBackoff(Context context, int backoff)
        {
            var int_appid = SecureStorageWrapper.GetCurrentAppId().Result;
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(int_appid, BACKOFF_MS), backoff.ToString());
        }
    }
}
