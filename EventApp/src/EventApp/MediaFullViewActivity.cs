/*
 * Shows one image full screen, taken from intent extras, under a top bar coloured with the current
 * event's branding. OnCreate gets the stored app id, passes it to GetEventId, then loads the event
 * record, blocking on each async call before styling any view. Views are found and given fonts,
 * tinted only when an event comes back, and then Glide loads the image into the zoomable view. The
 * back icon goes through OnBackPressed, and AttachBaseContext applies the app locale before any
 * resources are read.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Widget;
using Bumptech.Glide;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp
{
    [Activity(Label = "ProgramDetails"
        , ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme",Exported =false)]

    public class MediaFullViewActivity : AppCompatActivity
    {
        private TextView txtBackIcon;
        private TextView txt_mediaTitle;
        private TouchImageView imageView;
        RelativeLayout RelativeTopNav;
        /// <summary>
        /// Shows one image from the "imageurl" extra full screen, with pinch zoom and the
        /// "imageTitle" extra in the event's colours.
        /// </summary>
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.MediaFullViewTemplate);
            // .Result blocks the UI thread until both storage lookups finish, and the inner call's
            // value is the argument to GetEventId.
            int appId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;

            // The null checks below cover the case where no event comes back, which leaves the
            // default theme colours.
            AllEvents allEvents = EventSQLClient
                       .GetInstance(Util.DBManagerParams)
                       .GetEventFromEventList(appId).Result;

            // Applies the event's status bar colour only when the event is found.
            if (allEvents != null)
                Util.StatusBarColor(this, allEvents.CustomBrandingTheme);


            // Either extra is null when the caller leaves it out.
            string imageTitle = Intent.GetStringExtra("imageTitle");
            string image_url = Intent.GetStringExtra("imageurl");

            txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            txt_mediaTitle = FindViewById<TextView>(Resource.Id.txtImageTitle);
            imageView = FindViewById<TouchImageView>(Resource.Id.imageView);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeidTopNav);
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            txt_mediaTitle.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);

            // Color.ParseColor throws for a colour string it cannot parse, and no try block
            // surrounds these calls.
            if(allEvents !=null)
            {
                txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryFontColor));
                txt_mediaTitle.SetTextColor(Android.Graphics.Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryFontColor));
                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryBackgroundColor));
            }

            txt_mediaTitle.Text = imageTitle;
            txtBackIcon.Text = FontFactory.ChevronLeft;

            // The placeholder shows while loading; with a null url Glide keeps showing the
            // placeholder or error image.
            Glide.With(this).Load(image_url)
            .Placeholder(Resource.Drawable.DefaultEventDetailCover).Into(imageView);
            // Zoom is limited to four times the fitted size.
            imageView.SetMaxZoom(4f);
            imageView.VerticalScrollBarEnabled = true;
            imageView.HorizontalScrollBarEnabled = true;
            txtBackIcon.Click += TxtBackIcon_Click;

        }

        /// <summary>
        /// OnBackPressed is not overridden in this class, so the default back handling closes the
        /// screen.
        /// </summary>
        private void TxtBackIcon_Click(object sender, System.EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// The same locale wrapping as MapActivity and MediaActivity, so strings resolve in the
        /// app's chosen language.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            Android.Content.Context contextWrap = EventApp.HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(contextWrap);
        }

    }
}
