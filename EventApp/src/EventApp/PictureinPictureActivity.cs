/*
 * Plays an event's live stream, or a virtual-meeting link passed in the intent, in a full-screen
 * VideoView. It moves itself into picture-in-picture when the user leaves, presses back, swipes
 * down, or taps the pip or chat control. OnCreate reads the program item id and meeting link, then
 * loads the stored event for the current app id. That event's live-streaming settings decide
 * whether the chat and web-access controls show, both at create and whenever the window leaves
 * picture-in-picture. The MediaPlayer handed to OnPrepared is kept so that orientation and
 * video-size changes can resize the view to the video's proportion. A receiver is registered in
 * OnStart and unregistered in OnStop, which also stops playback and raises VideoPlayingStatus.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using AndroidX.ConstraintLayout.Widget;

namespace EventApp
{
    /// <summary>
    /// SingleTask with its own task affinity means a later start reaches OnNewIntent on the
    /// existing instance instead of creating another. The listed configuration changes arrive in
    /// OnConfigurationChanged without recreating the activity, so fields such as mp survive
    /// rotation.
    /// </summary>
    [Activity(Label = "PictureinPictureActivity", ResizeableActivity = true, ParentActivity = typeof(BrandActivity),
     ExcludeFromRecents = true, AutoRemoveFromRecents = true, AllowTaskReparenting = true,
     Theme = "@style/Theme.MyAppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.SmallestScreenSize | Android.Content.PM.ConfigChanges.ScreenLayout | Android.Content.PM.ConfigChanges.Orientation, LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
     SupportsPictureInPicture = true,
     TaskAffinity = "com.renledexevent.renledexgo.pip",Exported=false)]
    public class PictureinPictureActivity : AppCompatActivity, View.IOnClickListener,
                                                  MediaPlayer.IOnPreparedListener, MediaPlayer.IOnVideoSizeChangedListener,
                                                  ICustomTouchListener, MediaPlayer.IOnCompletionListener
    {
        VideoView videoView;
        TextView pip;
        TextView txtVideoClose;
        TextView play_pauseControl;
        TextView mTxtChromeCast;
        TextView txtIconChat;

        Android.Net.Uri videoUri;
        Android.Widget.ProgressBar progressBar;

        ConstraintLayout rootConstraintLayout;

        /// <summary>
        /// One builder is shared with the swipe listener created in HandleClickOnViews, so the
        /// aspect ratio set in pictureInPictureMode lands on the same object that listener holds.
        /// </summary>
        private PictureInPictureParams.Builder pictureInPictureParamsBuilder = new PictureInPictureParams.Builder();


        LiveStreamingDto mLiveDto;

        /// <summary>
        /// Set only in OnPrepared; until the first stream is prepared it is null, which
        /// setAspectRatio tolerates.
        /// </summary>
        private MediaPlayer mp;

        /// <summary>
        /// True while a meeting link is playing; it hides the web-access control whatever the
        /// stream settings say.
        /// </summary>
        bool hidechromecast;


        /// <summary>
        /// Request code matched in OnRequestPermissionsResult to tell the camera request apart from
        /// others.
        /// </summary>
        private const int SCANNER_REQUEST = 7;

        PIPKillReciever reciever;

        /// <summary>
        /// Static, so handlers stay attached across instances. VideoPlayingStatus is raised in
        /// OnStop with the program item id; ChatStatus is raised from the chat click with the event
        /// id.
        /// </summary>
        public static event Action<string> VideoPlayingStatus, ChatStatus;

        /// <summary>
        /// _programItemId is 0 when the intent has no extra, and 0 is the only value for which chat
        /// is offered and ChatStatus raised.
        /// </summary>
        int _eventId, _programItemId;

        string _privateEventCode = string.Empty;


        AllEvents _currentEventInfo;

        string _vmlink=string.Empty;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_picture_all);
             InitializeViews();
            HandleClickOnViews();

            // The key is the literal name "ProgramItemId" produced by nameof, not the value of
            // that constant.
            _programItemId = Intent.GetIntExtra(nameof(Core.Constants.ProgramItemId), 0);

            _vmlink = Intent.GetStringExtra("virtualmeetinglink");

            // Static slot shared with VideoPlayerFloatingActivity; reset to 0 in OnStop and when
            // the close control is tapped.
            VideoPlayerFloatingActivity.VMPLAYINGID = _programItemId;

            // The .Result calls block the UI thread until each storage read ends. The app id must
            // come first because both the event id and the event-code key are derived from it.
            var currentAppid = SecureStorageWrapper.GetCurrentAppId().Result;
            _eventId = SecureStorageWrapper.GetEventId(currentAppid).Result;
            _privateEventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentAppid, "GlobalEventCode")).Result;
          
            _currentEventInfo = RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;

            // mLiveDto is null when no event with this id is stored, or it has no stream; every
            // later use checks for that.
            mLiveDto = _currentEventInfo?.LiveStreamingDto;

            // Must run after mLiveDto is assigned, since the chat control depends on it.
            setVisibiltyChatFullScreen();

            videoView.SetZOrderOnTop(false);
            // The prepared listener is what starts playback, through OnPrepared.
            videoView.SetOnCompletionListener(this);
            videoView.SetOnPreparedListener(this);

            pip.Visibility = ViewStates.Visible;

            // The pip control is hidden in landscape; OnConfigurationChanged keeps it in step on
            // later rotations.
            if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
              pip.Visibility = ViewStates.Gone;
            }

            // Created here so that OnStart, which runs after OnCreate, has an instance to
            // register.
            reciever = new PIPKillReciever();
           
            // A meeting link takes priority over the event's stream data.
            if (ExtensionHelper.IsValidString(_vmlink))
            {
                SetVirtualMeetingView();
                hidechromecast = true;
            }
            else
            {
                hidechromecast=false;
                setVideoView();
            }

            // Called after hidechromecast is set on both branches, since the visibility reads it.
            HandleChromecastVisiblity();

        }

        /// <summary>
        /// Leaves hidechromecast untouched, so when reached from OnNewIntent the flag keeps the
        /// value from create.
        /// </summary>
        void SetVirtualMeetingView()
        {
           

            videoUri = Android.Net.Uri.Parse(_vmlink);
            videoView.SetVideoURI(videoUri);
        }

        /// <summary>
        /// The web-access control shows only for a non-meeting stream whose settings allow web
        /// access, or when no settings exist. For example, mLiveDto null with no meeting link gives
        /// Visible.
        /// </summary>
        void HandleChromecastVisiblity()
        {
            if ((mLiveDto != null && !mLiveDto.EnableWebAccessToStream) || hidechromecast)
            {
                mTxtChromeCast.Visibility = ViewStates.Gone;
            }
            else
            {
                mTxtChromeCast.Visibility = ViewStates.Visible;
            }
        }


        /// <summary>
        /// Must run before HandleClickOnViews, which attaches listeners to these fields. Each
        /// control shows a FontAwesome glyph in white.
        /// </summary>
        void InitializeViews()
        {
             videoView = FindViewById<VideoView>(Resource.Id.videoView);
            rootConstraintLayout = FindViewById<ConstraintLayout>(Resource.Id.rootConstraintLayout);
            pip = FindViewById<TextView>(Resource.Id.play_pictureinpicture);
            txtVideoClose = FindViewById<TextView>(Resource.Id.txtVideoClose);
            progressBar = FindViewById<ProgressBar>(Resource.Id.simpleProgressBar);
            txtIconChat = FindViewById<TextView>(Resource.Id.play_txtChat);
            mTxtChromeCast = FindViewById<TextView>(Resource.Id.play_txtChromecast);
            play_pauseControl = FindViewById<TextView>(Resource.Id.play_pauseControl);


            pip.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtVideoClose.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            play_pauseControl.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtIconChat.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            mTxtChromeCast.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

            txtVideoClose.Text = "\uf00d";
            play_pauseControl.Text = "\uf04c";
            pip.Text = "\uf078";
            mTxtChromeCast.Text = "\uf108";
            txtIconChat.Text = "\uf0e6";
            txtVideoClose.SetTextColor(Android.Graphics.Color.White);
            play_pauseControl.SetTextColor(Android.Graphics.Color.White);
            pip.SetTextColor(Android.Graphics.Color.White);
            txtIconChat.SetTextColor(Android.Graphics.Color.White);
            mTxtChromeCast.SetTextColor(Android.Graphics.Color.White);

        }

        void HandleClickOnViews()
        {
            pip.SetOnClickListener(this);
            txtVideoClose.SetOnClickListener(this);
            txtIconChat.SetOnClickListener(this);
            mTxtChromeCast.SetOnClickListener(this);
            play_pauseControl.SetOnClickListener(this);

            // The swipe listener gets the shared builder, the play/pause control and this activity
            // twice: once as context, once as the ICustomTouchListener whose onSwipeDown is
            // defined below.
            rootConstraintLayout.SetOnTouchListener(new HlsSwipeListener(this, pictureInPictureParamsBuilder, play_pauseControl, this));
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Only broadcasts with this action reach the receiver; OnStop unregisters it, pairing
            // with this call.
            var filter = new IntentFilter("com.renledexevent.killpip");

            // From SDK 34 a runtime-registered receiver must state whether it is exported;
            // NotExported limits it to broadcasts from this app.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 34)
            {
                RegisterReceiver(reciever, filter, ReceiverFlags.NotExported);
            }
            else
            {
                RegisterReceiver(reciever, filter);
            }
        }


        /// <summary>
        /// When the live stream data is missing or blank, videoUri keeps its previous value, which
        /// is null on first create.
        /// </summary>
        private void setVideoView()
        {
            // The stream address is trimmed before parsing, so surrounding whitespace in stored
            // data does not end up in the URI.
            string lstStreaminDatam = mLiveDto!=null ? mLiveDto.LiveStreamData?.Trim() : string.Empty;

            if (ExtensionHelper.IsValidString(lstStreaminDatam))
            {
                videoUri = Android.Net.Uri.Parse(lstStreaminDatam);
            }
            // Called even when no new address was found, so the previous URI is set on the view
            // again.
            videoView.SetVideoURI(videoUri);
        }

        /// <summary>
        /// Android calls this when the user leaves through Home or recents, so leaving turns into
        /// picture-in-picture instead of stopping the video.
        /// </summary>
        protected override void OnUserLeaveHint()
        {
            base.OnUserLeaveHint();
            if (!IsInPictureInPictureMode)
                pictureInPictureMode();
        }

        public override void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Android.Content.Res.Configuration newConfig)
        {
            base.OnPictureInPictureModeChanged(isInPictureInPictureMode, newConfig);

            // Invisible, unlike Gone, keeps the close and web-access controls' layout space while
            // the window is small.
            if (IsInPictureInPictureMode)
            {
                txtIconChat.Visibility = ViewStates.Gone;
                pip.Visibility = ViewStates.Gone;
                txtVideoClose.Visibility= ViewStates.Invisible;
                mTxtChromeCast.Visibility= ViewStates.Invisible;

               
                // Shared static flag for other screens; OnStop clears it too, so it never outlives
                // this activity.
                EventApp.Core.Utils.isinpicturemode = true;
            }
            else
            {

                // Restores the controls for full screen, while chat and web access stay subject to
                // the same rules used at create.
                setVisibiltyChatFullScreen();
                pip.Visibility= ViewStates.Visible;
                txtVideoClose.Visibility = ViewStates.Visible;
                HandleChromecastVisiblity();
                EventApp.Core.Utils.isinpicturemode = false;
            }
        }

        void setVisibiltyChatFullScreen()
        {
            // Example: a stream with chat enabled opened for a program item (id 5) still hides
            // chat, since only id 0 qualifies.
            if (mLiveDto != null && mLiveDto.EnableChat && _programItemId==0)
            {
                txtIconChat.Visibility = ViewStates.Visible;
            }
            else
            {
                txtIconChat.Visibility = ViewStates.Gone;
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            // A new intent is ignored while video is playing, so the current stream is not
            // replaced mid-playback.
            if (videoView != null && videoView.IsPlaying)
                return;


            _vmlink = intent.GetStringExtra("virtualmeetinglink");


            if (ExtensionHelper.IsValidString(_vmlink))
            {
                SetVirtualMeetingView();
            }
            else
            {        
                 setVideoView();
            }

           

        }



        protected override void OnStop()
        {
            // OnStop stops playback, raises VideoPlayingStatus and clears the picture-in-picture
            // flag. It then unregisters the receiver registered in OnStart; a stop without a
            // matching start would have nothing registered.
            VideoPlayerFloatingActivity.VMPLAYINGID = 0;

            if (videoView.IsPlaying)
                videoView.StopPlayback();

            if (VideoPlayingStatus != null)
                VideoPlayingStatus(_programItemId.ToString());

            Core.Utils.isinpicturemode = false;
           
            UnregisterReceiver(reciever);


            base.OnStop();
        }



        /// <summary>
        /// Needs the picture-in-picture app op; if the user switched it off for this app, a toast
        /// is shown and the activity finishes. Back, swipe and chat therefore close the screen in
        /// that case.
        /// </summary>
        void pictureInPictureMode()
        {
            if (CheckPIPPermissions())
            {
                txtIconChat.Visibility = ViewStates.Gone;
                mTxtChromeCast.Visibility = ViewStates.Invisible;
                // 200:110 is about 1.82, inside the range Android accepts for picture-in-picture
                // ratios (roughly 1:2.39 to 2.39:1).
                Rational aspectRatio = new Rational(200, 110);
                (pictureInPictureParamsBuilder)
                            .SetAspectRatio(aspectRatio)
                            .Build();
                // Build is called again here so the params passed carry the ratio just set on the
                // shared builder.
                EnterPictureInPictureMode(pictureInPictureParamsBuilder.Build());
            }
            else
            {
                Toast.MakeText(this, "Please enable Picture mode from app settings", ToastLength.Long).Show();
                Finish();
            }
        }

        /// <summary>
        /// Any mode other than Allowed, including Default, counts as not permitted.
        /// </summary>
        private bool CheckPIPPermissions()
        {
            return ((AppOpsManager)GetSystemService(Context.AppOpsService)).CheckOpNoThrow("android:picture_in_picture",
                   Android.OS.Process.MyUid(), ApplicationContext.PackageName) == AppOpsManagerMode.Allowed;
        }

        public void OnClick(View v)
        {

            var id = v.Id;

            switch (id)
            {

                case (Resource.Id.play_pauseControl):
                    // Tapping while paused resumes and shows the progress bar, which OnPrepared
                    // hides again.
                    if (videoView.IsPlaying)
                    {
                        play_pauseControl.Text = "\uf144";
                        videoView.Pause();
                    }
                    else
                    {
                        videoView.Resume();
                        progressBar.Visibility = ViewStates.Visible;
                        play_pauseControl.Text = "\uf04c";
                    }
                    break;

                case (Resource.Id.txtVideoClose):
                    // Cleared here as well as in OnStop, so the shared id is 0 before Finish
                    // starts teardown.
                    VideoPlayerFloatingActivity.VMPLAYINGID = 0;
                    videoView.StopPlayback();
                    Finish();
                    break;
                case (Resource.Id.play_pictureinpicture):
                    pictureInPictureMode();
                    break;
                // Picture-in-picture is requested first; if it is not permitted the activity has
                // already called Finish, yet ChatStatus is still raised for id 0.
                case Resource.Id.play_txtChat:

                    pictureInPictureMode();

                    if (_programItemId == 0)
                        ChatStatus?.Invoke(_eventId.ToString());


                    break;
                case (Resource.Id.play_txtChromecast):
                    // With camera access, opens the QR scanner for web access to the live stream,
                    // passing the event id and code, then finishes. Without it, the user is sent
                    // to settings if Android reports a rationale (after an earlier denial);
                    // otherwise permission is requested.
                    if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
                    {
                        Intent scan_layout = new Intent(this, typeof(QRScannerActivity));
                        scan_layout.PutExtra("EntityId", 0);
                        scan_layout.PutExtra("EventId", _eventId);
                        scan_layout.PutExtra("OverrideBackButton", true);
                        scan_layout.PutExtra("WebAccess", true);
                        scan_layout.PutExtra("WebAccessModule", "EventWatchLive");
                        scan_layout.PutExtra("Title", Resources.GetString(EventApp.Resource.String.ACT_QRCode_Scan));
                        if (string.IsNullOrEmpty(_privateEventCode))
                        {
                            scan_layout.PutExtra("EventCode", string.Empty);
                          
                        }
                        else
                        {
                            scan_layout.PutExtra("EventCode", _privateEventCode);
                           
                        }
                        StartActivity(scan_layout);
                        OverridePendingTransition(Resource.Animation.mainactivity_screen_enter, Resource.Animation.mainactivity_screen_exit);
                        Finish();

                    }
                    else
                    {
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
                        {
                            SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.msg_accesscamera));
                        }
                        else
                        {
                            List<string> permissionList = new List<string>();

                            // At this point the permission is known not to be granted, so the list
                            // always holds the camera permission.
                            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                                permissionList.Add(Android.Manifest.Permission.Camera);

                            ActivityCompat.RequestPermissions(this, permissionList.ToArray(), SCANNER_REQUEST);
                        }

                    }
                    break;
            }
        }

        /// <summary>
        /// Any Denied entry sends the user to settings. An empty grantResults, as when the request
        /// is cancelled, leaves isGranted true and opens the scanner.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Other codes than SCANNER_REQUEST go to the base handler.
            if (requestCode == SCANNER_REQUEST)
            {
                bool isGranted = true;
                foreach (Android.Content.PM.Permission permission in grantResults)
                {
                    if (permission == Android.Content.PM.Permission.Denied)
                    {
                        isGranted = false;
                    }
                }
                if (isGranted)
                {

                    Intent scan_layout = new Intent(this, typeof(QRScannerActivity));
                    scan_layout.PutExtra("EntityId", 0);
                    scan_layout.PutExtra("EventId", _eventId);
                    scan_layout.PutExtra("OverrideBackButton", true);
                    scan_layout.PutExtra("WebAccess", true);
                    scan_layout.PutExtra("Title", Resources.GetString(EventApp.Resource.String.ACT_QRCode_Scan));
                    // As in the click path, the watch-live module is sent whether or not an event
                    // code exists.
                    if (string.IsNullOrEmpty(_privateEventCode))
                    {
                        scan_layout.PutExtra("EventCode", string.Empty);
                        scan_layout.PutExtra("WebAccessModule", "EventWatchLive");

                    }
                    else
                    {
                        scan_layout.PutExtra("EventCode", _privateEventCode);
                        scan_layout.PutExtra("WebAccessModule", "EventWatchLive");

                    }
                    StartActivity(scan_layout);
                    OverridePendingTransition(Resource.Animation.mainactivity_screen_enter, Resource.Animation.mainactivity_screen_exit);
                    Finish();
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.msg_accesscamera));
                }

            }
            else
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// The player is stored before resizing, so later rotations and size changes can reuse it.
        /// </summary>
        public void OnPrepared(MediaPlayer mp)
        {

            this.mp = mp;

            mp.Start();
            progressBar.Visibility = ViewStates.Gone;
            mp.SetOnVideoSizeChangedListener(this);
            setAspectRatio(mp);
        }

        /// <summary>
        /// Back never leaves directly; it enters picture-in-picture, or finishes only when that
        /// mode is not permitted.
        /// </summary>
        public override void OnBackPressed()
        {
            pictureInPictureMode();
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            // Hides system bars only when focus returns in landscape and restores them in
            // portrait; losing focus changes nothing.
            if (hasFocus && Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                // Landscape mode (hide system UI)
                hideSystemUI();
            }
            else if (hasFocus && Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                // Portrait mode (show system UI)
                showSystemUI();
            }

        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // The pip control follows orientation here just as at create, and the view is resized
            // to the new screen.
            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                // Landscape mode
                pip.Visibility = ViewStates.Gone;
                setAspectRatio(mp);

            }
            else if (newConfig.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                // Portrait mode
                pip.Visibility = ViewStates.Visible;
                setAspectRatio(mp);
            }
        }

        /// <summary>
        /// Fits the video inside the screen while keeping its proportion. Example: 1920x1080 video
        /// (1.778) on a 1080x2340 portrait screen (0.462) takes full width 1080 and height
        /// 1080/1.778 = 607. On a 2340x1080 landscape screen (2.167) the else branch gives width
        /// 1.778*1080 = 1920 and height 1080.
        /// </summary>
        void setAspectRatio(MediaPlayer mp)
        {

            try
            {
                // A stream can be prepared before its size is known (height 0); the view keeps its
                // layout size until OnVideoSizeChanged reports the size.
                if (mp != null && mp.VideoHeight > 0)
                {
                    int videoWidth = mp.VideoWidth;
                    int videoHeight = mp.VideoHeight;

                    float videoProportion = (float)videoWidth / (float)videoHeight;

                    // Get the device's screen dimensions
                    DisplayMetrics metrics = new DisplayMetrics();
                    WindowManager.DefaultDisplay.GetMetrics(metrics);
                    int screenWidth = metrics.WidthPixels;
                    int screenHeight = metrics.HeightPixels;

                    float screenProportion = (float)screenWidth / (float)screenHeight;

                    // Get the current layout params of the videoView
                    ViewGroup.LayoutParams lp = videoView.LayoutParameters;

                    // Calculate the correct width and height for the video based on whether it is landscape or portrait
                    if (videoProportion > screenProportion)
                    {
                        // Video is landscape, adjust height
                        lp.Width = screenWidth;
                        lp.Height = (int)((float)screenWidth / videoProportion);
                    }
                    else
                    {
                        // Video is portrait, adjust width
                        lp.Width = (int)(videoProportion * (float)screenHeight);
                        lp.Height = screenHeight;
                    }

                    // Update the videoView layout with the calculated dimensions
                    videoView.LayoutParameters = lp;
                }
            }
            catch (Exception ex)
            {
                // A failure leaves the current layout in place and is only logged.
                ExtensionHelper.PrintWithDetails(ex);
            }
        }

        /// <summary>
        /// ImmersiveSticky lets a swipe show the bars briefly before they hide again; LayoutStable
        /// and LayoutFullscreen keep the content from shifting as they appear.
        /// </summary>
        private void hideSystemUI()
        {
            // Hide system UI
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.Fullscreen |
                                                                  SystemUiFlags.HideNavigation |
                                                                  SystemUiFlags.ImmersiveSticky |
                                                                  SystemUiFlags.LayoutStable |
                                                                  SystemUiFlags.LayoutFullscreen);
        }

        private void showSystemUI()
        {
            // Show system UI
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LayoutStable;
        }

        public void onSwipeDown()
        {
            pictureInPictureMode();
        }

        public void OnCompletion(MediaPlayer mp)
        {
            videoView.CanPause();
        }

        public void OnVideoSizeChanged(MediaPlayer mp, int width, int height)
        {
            setAspectRatio(mp);
        }

        /// <summary>
        /// The context returned by LocaleHelper.onAttach becomes the base, so resources such as the
        /// strings used above resolve through it.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            var context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
    }



}
