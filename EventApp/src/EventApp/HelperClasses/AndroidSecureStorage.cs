using System.Linq;
using System.Threading.Tasks;
using EventApp.Core.HelperClasses;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// The app's values in secure storage, under the same keys as SecureStorageWrapper: per app
    /// "{appId}_{key}_", per event "{appId}_{eventId}_{key}_".
    /// </summary>
    public class AndroidSecureStorage
    {
        private const string FCMTokenKey = "FCMToken";

        private static AndroidSecureStorage instance;

        public static AndroidSecureStorage GetInstance()
        {
            if (instance == null)
            {
                instance = new AndroidSecureStorage();
            }
            return instance;
        }

        public static string GetFormattedAppString(int appId, string key)
        {
            return SecureStorageWrapper.GetFormattedKey(appId, key);
        }

        public static string GetFormattedEventString(int appId, string eventId, string key)
        {
            return string.Format("{0}_{1}_{2}_", appId, eventId, key);
        }

        /// <summary>
        /// A null value stores an empty text.
        /// </summary>
        public void SetString(string key, string value)
        {
            SecureStorageWrapper.Set(key, value ?? string.Empty);
        }

        /// <summary>
        /// Null when nothing is stored under the key.
        /// </summary>
        public Task<string> GetString(string key)
        {
            return SecureStorageWrapper.Get(key);
        }

        /// <summary>
        /// The device's push token, the same for every app.
        /// </summary>
        public Task<string> GetFCMToken()
        {
            return SecureStorageWrapper.Get(FCMTokenKey);
        }

        public void SetFCMToken(string token)
        {
            SecureStorageWrapper.Set(FCMTokenKey, token);
        }

        /// <summary>
        /// Removes every known key of the app, and of its event when one is given.
        /// </summary>
        public void DeleteAllPreferencesForApp(int appId, string eventId)
        {
            var keys = typeof(SecureStorageKey).GetFields().Select(f => f.GetValue(null).ToString()).Distinct();
            foreach (var key in keys)
            {
                SecureStorageWrapper.RemovePreferenceByKey(GetFormattedAppString(appId, key));
                if (!string.IsNullOrEmpty(eventId))
                {
                    SecureStorageWrapper.RemovePreferenceByKey(GetFormattedEventString(appId, eventId, key));
                }
            }
        }
    }
}
