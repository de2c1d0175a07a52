/*
 * Overlays an event's custom branding colors and logos onto an application's color profile. The
 * current app id, and then its event id, are read from secure storage, blocking on each task. When
 * an event id is found, that event's branding theme is loaded from the local event database. Each
 * non-null branding value then replaces the matching profile value, and each null one keeps the
 * existing value.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using EventApp.Core.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using TextAlignment = Android.Views.TextAlignment;

namespace Ixvovik.Android.HelperClasses
{
    internal class CustomThemHelper
    {
        public ApplicationInformation UpdatingColorForAndroid(ApplicationInformation applicationInformationnColors)
        {
            var eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
            // An event id of -1 skips the overlay entirely and returns the input untouched.
            if (eventId != -1)
            {
                var customBranding = EventSQLClient.GetInstance(EventApp.Util.DBManagerParams).GetEventFromEventList(eventId).Result.CustomBrandingTheme;
                ColorProfile colorProfile = applicationInformationnColors.colorProfile;
                if (customBranding != null)
                {
                    colorProfile.CTABackgroundColor = customBranding.CTABackgroundColor ?? colorProfile.CTABackgroundColor;
                    colorProfile.CTAFontColor = customBranding.CTAFontColor ?? colorProfile.CTAFontColor;
                    colorProfile.MenuBackgroundColor = customBranding.MenuBackgroundColor ?? colorProfile.MenuBackgroundColor;
                    // The branding names differ from the profile names here: MenuFontColor feeds
                    // MenuForegroundColor, and the Primary colors feed the top navigation bar.
                    colorProfile.MenuForegroundColor = customBranding.MenuFontColor ?? colorProfile.MenuForegroundColor;
                    colorProfile.TopNavBackgroundColor = customBranding.PrimaryBackgroundColor ?? colorProfile.TopNavBackgroundColor;
                    colorProfile.TopNavForegroundColor = customBranding.PrimaryFontColor ?? colorProfile.TopNavForegroundColor;
                    // The light mode logo becomes the default logo, and the dark mode logo becomes
                    // the dark theme logo.
                    colorProfile.LogoUri = customBranding.LightModeLogoUrl ?? colorProfile.LogoUri;
                    colorProfile.DarkThemeLogoUri = customBranding.DarkModeLogoUrl ?? colorProfile.DarkThemeLogoUri;
                }
            }
            // The same object that was passed in is returned.
            return applicationInformationnColors;
        }
    }
}
