/*
 * Shows a brand item that has only a title and a description, with no action to take. OnCreate
 * resolves the current event for its branding colours and reads the brand id and icon from the
 * intent. It then loads the brand from the local database and fills the title and an HTML
 * description with tappable phone numbers, emails and links. Any failure along the way is shown as
 * a toast, and the back icon or back key closes the screen with a slide-down.
 */
namespace EventApp
{
    using System;
    using System.Runtime;
    using System.ComponentModel;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.Media;
    using Android.OS;
    using Android.Provider;
    using Android.Text;
    using Android.Text.Method;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Android.Webkit;
    using EventApp.HelperClasses;
    using EventApp.Models;
    using EventApp.Core;
    using EventApp.Core.HelperClasses;
    using System.Timers;
    [Android.App.ActivityAttribute(Label = "", Theme = "@style/Theme.MyMaterialAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported=false)]
    public class BrandNoActionActivity : Activity
    {
        private TextView txtBackIcon, txtHeading, txtTitle, txtDescription, txtIcon;
        private RelativeLayout RelativeTopNav;
        private Brand BrandlistItems;
        private string TextIcon;
        private int BrandId;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.NoActionBrandDialog);
            try
            {
                // A null app id makes the cast throw, and the catch below turns that into a toast.
                int eventId = await SecureStorageWrapper.GetEventId((int)await SecureStorageWrapper.GetCurrentAppId());
                var item = await RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId);
                BrandId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                TextIcon = Intent.GetStringExtra("DialogTextIcon");

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                txtIcon = FindViewById<TextView>(Resource.Id.txtIcon);
                txtDescription = FindViewById<TextView>(Resource.Id.txtDescription);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeBrandTopNav);

                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                // Theme colours and the status bar colour are applied only when the event was
                // found.
                if (item != null)
                {
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(item.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Color.ParseColor(item.CustomBrandingTheme.PrimaryFontColor));
                    txtHeading.SetTextColor(Color.ParseColor(item.CustomBrandingTheme.PrimaryFontColor));
                    Util.StatusBarColor(this, item.CustomBrandingTheme, true);
                }
                // Glyph code drawn with the FontAwesome typeface set above.
                txtBackIcon.Text = "\uf104";
                txtIcon.Text = TextIcon;

                BrandlistItems = SQLClient.getInstance().GetItemFromBrandList(BrandId);

                if (BrandlistItems != null)
                {
                    // A null or empty title becomes an empty string; the icon's ContentDescription
                    // takes the raw title.
                    txtTitle.Text = string.IsNullOrEmpty(BrandlistItems.Title) ? string.Empty : BrandlistItems.Title;
                    txtIcon.ContentDescription = BrandlistItems.Title;
                    if (string.IsNullOrEmpty(BrandlistItems.Description))
                    {
                        txtDescription.Visibility = ViewStates.Gone;
                        txtDescription.Text = string.Empty;
                    }
                    else
                    {
                        // CRLF breaks become <br>, phone numbers and emails are marked, entities
                        // are decoded, and the result is parsed as HTML. LinkMovementMethod makes
                        // the resulting links tappable.
                        string Afterfilter = BrandlistItems.Description.Replace("\r\n", "<br>");
                        txtDescription.SetText(Android.Text.Html.FromHtml(System.Net.WebUtility.HtmlDecode(Utils.MarkPhoneAndEmails(Afterfilter))), TextView.BufferType.Spannable);
                        txtDescription.MovementMethod = LinkMovementMethod.Instance;
                        txtDescription.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    // With no brand found, both texts are cleared and the description's visibility
                    // is left as the layout sets it.
                    txtTitle.Text = string.Empty;
                    txtDescription.Text = string.Empty;
                }

                txtBackIcon.Click += (sender, e) => {
                    OnBackPressed();
                };

                if (BrandlistItems != null && !string.IsNullOrEmpty(BrandlistItems.Description))
                {
                    // This runs after the block above and sets the description again from the raw
                    // text through Util.SetTextViewHTML, so its output is what the user finally
                    // sees.
                    Util.SetTextViewHTML(txtDescription, this, Utils.MarkPhoneAndEmails(BrandlistItems.Description));
                }

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Closes the screen and slides it out to the bottom; the back icon routes here as well.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.hold, Resource.Animation.exit_to_bottom);
        }

        protected override void AttachBaseContext(Context @base)
        {
            // The base context is replaced with the one LocaleHelper.onAttach returns, so resource
            // strings resolve through that context.
            Context context = HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }

    }
}
