/*
 * Fills one row of the participant search results list. The constructor finds the row's views and
 * sets their fonts. BindText writes first name, last name, combined name, company and title,
 * switches the row to a fixed 90dp height under large font scaling, and then picks the avatar. A
 * participant with an icon URL gets a circular Glide photo. One without gets a round initials
 * badge whose fill and text colors come from the custom branding, swapped on light backgrounds for
 * contrast.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Core;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.ViewHolder
{
    public class ParticipantSearchHolder : RecyclerView.ViewHolder
    {
        private int _appId;
        public TextView lblFirstName { get; set; }
        public TextView txtParticipantName { get; set; }
        public TextView lblLastName { get; set; }
        public TextView txtparticipantTitle { get; set; }
        public TextView txtCompanyName { get; set; }
        public TextView initialsView { get; set; }
        public LinearLayout LinListLayout { get; set; }
        public ImageView Listimageview { get; set; }
        public ParticipantSearchHolder(View itemview) : base(itemview)
        {
            txtParticipantName = itemview.FindViewById<TextView>(Resource.Id.txtSearchHeader);
            lblFirstName = itemview.FindViewById<TextView>(Resource.Id.lblFirstName);
            lblLastName = itemview.FindViewById<TextView>(Resource.Id.lblLastName);
            txtparticipantTitle = itemview.FindViewById<TextView>(Resource.Id.txtParticipantTitle);
            Listimageview = itemview.FindViewById<ImageView>(Resource.Id.target_image);
            txtCompanyName = itemview.FindViewById<TextView>(Resource.Id.txtCompanyName);
            LinListLayout = itemview.FindViewById<LinearLayout>(Resource.Id.linListLayout);
            initialsView = itemview.FindViewById<TextView>(Resource.Id.idLLProgramTag);
            txtParticipantName.SetTypeface(FontFactory.GetFontMedium(itemview.Context), TypefaceStyle.Normal);
            txtCompanyName.SetTypeface(FontFactory.GetFontRegular(itemview.Context), TypefaceStyle.Normal);
            initialsView.SetTypeface(FontFactory.GetFontRegular(itemview.Context), TypefaceStyle.Normal);
            txtparticipantTitle.SetTypeface(FontFactory.GetFontRegular(itemview.Context), TypefaceStyle.Normal);
        }
        public void BindText(ParticipantBaseClass participantBaseClass, CustomBranding _customBranding)
        {
            // The names go both to separate labels and, joined by a space, to the header text.
            lblFirstName.Text = participantBaseClass.FirstName;
            lblLastName.Text = participantBaseClass.LastName;
            txtParticipantName.Text = participantBaseClass.FirstName + " " + participantBaseClass.LastName;
            txtCompanyName.Text = participantBaseClass.Company;
            txtparticipantTitle.Text = participantBaseClass.Title;
            // A font scale above Util.FontScaleFactor replaces the row's layout params with
            // full-width, 90dp-high RelativeLayout params converted to pixels; smaller scales keep
            // the existing params.
            if (this.ItemView.Context.Resources.Configuration.FontScale > Util.FontScaleFactor)
            {
                int DP = (int)EventApp.Util.DipToPixels(this.ItemView.Context, 90);
                RelativeLayout.LayoutParams params_adjust = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DP);
                LinListLayout.LayoutParameters = params_adjust;
            }
            // The initials badge is hidden first so a recycled row does not keep a previous
            // participant's initials.
            initialsView.Visibility = ViewStates.Invisible;
            if (!participantBaseClass.IconUrl.IsValidString())
            {
                // The photo view is hidden only in this branch; with no icon URL and no branding,
                // the image view keeps its visibility from earlier binds.
                if (_customBranding != null)
                {
                    Listimageview.Visibility = ViewStates.Invisible;
                    initialsView.Visibility = ViewStates.Visible;
                    initialsView.Text = Core.Utils.getUserFirstandLastChar(participantBaseClass.FirstName, participantBaseClass.LastName);
                    initialsView.SetTextColor(Android.Graphics.Color.ParseColor(_customBranding.PrimaryFontColor));
                    var drw = new Android.Graphics.Drawables.GradientDrawable();
                    drw.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
                    // A radius of 100px turns the rectangle into a circle for badges up to 200px
                    // wide.
                    drw.SetCornerRadius(100);
                    drw.SetColor(Android.Graphics.Color.ParseColor(_customBranding.PrimaryBackgroundColor));
                    drw.SetStroke(1, Android.Graphics.Color.ParseColor(_customBranding.PrimaryBackgroundColor));
                    // IsColorDark decides the contrast: for a light PrimaryBackgroundColor the
                    // fill and stroke switch to PrimaryFontColor and the text switches to
                    // PrimaryBackgroundColor.
                    if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(_customBranding.PrimaryBackgroundColor)))
                    {
                        drw.SetColor(Android.Graphics.Color.ParseColor(_customBranding.PrimaryFontColor));
                        drw.SetStroke(1, Android.Graphics.Color.ParseColor(_customBranding.PrimaryFontColor));
                        initialsView.SetTextColor(Android.Graphics.Color.ParseColor(_customBranding.PrimaryBackgroundColor));
                    }
                    initialsView.SetBackgroundDrawable(drw);
                }
            }
            else
            {
                initialsView.Visibility = ViewStates.Invisible;
                Listimageview.Visibility = ViewStates.Visible;
                // Glide loads the icon with the defaultPic placeholder and CircleCrop, so photos
                // match the round initials badge.
                Bumptech.Glide.Glide.With(this.ItemView.Context)
               .Load(participantBaseClass.IconUrl)
               .Placeholder(Resource.Drawable.defaultPic)
               .CircleCrop()
               .Into(Listimageview);
            }
        }
    }
}
