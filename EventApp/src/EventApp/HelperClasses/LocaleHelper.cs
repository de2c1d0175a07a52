using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Java.Util;
using EventApp.HelperClasses;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.HelperClasses;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// Stores the chosen language per app and event and applies it to the process default locale
    /// and to activity contexts.
    /// </summary>
    public class LocaleHelper
    {
        private static String SELECTED_LANGUAGE = "Locale.Helper.Selected.Language";
        private static int _appId;
        private static string _eventId;

        /// <summary>
        /// Captured once at class load from the device locale and refreshed by onAttach when no
        /// event language is stored.
        /// </summary>
        public static string Default_Lang = Locale.Default.Language;

        // called from other activities to change locale of phone using the specified parameter "Language Code"
        public static void changeLanguage(string LanguageCode)
        {
            // Blocks on async storage reads; the app and event ids cached here are reused by
            // onAttach, so changeLanguage should run first.
            _appId = SecureStorageWrapper.GetCurrentAppId().Result;
            _eventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId")).Result;
            string language = Default_Lang;
            if (ExtensionHelper.IsValidString(LanguageCode))
            {
                // Any code containing "en", e.g. "en" or "en-US", is stored as plain "en"; a null
                // or invalid code falls back to Default_Lang.
                if (LanguageCode.Contains("en")) //Both "en" and "en-US"
                {
                    language = "en";
                }
                else
                {
                    language = LanguageCode;
                }
            }
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, _eventId, "EventLang"), language);
            Locale.Default = new Locale(language);
           
            
            // The date-format helper is reset before its language changes so no formats cached for
            // the old language survive.
            DateTimeStandardFormatsHelper.Dispose();
            DateTimeStandardFormatsHelper.Lang = language;
    }

    // called from activities where we want to change the locale of the phone at the onCreate()
    // it just uses the selected language from anywhere in the class
    public static Context onAttach(Context context)
        {
            // Reads with the ids cached by changeLanguage; before that call they are loaded here
            // from storage the same way.
            if (_eventId == null)
            {
                _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                _eventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId")).Result;
            }
            string language = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(_appId, _eventId, "EventLang")).Result;

            if (ExtensionHelper.IsValidString(language))
            {
                return setLocale(context, language);
            }

            string defLanguage = Locale.Default.Language;
            Default_Lang = Locale.Default.Language;
            return setLocale(context, defLanguage);
        }

        private static void persist(Context context, string language)
        {
            ISharedPreferencesEditor sharedPreferencesEditor = context.GetSharedPreferences("RenleDexGoPrefs", FileCreationMode.Private).Edit();
            sharedPreferencesEditor.PutString(SELECTED_LANGUAGE, language);
            sharedPreferencesEditor.Apply();
        }
        /// <summary>
        /// Persists the language to shared preferences first, then returns a new context; callers
        /// must use the returned context for resources to change.
        /// </summary>
        public static Context setLocale(Context context, string language)
        {
            persist(context, language);
            return updateResources(context, language);
        }


        // this method calls the updated configs
        //changes the context and resources too
        private static Context updateResources(Context context, string language)
        {
            Locale locale = new Locale(language);
            Locale.Default = locale;
            Configuration configuration = context.Resources.Configuration;
            // Layout direction follows the locale, so right-to-left languages mirror the layout.
            configuration.SetLocale(locale);
            configuration.SetLayoutDirection(locale);
            return context.CreateConfigurationContext(configuration);
        }

        

    }
}
