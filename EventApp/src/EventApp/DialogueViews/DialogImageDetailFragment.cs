/*
 * Shows one image full screen in a zoomable view with a back control. The URL comes from the
 * constructor, or from the saved bundle when the fragment is recreated. InitViews loads the image
 * with Glide, showing a placeholder until it arrives, and tints the top bar with the current
 * event's branding colours. Tapping the back control pops the fragment off the back stack.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using static Android.Widget.ImageView;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using AndroidX.ConstraintLayout.Widget;

namespace EventApp.DialogueViews
{
    public class DialogImageDetailFragment : AndroidX.Fragment.App.Fragment
    {
        public string ImageUrl = string.Empty;
        public TextView CrossTextView;
        public TouchImageView ImageView;
        public ConstraintLayout RelativeTopNav;
        private const string IMAGE_URL = "imageUrl";
        private int _appId;
        /// <summary>
        /// Used when Android recreates the fragment; ImageUrl is then restored in OnCreateView.
        /// </summary>
        public DialogImageDetailFragment()
        {

        }

        public DialogImageDetailFragment(string imageUrl)
        {
            this.ImageUrl = imageUrl;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saved so that a recreated fragment reloads the same image.
            outState.PutString(IMAGE_URL, ImageUrl);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.DialogImageDetailFragment, container, false);
            _appId = SecureStorageWrapper.GetCurrentAppId().Result;
            // The URL is replaced only when the bundle is non-empty and holds the key, so a new
            // fragment keeps the constructor's value.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty)
            {
                if (savedInstanceState.ContainsKey(IMAGE_URL))
                {
                    ImageUrl = savedInstanceState.GetString(IMAGE_URL, string.Empty);
                }
            }
            InitViews(view);
            return view;
        }
        private void InitViews(View view)
        {
            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.topNav);
            CrossTextView = view.FindViewById<TextView>(Resource.Id.text_desc);
            ImageView = view.FindViewById<TouchImageView>(Resource.Id.image_desc);


            CrossTextView.Text = "\uF104";
            CrossTextView.SetTypeface(FontFactory.GetFontAwesome(this.Context), Android.Graphics.TypefaceStyle.Normal);

            Glide
                  .With(this)
                  .Load(ImageUrl)
                  .Placeholder(Resource.Drawable.placeholder)
                  .Into(ImageView);
            SetColors();
            CrossTextView.Click += (sender, e) => {
                Activity.SupportFragmentManager.PopBackStack();
            };
            // Caps pinch zoom at a factor of 4.
            ImageView.SetMaxZoom(4f);
            ImageView.VerticalScrollBarEnabled = true;
            ImageView.HorizontalScrollBarEnabled = true;

        }

        /// <summary>
        /// Moves accessibility focus to the back control on every resume, so screen readers start
        /// there.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            CrossTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
        }
        /// <summary>
        /// Colours the top bar with the event's primary background colour and the back glyph with
        /// its primary font colour. Any lookup or parse failure is logged to the console, and the
        /// default colours stay.
        /// </summary>
        private void SetColors()
        {
            try
            {
                int eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                AllEvents appEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;

                if (appEvent != null)
                {
                    RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(appEvent.CustomBrandingTheme.PrimaryBackgroundColor));
                    CrossTextView.SetTextColor(Android.Graphics.Color.ParseColor(appEvent.CustomBrandingTheme.PrimaryFontColor));

                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Exception stackTrace: " + exception.StackTrace);
            }
        }
    }
}
