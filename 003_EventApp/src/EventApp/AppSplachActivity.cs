using Android.App;
using Android.Content;
using Android.OS;
using EventApp.Core.HelperClasses;
using RenleDex.LauncherLib.API;

namespace EventApp
{
    /// <summary>
    /// Launcher: opens one of My Apps. The app (by "encryptid", or "activeAppId" when it is
    /// already set up) becomes the current app, then its own splash routes on, with any chat
    /// push ("channelId", "messageId") passed along.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.NoOverlay", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false, NoHistory = true)]
    public class AppSplachActivity : Activity
    {
        /// <summary>
        /// Set when the opened app differs from the one open before; the home screen resets it.
        /// </summary>
        public static bool isSwitchApp;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            int previousAppId = await SecureStorageWrapper.GetCurrentAppId();
            int appId = previousAppId;
            string encryptedAppId = Intent.GetStringExtra("encryptid");
            if (!string.IsNullOrEmpty(encryptedAppId))
            {
                var appInfo = await LauncherAPIClient.GetContainerAppInfo(encryptedAppId);
                if (appInfo != null && appInfo.appid > 0)
                {
                    appId = appInfo.appid;
                }
            }
            else if (int.TryParse(Intent.GetStringExtra("activeAppId"), out int activeAppId) && activeAppId > 0)
            {
                appId = activeAppId;
            }
            await SecureStorageWrapper.SetAppId(appId);
            isSwitchApp = appId != previousAppId;

            Intent intent = new Intent(this, typeof(SecondSplashActivity));
            intent.PutExtra("channelId", Intent.GetStringExtra("channelId"));
            intent.PutExtra("messageId", Intent.GetStringExtra("messageId"));
            StartActivity(intent);
            Finish();
        }
    }
}
