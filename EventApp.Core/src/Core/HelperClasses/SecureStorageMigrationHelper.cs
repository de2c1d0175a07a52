/*
 * Moves values from the legacy secure storage into the current one, per app id. In a launcher app
 * whose database exists, the stored app id is carried over first. Then every subscribed app whose
 * EncryptedAppId parses as a number gets its values moved; otherwise only the fixed id 209 is
 * handled. For each app the event id is moved first, because five event-scoped keys are built from
 * it. Then every key named in SecureStorageKey is read, removed from the legacy store and written
 * to the new one.
 */
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EventApp.Core.HelperClasses
{
    public class SecureStorageMigrationHelper
    {
        public static void SecureStorageMigration(RenleDex.LauncherLib.MobileOS mobileOS)
        {
            int currentAppId = -1;
            if (Utils.IsLauncherApp() && RenleDex.LauncherLib.DB.LauncherDBFactory.IsDBExists(mobileOS))
            {
                List<RenleDex.LauncherLib.Models.MySubscribedApp> allApps = RenleDex.LauncherLib.DB.LauncherSQLClient.GetInstance(mobileOS).GetMyAllApps();
                if (allApps != null && allApps.Count > 0)
                {
                    // Read before Remove, so the value is in hand when the legacy entry is
                    // deleted.
                    string appId = MigrationHelpers.LegacySecureStorage.GetAsync(SecureStorageKey.APPID).Result;
                    MigrationHelpers.LegacySecureStorage.Remove(SecureStorageKey.APPID);
                    SecureStorageWrapper.Set(SecureStorageKey.APPID, appId);
                    foreach (var app in allApps)
                    {
                        // Apps whose id does not parse as an integer are skipped.
                        if (int.TryParse(app.EncryptedAppId, out currentAppId))
                        {
                            MigrateAllSecureStorageValues(currentAppId);
                        }
                    }

                }
            }
            else
            {
                currentAppId = 209;
                if (currentAppId > -1)
                {
                    MigrationHelpers.LegacySecureStorage.Remove(SecureStorageKey.APPID);
                    SecureStorageWrapper.Set(SecureStorageKey.APPID, currentAppId);
                    MigrateAllSecureStorageValues(currentAppId);
                }

            }
        }

        private static void MigrateAllSecureStorageValues(int appId)
        {
            string securedValue = string.Empty;
            int eventId = -1;

            List<string> allKeys = GetAllSecureStorageKeys();
            // Handled before the loop because the event id becomes part of the event-scoped key
            // format used below.
            string eventKey = SecureStorageWrapper.GetFormattedKey(appId, SecureStorageKey.GlobalEventId);
            string value = MigrationHelpers.LegacySecureStorage.GetAsync(eventKey).Result;
            MigrationHelpers.LegacySecureStorage.Remove(eventKey);
            if (int.TryParse(value, out eventId))
            {
                SecureStorageWrapper.Set(eventKey, eventId);
            }
            foreach (var key in allKeys)
            {
                string formattedKey = string.Empty;
                // These five keys are stored per app and event, as "{appId}_{eventId}_{key}_"; all
                // others are stored as "{appId}_{key}_".
                if (key.Equals(SecureStorageKey.IsCheckIn) || key.Equals("LastSocialMediaTime_") || key.Equals(SecureStorageKey.MyProgramReminders) || key.Equals(SecureStorageKey.CurrentPointsCount) || key.Equals(SecureStorageKey.EventLang))
                {
                    if (eventId > -1)
                    {
                        formattedKey = SecureStorageWrapper.GetFormattedKey(appId, eventId, key);
                    }
                }
                else
                {
                    formattedKey = SecureStorageWrapper.GetFormattedKey(appId, key);
                }


                securedValue = MigrationHelpers.LegacySecureStorage.GetAsync(formattedKey).Result;
                MigrationHelpers.LegacySecureStorage.Remove(formattedKey);
                // The legacy entry is removed even when its value is not written, so a value that
                // IsValidString rejects is dropped.
                if (securedValue.IsValidString())
                {
                    SecureStorageWrapper.Set(formattedKey, securedValue);
                }
            }

        }

        internal static List<string> GetAllSecureStorageKeys()
        {
            // Every public field is read with GetValue(null), so the type's fields must be static
            // or const; the text of each value becomes one key.
            FieldInfo[] fieldInfos = typeof(SecureStorageKey).GetFields();
            List<string> vs = new List<string>();
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                var constantValue = fieldInfo.GetValue(null);
                vs.Add(constantValue.ToString());
            }
            return vs;
        }

    }
}
