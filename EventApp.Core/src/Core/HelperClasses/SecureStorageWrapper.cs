/*
 * Reads and writes string values in MAUI's SecureStorage, the platform's encrypted key-value
 * store. Keys are scoped by building them from ids: GetFormattedKey(12, "X") gives "12_X_" and
 * GetFormattedKey(12, 34, "X") gives "12_34_X_". Numbers are stored as text, and the id getters
 * parse them back, returning -1 when no number is stored.
 */
using RenleDex.Standard.HelperClasses;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// this helper class is being used to wrap up the secure storage methods,
    /// which are async & static
    /// </summary>
    public struct SecureStorageWrapper
    {
        public const string AuthTokenKey = SecureStorageKey.AUTHTOKEN;
        public const string LastMessageId = SecureStorageKey.LastMESSAGE_ID;
        public const string ParticipantId = SecureStorageKey.ParticipantId;

        /// <summary>
        /// The write is started but not awaited, so it may still be running when this returns; the
        /// SetAsync overloads wait for it.
        /// </summary>
        public static void Set(string key, string value)
        {
            SecureStorage.SetAsync(key, value);
        }

        public static void Set(string key, int value)
        {
            SecureStorage.SetAsync(key, $"{value}");
        }


        public static async Task SetAppId(int value)
        {
            await SecureStorage.SetAsync(SecureStorageKey.AppId, $"{value}");
        }

        public static Task<string> Get(string key)
        {
            return SecureStorage.GetAsync(key);
        }

        public static void RemovePreferenceByKey(string key)
        {
            SecureStorage.Remove(key);
        }
        public static string GetFormattedKey(int appId, string key)
        {
            return string.Format("{0}_{1}_", appId, key);
        }

        public static string GetFormattedKey(int appId, int eventId, string key)
        {
            return string.Format("{0}_{1}_{2}_", appId, eventId, key);
        }
        public static async Task<int> GetCurrentAppId()
        {

            // A value that is present but not a number leaves TryParse at 0, so 0 is returned
            // rather than -1.
            string encryptedAppId = SecureStorage.GetAsync(SecureStorageKey.AppId).Result;
            if (encryptedAppId.IsValidString())
            {
                int appId;

                int.TryParse(encryptedAppId, out appId);
                return appId;
            }
            return -1;
        }

        public static async Task<int> GetEventId(int appId)
        {
            int eventId;
            // The event id is kept per app, under "{appId}_{GlobalEventId}_", the same key the
            // migration writes.
            if (int.TryParse((Get(GetFormattedKey(appId, SecureStorageKey.GlobalEventId))).Result, out eventId))
            {
                return eventId;
            }
            return -1;
        }

        public static async Task<int> GetParticipantId(int appId)
        {
            int participantId;

            if (int.TryParse((Get(GetFormattedKey(appId, SecureStorageKey.ParticipantId))).Result, out participantId))
            {
                return participantId;
            }
            return -1;
        }

        /// <summary>
        /// Blocks until the read completes; a missing key gives null, as SecureStorage.GetAsync
        /// returns for it.
        /// </summary>
        public static string GetAuthToken(int appId)
        {
            return Get(GetFormattedKey(appId, SecureStorageKey.AuthToken)).Result;
        }


        public static async Task SetAsync(string key, int value)
        {
            await SetAsync(key, $"{value}");
        }

        public static async Task SetAsync(string key, string value)
        {
            await SecureStorage.SetAsync(key, value);
        }
    }
}
