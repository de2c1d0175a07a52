/*
 * Fills one participant row of a RecyclerView list. The constructor looks up the row's child views
 * once, assigns fonts and reads the current app id. BindText is then called for each participant
 * the row shows: it writes name, company and title, and chooses the avatar. The avatar is a
 * Glide-loaded circular photo when the participant has an icon URL, otherwise a round initials
 * badge colored from the custom branding. Both avatar views are hidden at the start of every bind
 * because recycled rows still carry the previous participant's state.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using RenleDex.Standard;
using Android.Content;
using RenleDex.Standard.HelperClasses;
using EventApp.HelperClasses;
using Android.Preferences;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using AndroidX.Core.View;
using Java.Lang;
using RenleDex.Standard.Model;
using Bumptech.Glide.Request;
using EventApp.Core;
using Android.Text.Util;
using AndroidX.AppCompat.App;
using Orientation = Android.Widget.Orientation;
using EventApp.Models;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace EventApp.Adapter.ViewHolder
{
    public class ParticipantHolder : RecyclerView.ViewHolder
    {
        private int _appId;
        public TextView ListHeaderTxt { get; set; }
        public TextView txtCompanyName { get; set; }
        public TextView txtparticipantTitle { get; set; }
        public ImageView Listimageview { get; set; }
        public TextView initialsView { get; set; }
        public LinearLayout ListLinearLayout { get; set; }
        public ParticipantHolder(View itemview) : base(itemview)
        {
            Listimageview = itemview.FindViewById<ImageView>(Resource.Id.target_image);
            ListLinearLayout = itemview.FindViewById<LinearLayout>(Resource.Id.linListLayout);
            initialsView = itemview.FindViewById<TextView>(Resource.Id.idLLProgramTag);
            txtCompanyName = itemview.FindViewById<TextView>(Resource.Id.txtCompanyName);
            ListHeaderTxt = itemview.FindViewById<TextView>(Resource.Id.header_text);
            txtparticipantTitle = itemview.FindViewById<TextView>(Resource.Id.txtParticipantTitle);
            ListHeaderTxt.SetTypeface(FontFactory.GetFontMedium(itemview.Context), TypefaceStyle.Normal);
            txtCompanyName.SetTypeface(FontFactory.GetFontRegular(itemview.Context), TypefaceStyle.Normal);
            txtparticipantTitle.SetTypeface(FontFactory.GetFontRegular(itemview.Context), TypefaceStyle.Normal);
            initialsView.SetTypeface(FontFactory.GetFontRegular(itemview.Context), TypefaceStyle.Normal);
            // App id read synchronously, by blocking on the secure storage task's Result, when the
            // holder is created.
            _appId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
        }
        internal void BindText(Participant participants, CustomBranding customBrandingTheme)
        {
            // When the user's font scale is above Util.FontScaleFactor, the row gets a fixed
            // height of 90dp converted to pixels so the larger text has room; otherwise the layout
            // params are left as they are.
            if (this.ItemView.Context.Resources.Configuration.FontScale > Util.FontScaleFactor)
            {
                int DP = (int)EventApp.Util.DipToPixels(this.ItemView.Context, 90);
                RelativeLayout.LayoutParams params_adjust = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DP);
                ListLinearLayout.LayoutParameters = params_adjust;
            }
            // A missing first or last name still leaves the separating space, e.g. a null first
            // name with last name "Lee" shows " Lee".
            ListHeaderTxt.Text = participants.FirstName + " " + participants.LastName;
            txtCompanyName.Text = participants.Company;
            txtparticipantTitle.Text = participants.Title;
            initialsView.Visibility = ViewStates.Invisible;
            Listimageview.Visibility = ViewStates.Invisible;
            
            // With no usable icon URL and no branding, neither avatar view is shown.
            if (!participants.IconUrl.IsValidString())
            {
                if (customBrandingTheme != null)
                {
                    initialsView.Visibility = ViewStates.Visible;
                    initialsView.Text = Core.Utils.getUserFirstandLastChar(participants.FirstName, participants.LastName);
                    initialsView.SetTextColor(Color.ParseColor(customBrandingTheme.PrimaryFontColor));
                    var drw = new GradientDrawable();
                    drw.SetShape(ShapeType.Rectangle);
                    // A corner radius of 100 pixels on a rectangle rounds the badge into a circle
                    // or pill for views up to 200 pixels on a side.
                    drw.SetCornerRadius(100);
                    drw.SetColor(Color.ParseColor(customBrandingTheme.PrimaryBackgroundColor));
                    drw.SetStroke(1, Color.ParseColor(customBrandingTheme.PrimaryBackgroundColor));
                    // On a light brand background the colors are swapped: the badge fills with the
                    // font color and the initials take the background color, which keeps the
                    // contrast.
                    if (!Util.IsColorDark(Color.ParseColor(customBrandingTheme.PrimaryBackgroundColor)))
                    {
                        drw.SetColor(Color.ParseColor(customBrandingTheme.PrimaryFontColor));
                        drw.SetStroke(1, Color.ParseColor(customBrandingTheme.PrimaryFontColor));
                        initialsView.SetTextColor(Color.ParseColor(customBrandingTheme.PrimaryBackgroundColor));
                    }
                    initialsView.SetBackgroundDrawable(drw);
                }
            }
            else
            {
                Listimageview.Visibility = ViewStates.Visible;
                // Glide shows the defaultPic placeholder until the image arrives and crops the
                // result to a circle.
                Bumptech.Glide.Glide.With(this.ItemView.Context)
               .Load(participants.IconUrl)
               .Placeholder(Resource.Drawable.defaultPic)
               .Apply(Bumptech.Glide.Request.RequestOptions.CircleCropTransform()) // Apply circular crop
               .Into(Listimageview);
            }
        }
    }
}
