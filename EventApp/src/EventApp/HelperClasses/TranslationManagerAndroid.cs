/*
 * Looks up a string resource by key in the language chosen for the current event, for shared code
 * that goes through ITranslationManager.
 */
using Android.Content;
using Android.Content.Res;
using EventApp.Core.HelperClasses;
using EventApp.Core.Interfaces;

namespace EventApp.HelperClasses
{
    public class TranslationManagerAndroid : ITranslationManager
    {
        public string GetText(string key)
        {
            // The fully qualified "package:string/key" form lets GetIdentifier run with null type
            // and package. An unknown key gives id 0.
            var s = string.Format("{0}:string/{1}", Android.App.Application.Context.PackageName, key);
            var id = Android.App.Application.Context.Resources.GetIdentifier(s, null, null);
            return getResStringLanguage(id);
        }
        
        public string getResStringLanguage(int id)
        {
            int appId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
            string eventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, SecureKeys.GlobalEventId)).Result;
            var eventLang = LocaleHelper.Default_Lang;
            // The language stored for this app and event is used when present. An empty or missing
            // value keeps LocaleHelper.Default_Lang.
            string eventLangRes = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(appId, eventId, SecureKeys.EventLang)).Result;
            if (!string.IsNullOrEmpty(eventLangRes))
            {
                eventLang = eventLangRes;
            }
            
            Configuration configuration = Android.App.Application.Context.Resources.Configuration;
            configuration.SetLocale(new Java.Util.Locale(eventLang));
            // The locale is applied to the application-wide Resources before reading, so it also
            // stays in effect for later lookups through that context.
            Android.App.Application.Context.Resources.UpdateConfiguration(configuration, null);
            return Android.App.Application.Context.Resources.GetString(id); 
        }
    }
}
