/*
 * Shows the event's image archive in a grid. OnCreate reads the session values off the UI thread,
 * then back on the UI thread it sets up the views, opens the menu and starts LoadImages.
 * LoadImages fetches the list from the server behind the shared progress HUD. ShowImages replaces
 * the list and the adapter together, so the click handler indexes the same list the grid displays,
 * and it shows a placeholder text when the list is empty. Back opens the drawer instead of leaving
 * the screen.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// The menu's Image gallery: the event's images (the server's image archive of the event), each
    /// with its thumbnail and title; a tap opens the original image zoomable in ZoomImgActivity.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Exported = false, Theme = "@style/Theme.MyMaterialAppTheme")]
    public class ImageGalleryActivity : DrawerBaseActivity
    {
        private TextView txtSliderIcon, GalleryHeading, txtNoImages;
        private RelativeLayout RelativeTopNav;
        private GridView galleryGridView;
        /// <summary>
        /// Replaced only in ShowImages, together with the grid's adapter, so grid positions always
        /// index this list.
        /// </summary>
        private List<ImageGalleryBase> images = new List<ImageGalleryBase>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_image_gallery);

            // The caller's standard extras, else the stored values, as on the other menu screens.
            Task.Run(async () =>
            {
                await GetValuesFromIntentOrPrefsAsync();
                // InitViews must run before LoadImages, because ShowImages uses galleryGridView
                // and txtNoImages.
                RunOnUiThread(() =>
                {
                    InitViews();
                    Menu_Open();
                    LoadImages();
                });
            });
        }

        private void InitViews()
        {
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
            GalleryHeading = FindViewById<TextView>(Resource.Id.GalleryHeading);
            txtNoImages = FindViewById<TextView>(Resource.Id.txtNoImages);
            galleryGridView = FindViewById<GridView>(Resource.Id.galleryGridView);

            // Glyph for the menu button, which needs the icon font set on the next line.
            txtSliderIcon.Text = "\uF0C9";
            txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            GalleryHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            if (_currentEventInfo != null)
            {
                // Uses the event's custom menu title when the translations define one, and the
                // string resource otherwise.
                GalleryHeading.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.ImageGalleryMenuTitleKey) ?? Resources.GetString(Resource.String.image_gallery);
                if (_currentEventInfo.CustomBrandingTheme != null)
                {
                    // These colour strings must parse, or Color.ParseColor throws.
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    GalleryHeading.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                }
            }

            txtSliderIcon.Click += (sender, e) => OpenDrawer();
            galleryGridView.ItemClick += GalleryGridView_ItemClick;
        }

        /// <summary>
        /// The event's images from the server; without a network, or when the server does not
        /// answer, the gallery says so and stays empty.
        /// </summary>
        private void LoadImages()
        {
            // Offline there is no request: a toast appears and an empty grid brings up the
            // placeholder text.
            if (!Networking.IsNetworkAvailable(this))
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.lbl_message_nonetwork), ToastLength.Short).Show();
                ShowImages(new List<ImageGalleryBase>());
                return;
            }
            // The HUD goes up before the background task starts and is dismissed on the UI thread
            // in every outcome, since any failure is caught and only leaves result null.
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading), -1, CustomAndHudDialog.MaskType.Black);
            Task.Run(async () =>
            {
                List<ImageGalleryBase> result = null;
                try
                {
                    // The POST body holds the session token and the event id as strings.
                    var request = new Dictionary<string, string> { { "auth", _authToken }, { "eventId", _eventId.ToString() } };
                    result = await new BaseAPIClient().MakeRequest<List<ImageGalleryBase>>(Util.DBManagerParams.BaseUrl + "/Event/GetImageArchive", "POST", request);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("An Exception occured in GetImageArchive " + ex.Message);
                }
                RunOnUiThread(() =>
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    // Only a null result, whether thrown or returned, adds the connection toast;
                    // an empty list from the server shows just the placeholder.
                    if (result == null)
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.please_check_internet_alert), ToastLength.Short).Show();
                    }
                    ShowImages(result ?? new List<ImageGalleryBase>());
                });
            });
        }

        private void ShowImages(List<ImageGalleryBase> list)
        {
            images = list;
            galleryGridView.Adapter = new GalleryAdapter(this, images);
            txtNoImages.Visibility = images.Count == 0 ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// The original image (its URL may be URL-encoded) in the zoomable viewer.
        /// </summary>
        private void GalleryGridView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes images, the list the current adapter was built from.
            var image = images[e.Position];
            var intent = new Intent(this, typeof(ZoomImgActivity));
            // For example, "a%20b.jpg" becomes "a b.jpg"; WebUtility.UrlDecode also turns '+' into
            // a space.
            intent.PutExtra("ImageUrl", WebUtility.UrlDecode(image.OriginalUrl));
            StartActivity(intent);
        }

        public override void OnBackPressed()
        {
            OpenDrawer();
        }
    }
}
