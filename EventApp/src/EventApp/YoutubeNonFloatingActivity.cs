/*
 * Plays a live stream or a meeting link inside a WebView by loading a bundled HTML player page
 * with the id in its query string. Close, cast and hidden picture-in-picture controls sit over the
 * player. OnCreate must find the views before wiring listeners, fonts, colors and glyphs. It then
 * reads the app id, event id and private event code from secure storage, and the event's stream
 * record from the local database. The cast control leads to a QR scanner activity for the event:
 * at once when camera permission is held, or after a request tagged SCANNER_REQUEST, which
 * OnRequestPermissionsResult answers with the same launch. Landscape hides the controls and, while
 * the window has focus, switches to fullscreen.
 */
using Android.App;
using Android.Runtime;
using Android.Webkit;
using AndroidX.AppCompat.App;
using EventApp.CustomAndHud;
using EventApp.Core.HelperClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using AndroidY = AndroidX;

namespace EventApp
{
    [Activity(Label = "YoutubeNonFloatingActivity", Theme = "@style/Theme.MyAppTheme", Exported = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class YoutubeNonFloatingActivity : AppCompatActivity, Android.Views.View.IOnClickListener
    {
        private WebView mWebview;
        private Android.Widget.TextView pip;
        private Android.Widget.TextView txtVideoClose;
        private Android.Widget.TextView mTxtChromeCast;
        private string youtube_videoID;
        private Core.Model.LiveStreaming liveDtoObj;
        private Android.Widget.RelativeLayout rel_ControlLayout;
        private bool hidechromecast = false;
        /// <summary>
        /// Request code tying the camera permission request in OnClick to its answer in
        /// OnRequestPermissionsResult. Any other code is handed to the base class.
        /// </summary>
        const int SCANNER_REQUEST = 7;
        private int Event_id;
        private string privateEventCode;

        /// <summary>
        /// Routes clicks by view id. The picture-in-picture view has a listener but no case, so its
        /// clicks fall through to the default and do nothing.
        /// </summary>
        public void OnClick(Android.Views.View v)
        {
            switch (v.Id)
            {
                case Resource.Id.txt_chrome_cast:
                    if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
                    {
                        // The player is finished before the scanner starts, so the scanner
                        // replaces this screen rather than stacking above it.
                        Finish();
                        var intent = new Android.Content.Intent(this, typeof(QRScannerActivity));
                        intent.PutExtra("EntityId", 0);
                        intent.PutExtra("EventId", Event_id);
                        intent.PutExtra("OverrideBackButton", true);
                        intent.PutExtra("WebAccess", true);
                        intent.PutExtra("WebAccessModule", "EventWatchLive");
                        intent.PutExtra("Title", Resources.GetString(Resource.String.EventAppScanQRCodeForCast));
                        // A null or empty private code is sent as an empty string, never as null.
                        if (string.IsNullOrEmpty(privateEventCode))
                        {
                            intent.PutExtra("EventCode", string.Empty);
                        }
                        else
                        {
                            intent.PutExtra("EventCode", privateEventCode);
                        }
                        StartActivity(intent);
                        OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                    }
                    else
                    {
                        // When the system says a rationale should be shown, meaning the user
                        // refused before, the user is sent to the settings screen instead of being
                        // asked again.
                        if (AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
                        {
                            HelperClasses.SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.cameraPermision));
                        }
                        else
                        {
                            // The list can only ever hold the camera permission, because this
                            // branch is reached only when that permission is not granted.
                            List<string> requiredPermissions = new List<string>();
                            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                            {
                                requiredPermissions.Add(Android.Manifest.Permission.Camera);
                            }
                            AndroidX.Core.App.ActivityCompat.RequestPermissions(this, requiredPermissions.ToArray(), SCANNER_REQUEST);
                        }
                    }
                    break;
                case Resource.Id.txt_close:
                    Finish();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A single Denied entry among the results counts as refusal. On grant, the scanner is
        /// launched with the same extras the click path uses; on refusal, the user is sent to
        /// settings.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == SCANNER_REQUEST)
            {
                bool _permissionGranted = true;
                foreach (var result in grantResults)
                {
                    if (result == Android.Content.PM.Permission.Denied)
                    {
                        _permissionGranted = false;
                    }
                }
                if (_permissionGranted)
                {
                    Finish();
                    var intent = new Android.Content.Intent(this, typeof(QRScannerActivity));
                    intent.PutExtra("EntityId", 0);
                    intent.PutExtra("EventId", Event_id);
                    intent.PutExtra("OverrideBackButton", true);
                    intent.PutExtra("WebAccess", true);
                    intent.PutExtra("Title", Resources.GetString(Resource.String.EventAppScanQRCodeForCast));
                    // As in the click path, this path passes the watch-live WebAccessModule
                    // whether or not a private event code exists.
                    if (string.IsNullOrEmpty(privateEventCode))
                    {
                        intent.PutExtra("EventCode", string.Empty);
                        intent.PutExtra("WebAccessModule", "EventWatchLive");
                    }
                    else
                    {
                        intent.PutExtra("EventCode", privateEventCode);
                        intent.PutExtra("WebAccessModule", "EventWatchLive");
                    }
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                }
                else
                {
                    HelperClasses.SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.cameraPermision));
                }
            }
            else {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// Because OnCreate is async void, the framework treats creation as finished at the first
        /// await that does not complete at once. View setup and the blocking reads run first, while
        /// the stream lookup and page load may run after OnCreate has returned.
        /// </summary>
        protected async override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.YoutubeNonFloatingActivity);
            InitializeViews();
            HandleClickOnViews();
            SetTypeFaceforViews();
            SetTextColorforViews();
            SetFontAwesomeforViews();
            pip.Visibility = Android.Views.ViewStates.Gone;
            // .Result blocks the UI thread until each storage read finishes. The event id lookup
            // needs the app id to be read first.
            var appId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
            Event_id = Core.HelperClasses.SecureStorageWrapper.GetEventId(appId).Result;
            privateEventCode = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, HelperClasses.SharedPref.GlobalEventCode));
            // May be null when no stream is stored. HandleChromecastVisiblity treats null as
            // visible, and the branch below then loads nothing.
            liveDtoObj = SQLClient.getInstance().GetLiveStreamingInfoForEvent(Event_id);
            // This sets cast visibility from the stream record; a meeting link below hides it
            // instead.
            HandleChromecastVisiblity();
            youtube_videoID = this.Intent.GetStringExtra("videoUrl");
            // The player page needs JavaScript, and lifting the gesture rule lets it start
            // playback without a tap.
            mWebview.Settings.JavaScriptEnabled = true;
            mWebview.Settings.LoadWithOverviewMode = true;
            mWebview.Settings.UseWideViewPort = true;
            mWebview.Settings.MediaPlaybackRequiresUserGesture = false;
            if (this.Intent.HasExtra("virtualmeetinglink"))
            {
                youtube_videoID = this.Intent.GetStringExtra("virtualmeetinglink");
                mTxtChromeCast.Visibility = Android.Views.ViewStates.Invisible;
            }
            else
            {
                HandleChromecastVisiblity();
                // The stored stream value is trimmed. With no record the id is empty and the load
                // below is skipped, leaving the WebView blank.
                youtube_videoID = liveDtoObj != null ? liveDtoObj.LiveStreamData.Trim() : string.Empty;
            }
            if (!string.IsNullOrEmpty(youtube_videoID))
            {
                mWebview.LoadUrl("file:///android_asset/youtubeplayer.html?videoId=" + youtube_videoID);
            }
        }

        /// <summary>
        /// Cast stays visible when there is no stream record. It is hidden only when a record
        /// exists and has web access turned off.
        /// </summary>
        private void HandleChromecastVisiblity()
        {
            if (liveDtoObj != null && !liveDtoObj.EnableWebAccessToStream)
            {
                mTxtChromeCast.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                mTxtChromeCast.Visibility = Android.Views.ViewStates.Visible;
            }
        }

        /// <summary>
        /// Sets the glyphs for close, picture-in-picture and cast. They draw as icons only with the
        /// FontAwesome typeface applied in SetTypeFaceforViews.
        /// </summary>
        private void SetFontAwesomeforViews()
        {
            txtVideoClose.Text = "\uf00d";
            pip.Text = "\uf078";
            mTxtChromeCast.Text = "\uf108";
        }

        private void SetTextColorforViews()
        {
            txtVideoClose.SetTextColor(Android.Graphics.Color.White);
            pip.SetTextColor(Android.Graphics.Color.White);
            mTxtChromeCast.SetTextColor(Android.Graphics.Color.White);
        }

        private void SetTypeFaceforViews()
        {
            pip.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            txtVideoClose.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            mTxtChromeCast.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
        }

        /// <summary>
        /// All controls share this activity as their listener and are told apart by id in OnClick.
        /// </summary>
        private void HandleClickOnViews()
        {
            pip.SetOnClickListener(this);
            txtVideoClose.SetOnClickListener(this);
            mTxtChromeCast.SetOnClickListener(this);
            txtVideoClose.SetOnClickListener(this);
        }

        /// <summary>
        /// Must run before every other setup step, since they all use these fields.
        /// </summary>
        private void InitializeViews()
        {
            pip = FindViewById<Android.Widget.TextView>(Resource.Id.txtPIP);
            txtVideoClose = FindViewById<Android.Widget.TextView>(Resource.Id.txt_close);
            mTxtChromeCast = FindViewById<Android.Widget.TextView>(Resource.Id.txt_chrome_cast);
            mWebview = FindViewById<Android.Webkit.WebView>(Resource.Id.webview);
            rel_ControlLayout = FindViewById<Android.Widget.RelativeLayout>(Resource.Id.rel_ControlLayout);
        }

        /// <summary>
        /// Fullscreen applies only when the window has focus in landscape. Losing focus, as when a
        /// dialog opens, or being in portrait restores the bars.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            if (hasFocus && this.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                hideSystemUI();
            }
            else
            {
                showSystemUI();
            }
        }
        /// <summary>
        /// The activity declares orientation and screen-size changes as handled, so rotation calls
        /// this instead of recreating the activity, and the WebView page is not reloaded. Landscape
        /// hides the close button and the control bar.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                txtVideoClose.Visibility = Android.Views.ViewStates.Gone;
                rel_ControlLayout.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                txtVideoClose.Visibility = Android.Views.ViewStates.Visible;
                rel_ControlLayout.Visibility = Android.Views.ViewStates.Visible;
            }
        }

        /// <summary>
        /// Hides the status and navigation bars while keeping the layout stable behind them. The
        /// flags are cast because the property is typed as StatusBarVisibility.
        /// </summary>
        private void hideSystemUI()
        {
            this.Window.DecorView.SystemUiVisibility =
               (Android.Views.StatusBarVisibility)
               (Android.Views.SystemUiFlags.LayoutStable
               | Android.Views.SystemUiFlags.LayoutFullscreen
               | Android.Views.SystemUiFlags.HideNavigation
               | Android.Views.SystemUiFlags.Fullscreen
               | Android.Views.SystemUiFlags.Immersive);
        }
        /// <summary>
        /// Setting only LayoutStable clears every hide flag, bringing both bars back.
        /// </summary>
        private void showSystemUI()
        {
            this.Window.DecorView.SystemUiVisibility =
                (Android.Views.StatusBarVisibility)
                    Android.Views.SystemUiFlags.LayoutStable;
        }
    }
}
