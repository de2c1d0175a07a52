using Android.App;
using Android.Content;
using Android.OS;
using EventApp.Core.HelperClasses;
using RenleDex.LauncherLib;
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
                // The app opened from My Apps is the one the launcher opens on its next start.
                LauncherApp.UpdateMyAppStatusInDB(appId.ToString(), true, MobileOS.Android);
            }
            if (appId != previousAppId)
            {
                // The app opened from its code or link gets its own database: the one open before
                // and its clients are closed (the list in My Apps does the same before it comes here).
                RenleDex.Standard.DB.RenleDexSQLClient.Dispose();
                SQLClient.DisposeSQLClient(true);
                ChatSQLClient.DisposeSQLClient(true);
                APIClient.DisposeInstance();
            }
            await SecureStorageWrapper.SetAppId(appId);
            DBFactory.Database();
            isSwitchApp = appId != previousAppId;

            Intent intent = new Intent(this, typeof(SecondSplashActivity));
            intent.PutExtra("channelId", Intent.GetStringExtra("channelId"));
            intent.PutExtra("messageId", Intent.GetStringExtra("messageId"));
            StartActivity(intent);
            Finish();
        }
    }
}
