/*
 * Shows one feed image full screen under a header bar coloured from the current event's branding,
 * and offers view, download and share actions on the image's original URL. OnCreate reads the URLs
 * and title from the launching intent, loads the image with Glide and wires each tap handler.
 * Downloading needs the write-external-storage permission: a tap without it sends a request, and
 * OnRequestPermissionsResult starts the download once the user grants it. GetEventAppDirectory
 * sets the static _dir, which _file1 is then built from.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Content;
using AndroidX.Fragment.App;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android;
using Android.Content.PM;
using System;
using System.Net;
using Android.Net;
using RenleDex.Standard.DB;
using EventApp.Core.HelperClasses;
using System.Runtime.CompilerServices;

namespace EventApp
{
    /// <summary>
    /// Exported = false means other apps cannot start this activity directly; it opens only through
    /// intents sent from inside the app.
    /// </summary>
    [Activity(Label = "",Exported =false)]
    public class FeedImageDetailActivity : FragmentActivity
    {
        RelativeLayout RelativeTopNav;
        TextView lblMainHeaderTitle, txtBackArrow, txtDwnIcon, txtShareIcon;
        string ThumbUrl, OriginalUrl,ImageTitle;
        string ImageOrientation;
        ImageView GalleryImage;
        /// <summary>
        /// Both fields are static, so every instance shares them, and each OnCreate overwrites
        /// them.
        /// </summary>
        public static Java.IO.File _file1;
        public static Java.IO.File _dir { get; set; }
        string ImageFileName;
        /// <summary>
        /// OnRequestPermissionsResult matches this request code to recognise the answer to the
        /// storage request sent from the download tap.
        /// </summary>
        const int STORAGE_REQUEST = 0x02;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.feedimagedetailactivity);

                // Both lookups wait synchronously on .Result, so they finish before any view is
                // set up.
                int eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;

                // currentEvent is null when no event with this id is in the local list, and each
                // branding step below checks for that.
                AllEvents currentEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;

                // The status bar is only styled when the event is found; otherwise default colours remain.
                if (currentEvent != null)
                    Util.StatusBarColor(this, currentEvent.CustomBrandingTheme, false);

                // Any extra the caller did not supply comes back null; OriginalUrl drives the
                // image load, the tap, the download and the share.
                ThumbUrl = Intent.GetStringExtra("ThumbUrl");
                OriginalUrl = Intent.GetStringExtra("OriginalUrl");
                ImageTitle = Intent.GetStringExtra("ImageTitle");
                ImageOrientation= Intent.GetStringExtra("ImageOrientation");

                txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
                lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                GalleryImage = FindViewById<ImageView>(Resource.Id.GalleryImage);
                txtDwnIcon = FindViewById<TextView>(Resource.Id.txtDwnIcon);
                txtShareIcon= FindViewById<TextView>(Resource.Id.txtShareIcon);

                lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);

                #region font awesome
                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);

                if (currentEvent != null)
                {
                    // ParseColor throws on a string that is not a valid colour, so the theme
                    // values must be well-formed colour strings such as "#RRGGBB".
                    txtBackArrow.SetTextColor(Android.Graphics.Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));
                    lblMainHeaderTitle.SetTextColor(Android.Graphics.Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));

                    RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryBackgroundColor));
                }

                txtDwnIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                txtShareIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);

                // A missing or empty URL shows a bundled drawable and attaches no tap handler, so
                // the fallback image cannot be opened.
                if (string.IsNullOrEmpty(OriginalUrl))
                {
                    GalleryImage.SetImageResource(Resource.Drawable.ixvovik_icon);
                }
                else
                {
                    // Glide gets the URL-decoded form, for example "%20" becomes a space, while
                    // the tap handler below passes the raw OriginalUrl.
                    Bumptech.Glide.Glide.With(this)
                    .Load(WebUtility.UrlDecode(OriginalUrl))
                    .Placeholder(Resource.Drawable.profile_place_holder)  // Placeholder image while loading
                    .Into(GalleryImage);

                    GalleryImage.Click += (sender, e) =>
                    {
                        Intent imageIntent = new Intent(Intent.ActionView);
                        Android.Net.Uri imageUri = Android.Net.Uri.Parse(OriginalUrl);
                        imageIntent.SetDataAndType(imageUri, "image/*");
                        StartActivity(imageIntent);
                    };
                }

                // These are glyph codes in the icon typeface set above, so they show as icons only
                // with that font.
                txtBackArrow.Text = "\uf104";
                txtDwnIcon.Text = "\uf019";
                txtShareIcon.Text = "\uf045";


                lblMainHeaderTitle.Text = ImageTitle;
                // Routing through OnBackPressed gives the back arrow the same close transition as
                // the system back button.
                txtBackArrow.Click += delegate {
                    OnBackPressed();
                };

                #endregion
                #region DownLoadPhotos
                // Next's upper bound is exclusive, so the number runs from 1 to 99998; for example
                // 4821 gives "Img4821.jpg". The same name can come up again on a later open.
                Random r = new Random();
                int i1 = r.Next(1, 99999);
                ImageFileName = "Img" + i1.ToString() + ".jpg";

                // GetEventAppDirectory must run before _file1 is built because it is what assigns
                // _dir; the returned path ends in a slash, so appending the name gives a full
                // path.
                var documentsPath = GetEventAppDirectory();
                var filePath = documentsPath + ImageFileName;

                _file1 = new Java.IO.File(_dir, ImageFileName);
                   
                txtDwnIcon.Click += delegate {
                    // The permission is checked on every tap, because the user can revoke it
                    // between taps.
                    if (CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                    {
                        Util.DownloadPhotos(this,OriginalUrl);
                    }
                    else
                    {
                        // When a rationale is due, the toast is shown before the permission
                        // is requested again.
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.WriteExternalStorage))
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.rw_req_msg), ToastLength.Long).Show();
                            // The result arrives asynchronously in OnRequestPermissionsResult,
                            // which does the download; nothing is downloaded here.
                            ActivityCompat.RequestPermissions(this, new String[] {
                    Manifest.Permission.WriteExternalStorage }, STORAGE_REQUEST);
                        }
                        else
                        {
                            ActivityCompat.RequestPermissions(this, new String[] {
                    Manifest.Permission.WriteExternalStorage }, STORAGE_REQUEST);
                        }
                    }
                };

                txtShareIcon.Click += delegate {
                    // Only the URL is shared, as plain text through ACTION_SEND, not the image
                    // file.
                    Intent share = new Intent();
                    share.SetAction(Intent.ActionSend);
                    share.PutExtra(Intent.ExtraText, OriginalUrl);
                    share.SetType("text/plain");
                    StartActivity(share);
                };

            #endregion
         
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Results for any other request code go to the base class unchanged.
            if (requestCode == STORAGE_REQUEST)
            {
                // The storage request asks for exactly one permission, so the first entry holds
                // its result.
                if (grantResults[0] == Permission.Granted)
                {
                    Util.DownloadPhotos(this,OriginalUrl);
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.rw_common_req_permission_denied), ToastLength.Short).Show();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        public override void OnBackPressed()
        {
            // The transition is set right after Finish so that it applies to this activity
            // closing.
            Finish();
            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.slide_out_right);
        }

        /// <summary>
        /// Points the static _dir at Pictures/RenleDex on shared storage and returns it with a
        /// trailing slash. If creation throws, a toast is shown and whatever _dir holds is still
        /// returned.
        /// </summary>
        private string GetEventAppDirectory()
        {
            try
            {
                // The public Pictures directory is shared storage that other apps can see, not
                // app-private storage.
                _dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(
                            Android.OS.Environment.DirectoryPictures), "RenleDex/");
                if (!_dir.Exists())
                {
                    // Mkdirs also creates any missing parent folders.
                    _dir.Mkdirs();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "Create Directory Error " + ex.Message, ToastLength.Short).Show();
            }
            // If creation threw, _dir keeps its earlier value; when that is null, the
            // concatenation returns just "/".
            return _dir + "/";
        }

        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            // The incoming context passes through LocaleHelper.onAttach, and the base class
            // attaches the returned context, so every resource lookup in this activity uses it.
            Android.Content.Context context = HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
    }
}
