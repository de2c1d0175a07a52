/*
 * Binds one entry of a post's likes list to its row views, showing the avatar either as a themed
 * initials badge or as a circular picture loaded by Glide. The constructor looks up the child
 * views once. BindText then fills them from an ActivityFeedLikesModel and from the theme and event
 * data held in MemoryCache. Two write-only properties set the visibility of the heart and the
 * initials, and both force Gone while MemoryCache.HideActivityFeedLikesAnimation is set. Theme
 * colours are hex strings, parsed with Color.ParseColor on each bind.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using RenleDex.Standard.Model;
using Android.Views;
using RenleDex.Standard.HelperClasses;
using Android.Animation;
using Android.Text;
using Android.Text.Style;

namespace EventApp.Adapter.ViewHolder
{
    /// <summary>
    /// Row in a post's likes list, showing the liker's avatar or initials, name, title and company,
    /// and time.
    /// </summary>
    public class ActivityFeedLikesHolder : RecyclerView.ViewHolder
    {
        TextView Name, Company,TimeValue,initialsView;
        ImageView listimageView,HeartIcon;

        Context _context;
        public ActivityFeedLikesHolder(View itemview, Context context) : base(itemview)
        {
            // Fills the itemLayout property, whose setter is internal, so other code in the
            // assembly can also replace it.
            itemLayout = itemview.FindViewById<LinearLayout>(Resource.Id.ivitemLayout);
            listimageView = itemview.FindViewById<ImageView>(Resource.Id.ivlistImageView);
            initialsView = itemview.FindViewById<TextView>(Resource.Id.ivlistImageInitialsView);
            Name = itemview.FindViewById<TextView>(Resource.Id.ivNameValue);
            Company = itemview.FindViewById<TextView>(Resource.Id.ivCompanyValue);
            TimeValue = itemview.FindViewById<TextView>(Resource.Id.ivTimeValue);

            HeartIcon = itemview.FindViewById<ImageView>(Resource.Id.imgHeartIcon);
            _context = context;
        }

        public LinearLayout itemLayout { get; internal set; }
        /// <summary>
        /// Heart and initials stay hidden while the global flag is set, whatever value is assigned.
        /// </summary>
        public ViewStates HeartImageState
        {
            set {
                if (MemoryCache.HideActivityFeedLikesAnimation) {
                    HeartIcon.Visibility = ViewStates.Gone;
                    initialsView.Visibility = ViewStates.Gone;
                    return;
                }
                // With the flag clear, only the heart changes here, and the initials view keeps
                // its current visibility.
                HeartIcon.Visibility = value;
            }
        }
        public ViewStates InitialsViewState
        {
            // Same rule as HeartImageState: while the flag is set, the value passed in is ignored
            // and the initials stay Gone.
            set {
                if(MemoryCache.HideActivityFeedLikesAnimation) {
                    initialsView.Visibility = ViewStates.Gone;
                    return;
                }
                initialsView.Visibility = value;
            }
        }
        public void BindText(ActivityFeedLikesModel activityModel, string LikesLabel)
        {
            // A null model changes no view, so a recycled row keeps whatever it showed last.
            if (activityModel != null)
            {
                // With the flag set, a liker without a picture falls through to Glide and gets the
                // placeholder image.
                if (activityModel.HasNoParticipantImage && !MemoryCache.HideActivityFeedLikesAnimation)
                {
                    initialsView.Text = activityModel.ParticipantInitials;
                    // By default the initials use the font colour on a badge filled with the
                    // background colour.
                    initialsView.SetTextColor(Color.ParseColor(MemoryCache.SelectedAppTheme.PrimaryFontColor));
                    GradientDrawable background = new GradientDrawable();
                    background.SetShape(ShapeType.Oval);
                    background.SetCornerRadius(100f);
                    background.SetColor((int)Color.ParseColor(MemoryCache.SelectedAppTheme.PrimaryBackgroundColor));
                    background.SetStroke(1, Color.ParseColor(MemoryCache.SelectedAppTheme.PrimaryBackgroundColor));
                    // When Util.IsColorDark says the background colour is not dark, the badge
                    // swaps to a font-colour fill with background-colour initials, keeping the
                    // letters readable against it.
                    if (!Util.IsColorDark(Color.ParseColor(MemoryCache.SelectedAppTheme.PrimaryBackgroundColor)))
                    {
                        background.SetColor((int)Color.ParseColor(MemoryCache.SelectedAppTheme.PrimaryFontColor));
                        background.SetStroke(1, Color.ParseColor(MemoryCache.SelectedAppTheme.PrimaryFontColor));
                        initialsView.SetTextColor(Color.ParseColor(MemoryCache.SelectedAppTheme.PrimaryBackgroundColor));

                    }
                    // The oval drawable becomes the badge behind the initials text.
                    initialsView.SetBackgroundDrawable(background);

                }
                else
                {
                    // Glide shows empty_profile_pic until ParticipantImage loads, then crops the
                    // image to a circle in listimageView.
                    Glide.With(ItemView.Context)
                        .Load(activityModel.ParticipantImage)
                        .Apply(RequestOptions.CircleCropTransform())
                        .Placeholder(Resource.Drawable.empty_profile_pic)
                        .Into(listimageView);
                }
                Name.Text = $"{activityModel.ParticipantFirstName} {activityModel.ParticipantLastName}";
                // The full name is also given as the content description, so screen readers read
                // it.
                Name.ContentDescription = $"{activityModel.ParticipantFirstName} {activityModel.ParticipantLastName}";

                // When the display text fails IsValidString, the company line is hidden in the
                // else branch below.
                if (activityModel.TitleAndCompanyDisplayText.IsValidString())
                {
                    Company.Visibility = ViewStates.Visible; ;
                    // The plain Text set here is replaced by the spanned Details text at the end
                    // of this block.
                    Company.Text = activityModel.TitleAndCompanyDisplayText;
                    Company.ContentDescription = activityModel.TitleAndCompanyDisplayText;

                    SpannableString Details;
                    SpannableString CompanyString = new SpannableString(activityModel.TitleAndCompanyDisplayText);
                    if (LikesLabel != null)
                    {
                        // The likes label goes before the company text, separated by a space.
                        Details = new SpannableString(LikesLabel + " " + activityModel.TitleAndCompanyDisplayText);
                    }
                    else
                    {
                        Details = new SpannableString(activityModel.TitleAndCompanyDisplayText);
                    }

                    // A deleted or inactive event colours the company text with the menu font
                    // colour instead of the primary font colour.
                    if (MemoryCache.AllEventsData.Data.Deleted == 1 || MemoryCache.AllEventsData.Data.Active == 0)
                    {
                        // Only the company part is coloured: with label "Liked" and company
                        // "Acme", Details is "Liked Acme" (10 chars), so the span covers 10 - 4 =
                        // 6 to 10.
                        Details.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor(MemoryCache.SelectedAppTheme.MenuFontColor)), LikesLabel != null ? Details.Length() - activityModel.TitleAndCompanyDisplayText.Length : 0, Details.Length(), SpanTypes.ExclusiveInclusive);
                        CompanyString.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor(MemoryCache.SelectedAppTheme.MenuFontColor)), 0, CompanyString.Length(), SpanTypes.ExclusiveInclusive);
                    }
                    else
                    {
                        // With no likes label the span starts at 0 and covers the whole text, for
                        // example 0 to 4 for "Acme".
                        Details.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor(MemoryCache.SelectedAppTheme.PrimaryFontColor)), LikesLabel != null ? Details.Length() - activityModel.TitleAndCompanyDisplayText.Length : 0, Details.Length(), SpanTypes.ExclusiveInclusive);
                        CompanyString.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor(MemoryCache.SelectedAppTheme.PrimaryFontColor)), 0, CompanyString.Length(), SpanTypes.ExclusiveInclusive);
                    }
                    // The name view keeps the liker's full name set above.
                    Name.Text = $"{activityModel.ParticipantFirstName} {activityModel.ParticipantLastName}";
                    // The company view ends up showing Details, so the likes label, when given,
                    // comes before the coloured company part.
                    Company.TextFormatted = Details;
                }
                else
                {
                    // Hiding the view here works for recycled rows because the valid-text branch
                    // sets it back to Visible.
                    Company.Visibility = ViewStates.Gone; 
                }
                // The elapsed-time string is used both as the visible text and as the content
                // description.
                TimeValue.Text = activityModel.POSTIMEELAPSED;
                TimeValue.ContentDescription = activityModel.POSTIMEELAPSED;
            }
        }
    }
}
