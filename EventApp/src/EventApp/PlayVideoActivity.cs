/*
 * Plays a single video from the "VideoUrl" intent extra in a VideoView, with a media controller
 * anchored to it. OnCreate lets orientation follow the sensor and loads a thumbnail frame off the
 * UI thread as the view's background. It also fades the view in after 500 ms and shows the
 * controller once the video is prepared. The back icon and the back key both finish with a slide
 * animation, and any exception during setup is shown in a toast.
 */
using EventApp.HelperClasses;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using System;
using static Android.Widget.MediaController;
using EventApp;
using EventApp.Core;

namespace EventApp
{

    /// <summary>
    /// The Portrait orientation set here is replaced by Sensor in OnCreate; the listed changes do
    /// not recreate the activity.
    /// </summary>
    [Activity(ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize,
      ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,Label = "",Exported=false)]

    public class PlayVideoActivity : Activity
    {
        VideoView videoView;
        public static MediaController mediaController;
        TextView txtBackIcon;
        TextView ProgramTitle;
        RelativeLayout RelativeTopNav;
        string VideoUrl;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.video_layout);
            try
            {
                // Sensor orientation overrides the Portrait value from the attribute, so the video
                // can rotate with the device.
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Sensor;

                VideoUrl = Intent.GetStringExtra("VideoUrl");

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                ProgramTitle = FindViewById<TextView>(Resource.Id.ProgramTitle);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);


                videoView = FindViewById<VideoView>(Resource.Id.videoView);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                 ProgramTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.Text = "\uf104";

                // The second argument turns on the controller's fast-forward and rewind buttons.
                MediaController mediaController = new MyMediaController(this,true);

                videoView.SetMediaController(mediaController);

                Android.Net.Uri videoUri = Android.Net.Uri.Parse(VideoUrl);
                videoView.SetVideoURI(videoUri);
                mediaController.SetMediaPlayer(videoView);
                mediaController.SetAnchorView(videoView);
                ViewCompat.SetFitsSystemWindows(mediaController, true);
                // Creating the thumbnail retrieves frames from the URL on a background thread, and it
                // can return null, which leaves the view without a usable background.
                System.Threading.Tasks.Task.Run(() =>
                {
                    var thumb = ThumbnailUtils.CreateVideoThumbnail(VideoUrl, ThumbnailKind.FullScreenKind);

                    RunOnUiThread(() =>
                    {
                        videoView.Background = new BitmapDrawable(thumb);
                    });
                });
                // The view stays transparent (alpha 0) for 500 ms after being drawn on top, then
                // becomes opaque.
                videoView.SetZOrderOnTop(true);
                videoView.SetFitsSystemWindows(true);



                videoView.Visibility = ViewStates.Visible;
                videoView.Alpha = 0;
                // The Handler is created on the UI thread here, so the posted action already runs
                // there.
                new Handler().PostDelayed(() =>
                {
                    base.RunOnUiThread(() =>
                    {
                        videoView.Alpha = 1;
                    });
                }, 500);

                // Shows the controller once the stream is ready, so its controls act on a prepared
                // player.
                videoView.Prepared += (object sender, EventArgs e) =>
                {
                    mediaController.Show();
                };

                txtBackIcon.Click += (object sender, EventArgs e) =>
                {
                    OnBackPressed();
                };
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// The transition is set right after Finish so the slide animation applies to this exit.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
            this.OverridePendingTransition(Resource.Animation.backslide_left_animation, Resource.Animation.nothing);
        }


        /// <summary>
        /// Passes useFastForward to the base; Hide only delegates, so the controller behaves as the
        /// base class does.
        /// </summary>
        public class MyMediaController : MediaController
        {
            public MyMediaController(Context context, bool useFastForward) : base(context, useFastForward)
            {
            }

            public override void Hide()
            {
                base.Hide();
            }
        }

        /// <summary>
        /// The locale-wrapped context becomes the base before any resources are read.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            var context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
    }

   
}
