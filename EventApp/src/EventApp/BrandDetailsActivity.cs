/*
 * Shows the read-only details of one brand item, found in the local store by the "BrandId" intent
 * extra: its title, its description and an icon glyph chosen by its type name. OnCreate does the
 * lookup, binds and styles the views and wires up the back icon. Any failure during setup is shown
 * as a toast, and the screen stays open.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EventApp.Models;
using Android.Graphics;
using EventApp.CustomAndHud;
using EventApp.Core.HelperClasses;
using Android.Net;

namespace EventApp
{
    [Android.App.Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false)]
    public class BrandDetailsActivity : Android.App.Activity
    {
        TextView txtBackIcon, txtHeading;
        TextView txtDialogTitle, txtDialogIcon, txtDescription;
        LinearLayout LytDescription;
        RelativeLayout RelativeTopNav;
        Brand listItems;
        int BrandId;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_brandDetails);
            try
            {
               
               // A missing extra converts to 0. If the lookup gives null, the first member access
               // throws and the catch below handles it.
               BrandId = Convert.ToInt32(Intent.GetStringExtra("BrandId"));
               listItems = SQLClient.getInstance().GetItemFromBrandList(BrandId);
                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                txtDialogTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                txtDialogIcon = FindViewById<TextView>(Resource.Id.txtIcon);
                txtDescription = FindViewById<TextView>(Resource.Id.txtDescription);
                LytDescription = FindViewById<LinearLayout>(Resource.Id.liDescription);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                txtBackIcon.Text = "\uF104";
                txtDialogTitle.Text = listItems.Title;
                txtDescription.Text = listItems.Description;
                // Type names map to three glyphs: the two text types share one, the two choice
                // types share another, and NoAction has a third. Any other name leaves the icon
                // text as the layout sets it.
                if (listItems.BrandTypeName == "TextAction")
                {
                    txtDialogIcon.Text = "\uF0E6";
                }
                else if (listItems.BrandTypeName == "TextMultipleAnswersOption")
                {
                    txtDialogIcon.Text = "\uF0E6";
                }
                else if (listItems.BrandTypeName == "ChoiceAction")
                {
                    txtDialogIcon.Text = "\uF080";
                }
                else if (listItems.BrandTypeName == "MultipleChoiceAction")
                {
                    txtDialogIcon.Text = "\uF080";
                }
                else if (listItems.BrandTypeName == "NoAction")
                {
                    txtDialogIcon.Text = "\uF05A";
                }
                // The whole description container is hidden when the description is null or empty,
                // not just the text view.
                LytDescription.Visibility = string.IsNullOrEmpty(listItems.Description) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;

                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtBackIcon.Click += delegate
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
        /// Finishes with the same exit animation pair used by the back icon.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.up_to_down_exit, Resource.Animation.not_move);
        }
        /// <summary>
        /// The base context is passed through LocaleHelper before it is attached, so resources come
        /// from the context it returns.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            Context context = HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);

        }
    }
}
