/*
 * Shows a single Twitter post passed in through Intent extras: the author's profile picture, name
 * and screen name, the post text as linked HTML, and its publication date. OnCreate reads the
 * extras, looks up the views, applies fonts and fills the views in order, then wires the back
 * arrow. The date keeps the layout's text unless it parses. Any exception outside the date step
 * stops the setup where it happened and is shown as a short toast.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Android.OS;
using Android.Views;
using Android.Graphics;
using AndroidX.AppCompat.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using EventApp;
using static EventApp.WebviewActivity;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
    public class SocialMediaTwitterDetailPageActivity : Activity
    {
        RelativeLayout RelativeTopNav;
        TextView txtBackArrow, txtHeading, txtDate, lblSubTitle, lblTitle, txtdesc;
        ImageView imgProfile;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.SocialMediaTwitterDetailPage);

            try
            {
                // All extras are read up front. Any of them may be null, and only the profile
                // image URL is checked for that.
                var profileImageUrl = Intent.GetStringExtra("profileImageUrl");
                var profileName = Intent.GetStringExtra("profileName");
                var screenName = Intent.GetStringExtra("screenName");
                var itemTitle = Intent.GetStringExtra("itemTitle");

                txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                lblTitle = FindViewById<TextView>(Resource.Id.lblTitle);
                lblSubTitle = FindViewById<TextView>(Resource.Id.lblSubTitle);
                txtDate = FindViewById<TextView>(Resource.Id.txtPubDate);
                txtdesc = FindViewById<TextView>(Resource.Id.txtDesc);
                imgProfile = FindViewById<ImageView>(Resource.Id.imgPerson);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                txtBackArrow.Text = "\uf104";
                txtHeading.Text = Resources.GetString(Resource.String.NewsMedia_GlobalConstants_PageTitle_Lbl);
                lblTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                lblSubTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtdesc.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                //e.g profile image
                if (string.IsNullOrEmpty(profileImageUrl))
                {
                    imgProfile.SetImageResource(Resource.Mipmap.person);
                }
                else
                {
                    // Glide loads the image asynchronously and shows the person icon until the
                    // image arrives.
                    Bumptech.Glide.Glide.With(this).Load(profileImageUrl).Placeholder(Resource.Mipmap.person).Into(imgProfile);
                }
                lblTitle.Text = profileName;
                lblSubTitle.Text = screenName;

                //--------For linking desc---------
                String textchange = string.Empty;
                // Only Windows-style line breaks are converted, so "a\r\nb" becomes "a<br>b",
                // while a bare "\n" stays and collapses in HTML. A null itemTitle throws here. The
                // outer catch then shows a toast, and the date and back arrow are left unset.
                textchange = itemTitle.Replace("\r\n", "<br>");
                Util.SetTextViewHTML(txtdesc, this, Utils.MarkPhoneAndEmails(textchange));
                // Makes the links produced by MarkPhoneAndEmails respond to taps.
                txtdesc.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                // Same date handling as the feed detail screen. A null or unparsable itemPubDate
                // is caught here, so the back arrow is still wired.
                try
                {
                    var pubdate = System.Convert.ToDateTime(DateHelper.CorrectEstonianDateInJava(Intent.GetStringExtra("itemPubDate")));
                    // The date is formatted as the abbreviated month, a two-digit day and a
                    // four-digit year in the current culture. If parsing fails, txtDate keeps its
                    // layout text.
                    txtDate.Text = pubdate.ToString("MMM dd, yyyy");
                }
                catch (Exception)
                {
                }
                txtBackArrow.Click += (sender, e) =>
                {
                    OnBackPressed();
                };

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        public override void OnBackPressed()
        {
            // Uses the same closing transition as the feed detail screen, so leaving either detail
            // page animates alike.
            Finish();
            OverridePendingTransition(Resource.Animation.open_main, Resource.Animation.close_next);
        }

        #region Class Events
        /// <summary>
        /// Wraps the base context through LocaleHelper.onAttach before OnCreate reads any
        /// resources.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            Android.Content.Context context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
        #endregion
    }
}
