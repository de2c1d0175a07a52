/*
 * Binds one agenda item into a recycled list row. The constructor looks up every child view once.
 * BindText sets the title, date and favourite glyph, then calls three helpers in turn.
 * SetImageToProgramItem picks either a Glide-loaded round photo or a clock badge in the theme
 * colours. SetViewMarginsForItems switches the card between the track sub-item style and the
 * standalone style. SetProgramTags fills the tag slots. Because rows are reused, each bind must
 * set or reset what an earlier item left behind, and a branch that skips a view leaves that view
 * as it was.
 */
using Android.Util;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using System.Linq;
using Android.Content;
using Android.Flexbox;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;

using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.HelperClasses;
using Java.Lang;
using RenleDex.Standard;
using RecyclerWithExpandableView.Model;
using Android.App;
using RenleDex.Standard.Model;
using EventApp.Core;

namespace EventApp.Adapter.ViewHolder
{
    /// <summary>
    /// Agenda item row: title, date, favourite icon, round image or clock badge, track styling and
    /// up to two tags plus a "+N" count.
    /// </summary>
    public class ProgramItemViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Each view is found once from the row layout; a missing id leaves the property null, and
        /// the first use in BindText then throws.
        /// </summary>
        public TextView programItemtxtView { get; set; }
        public TextView prgImageText { get; set; }
        public ImageView prgImageView { get; set; }
        public TextView prgItemFavView { get; set; }
        public TextView prgDateTimeView { get; set; }
        /// <summary>
        /// The vertical track line is shown and coloured only for track sub-items and is Gone for
        /// all other rows.
        /// </summary>
        public ViewAnimator viewTrackVerticalLine { get; set; }
        /// <summary>
        /// This container holds the three tag slots and is hidden as a whole when the item has no
        /// tags.
        /// </summary>
        public FlexboxLayout tagsWrapper;
        public TextView tagOneTxtView { get; set; }
        public TextView tagTwoTxtView { get; set; }
        /// <summary>
        /// The third slot shows the count of tags beyond the first two, not a tag name.
        /// </summary>
        public TextView tagThreeTxtView { get; set; }
        public AndroidX.CardView.Widget.CardView prgItemCardView { get; set; }
        public AndroidX.ConstraintLayout.Widget.ConstraintLayout prgParentItemLayout { get; set; }
        public ProgramItemViewHolder(View view) : base(view)
        {
            programItemtxtView = view.FindViewById<TextView>(Resource.Id.idTxtViewprg);
            prgDateTimeView = view.FindViewById<TextView>(Resource.Id.idtxtViewprgtime);
            prgImageText = view.FindViewById<TextView>(Resource.Id.idImageSpter);
            prgImageView = view.FindViewById<ImageView>(Resource.Id.idPrgImgView);
            prgItemFavView = view.FindViewById<TextView>(Resource.Id.idTxtViewprgFav);
            prgItemCardView = view.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.prgItemCardView);
            viewTrackVerticalLine = view.FindViewById<ViewAnimator>(Resource.Id.viewTrackVerticalLine);
            tagsWrapper = view.FindViewById<FlexboxLayout>(Resource.Id.programTagsWrapperLL);
            tagOneTxtView = view.FindViewById<TextView>(Resource.Id.tag_one_tv);
            tagTwoTxtView = view.FindViewById<TextView>(Resource.Id.tag_two_tv);
            tagThreeTxtView = view.FindViewById<TextView>(Resource.Id.tag_three_tv);
            prgParentItemLayout = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.prgParentItemLayout);
        }
        /// <summary>
        /// A null or empty tag list hides the tag area; the track line colour is set only for track
        /// sub-items.
        /// </summary>
        public void BindText(ProgramItemVM programItemVM, string[] tagsList, CustomBranding _customBrandingTheme)
        {
            prgItemFavView.SetTypeface(FontFactory.GetFontAwesome(this.ItemView.Context), TypefaceStyle.Normal);

            programItemtxtView.Text = programItemVM.title;
            prgDateTimeView.Text = programItemVM.programDate;
            // The favourite marker is a Font Awesome glyph, so the Font Awesome typeface must be
            // set before this text is shown.
            prgItemFavView.Text = programItemVM.IsFavourite ? FontAwesomeCodeHelper.FAVOURITEFILLTAG : FontAwesomeCodeHelper.FAVOURITEHOLOTAG;

            programItemtxtView.SetTypeface(FontFactory.GetFontBold(this.ItemView.Context), TypefaceStyle.Normal);
            // The three helpers each touch their own views, so none depends on another's result.
            // The track line colour below is set after SetViewMarginsForItems has made the line
            // visible.
            SetImageToProgramItem(programItemVM.ImageUrl, _customBrandingTheme);
            SetViewMarginsForItems(programItemVM.IsTrackSubItem);
            // The null test must come first because LINQ's Any throws on a null array; an empty
            // array also hides the tag area.
            if (tagsList != null && tagsList.Any())
                SetProgramTags(tagsList);
            else
                tagsWrapper.Visibility= ViewStates.Gone;

            // Both branches set a colour, so a recycled row never keeps the previous item's
            // favourite colour.
            if (programItemVM.IsFavourite)
                prgItemFavView.SetTextColor(Util.GetColorEx(this.ItemView.Context, Resource.Color.RED));
            else
                prgItemFavView.SetTextColor(Util.GetColorEx(this.ItemView.Context, Resource.Color.menuColor));
            // Rows that are not track items leave the line's colour unchanged;
            // SetViewMarginsForItems has already set the line to Gone for them.
            if (programItemVM.IsTrackSubItem)
            {
                // TrackColor must be a colour string that Color.ParseColor accepts, or this throws
                // for track sub-items.
                viewTrackVerticalLine.SetBackgroundColor(Android.Graphics.Color.ParseColor(programItemVM.TrackColor));
            }
        }
        /// <summary>
        /// Chooses between the remote image and a clock badge drawn in the branding theme's
        /// colours.
        /// </summary>
        private void SetImageToProgramItem(string imageUrl, CustomBranding _customBrandingTheme)
        {
            // Only a null or empty string counts as no image; any other string, even whitespace,
            // is passed to Glide as a URL.
            if (!string.IsNullOrEmpty(imageUrl))
            {
                // The badge is set to Invisible rather than Gone, so it still holds its place in
                // the layout.
                prgImageView.Visibility = ViewStates.Visible;
                prgImageText.Visibility = ViewStates.Invisible;
                // Glide loads the image asynchronously and shows defaultPic in the view while the
                // request is pending.
                Bumptech.Glide.Glide.With(this.ItemView.Context)
               .Load(imageUrl)
               .Apply(Bumptech.Glide.Request.RequestOptions.CircleCropTransform()) // Apply circular crop
               .Placeholder(Resource.Drawable.defaultPic)
               .Into(prgImageView);
            }
            else
            {
                // With no image and a null theme, the image and badge views keep their previous
                // visibility.
                if (_customBrandingTheme != null)
                {
                    prgImageText.Visibility = ViewStates.Visible;
                    prgImageText.SetTextColor(Util.GetColorEx(this.ItemView.Context, Resource.Color.material_white_1000));
                    prgImageText.SetTypeface(FontFactory.GetFontAwesome(this.ItemView.Context), TypefaceStyle.Normal);
                    // The badge content is the Font Awesome clock glyph, which is why the Font
                    // Awesome typeface is set on the line above.
                    prgImageText.Text = FontAwesomeCodeHelper.CLOCK;
                    prgImageText.SetBackgroundColor(Android.Graphics.Color.ParseColor(_customBrandingTheme.PrimaryBackgroundColor));
                    // Theme colours must be strings that Color.ParseColor accepts; an unparseable
                    // value throws here and in the calls below.
                    prgImageText.SetTextColor(Android.Graphics.Color.ParseColor(_customBrandingTheme.PrimaryFontColor));
                    var drw = new Android.Graphics.Drawables.GradientDrawable();
                    drw.SetShape(Android.Graphics.Drawables.ShapeType.Rectangle);
                    // A corner radius of 100 px is large enough to round a small badge into a
                    // circle or pill.
                    drw.SetCornerRadius(100);
                    drw.SetColor(Android.Graphics.Color.ParseColor(_customBrandingTheme.PrimaryBackgroundColor));
                    drw.SetStroke(1, Android.Graphics.Color.ParseColor(_customBrandingTheme.PrimaryBackgroundColor));
                    // On a light theme background, the fill and stroke take the font colour and
                    // the glyph takes the background colour, so the clock stays readable.
                    if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(_customBrandingTheme.PrimaryBackgroundColor)))
                    {
                        drw.SetColor(Android.Graphics.Color.ParseColor(_customBrandingTheme.PrimaryFontColor));
                        drw.SetStroke(1, Android.Graphics.Color.ParseColor(_customBrandingTheme.PrimaryFontColor));
                        prgImageText.SetTextColor(Android.Graphics.Color.ParseColor(_customBrandingTheme.PrimaryBackgroundColor));
                    }
                    // The rounded drawable replaces the flat background colour set earlier, so
                    // only the shape's fill is seen.
                    prgImageText.Background = drw;
                    prgImageView.Visibility = ViewStates.Invisible;
                }
            }
        }
        /// <summary>
        /// Track sub-items become flat, square-cornered cards indented beside a vertical track
        /// line; other items get rounded, raised cards with no margins. Each branch resets every
        /// card property so recycled rows do not keep the other style.
        /// </summary>
        private void SetViewMarginsForItems(bool isTrackSubItem)
        {
            if (isTrackSubItem)
            {
                viewTrackVerticalLine.Visibility = ViewStates.Visible;
                // Compat padding and elevation are turned off so the card lies flat beside the
                // track line, with no space kept for a shadow.
                prgItemCardView.UseCompatPadding = false;
                prgItemCardView.CardElevation = 0;
                prgItemCardView.Elevation = 0;
                prgItemCardView.Radius = 0;
                // The content padding of 5 on the left and right is in raw pixels, not dp.
                prgItemCardView.SetContentPadding(5, 0, 5, 0);
                prgItemCardView.PreventCornerOverlap = true;
                // Margins are changed in place on the existing layout params, so RequestLayout is
                // needed for them to take effect.
                var cardLayoutParams = (ViewGroup.MarginLayoutParams)prgItemCardView.LayoutParameters;
                // 10 and 8 are passed to Util.DipToPixels as dp values, and the int cast drops any
                // fraction of a pixel.
                int leftMargin = (int)Util.DipToPixels(this.ItemView.Context, 10);
                int rightMargin = (int)Util.DipToPixels(this.ItemView.Context, 8);
                cardLayoutParams.SetMargins(leftMargin, 0, rightMargin, 0);
                prgItemCardView.RequestLayout();
                prgItemCardView.Invalidate();
            }
            else
            {
                // Compat padding keeps room inside the card for its shadow, so the raised card's
                // shadow is not clipped.
                prgItemCardView.UseCompatPadding = true;
                prgItemCardView.Radius = Util.DipToPixels(this.ItemView.Context, 8);
                prgItemCardView.CardElevation = Util.DipToPixels(this.ItemView.Context, 5);
                prgItemCardView.Elevation = Util.DipToPixels(this.ItemView.Context, 3);
                prgItemCardView.SetPadding(0, 0, 0, 0);
                prgItemCardView.PreventCornerOverlap = false;
                prgItemCardView.Invalidate();
                viewTrackVerticalLine.Visibility = ViewStates.Gone;
                ((ViewGroup.MarginLayoutParams)prgItemCardView.LayoutParameters).SetMargins(0, 0, 0, 0);
                prgItemCardView.RequestLayout();
            }
        }



        /// <summary>
        /// Shows the first two tags, each cut to 14 characters plus "..." when longer than 17. A
        /// third slot shows the remaining count; for example, 5 tags shows "+ 3".
        /// </summary>
        private void SetProgramTags(string[] tagsList)
        {
            // Index of the first tag that goes into the count instead of being shown.
            int indexToShow = 2;
            int tagsCount = tagsList.Length;
            // A zero-length array hides the wrapper instead of showing empty slots.
            if (tagsCount>0)
            {
                tagsWrapper.Visibility = ViewStates.Visible;
                // Each pass sets the visibility of all three slots, so the last pass that matches
                // decides the result. With one tag only slot one shows, with two tags slots one
                // and two show, and with three or more tags all three show. Indexes above 2 change
                // nothing.
                for (int j = 0; j < (tagsCount); j++)
                {
                    if (j == 0)
                    {
                        tagOneTxtView.Text = tagsList[j];
                        // Strings of 15 to 17 characters are left whole; longer ones become 14
                        // characters plus "...", 17 in all.
                        tagOneTxtView.Text = tagOneTxtView.Text.Length > 17 ? tagOneTxtView.Text.Substring(0, 14) + "..." : tagOneTxtView.Text;
                        // Ellipsize End also cuts off, at the slot's edge, a tag that still does
                        // not fit after the 17-character cut.
                        tagOneTxtView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                        tagOneTxtView.Visibility = ViewStates.Visible;
                        tagTwoTxtView.Visibility = ViewStates.Gone;
                        tagThreeTxtView.Visibility = ViewStates.Gone;
                    }
                    else if (j == 1)
                    {
                        tagTwoTxtView.Text = tagsList[j];
                        tagTwoTxtView.Text = tagTwoTxtView.Text.Length > 17 ? tagTwoTxtView.Text.Substring(0, 14) + "..." : tagTwoTxtView.Text;
                        tagTwoTxtView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                        tagOneTxtView.Visibility = ViewStates.Visible;
                        tagTwoTxtView.Visibility = ViewStates.Visible;
                        tagThreeTxtView.Visibility = ViewStates.Gone;
                    }
                    else if (j == indexToShow)
                    {
                        // The count text has two leading spaces; for 3 tags it reads "  + 1".
                        tagThreeTxtView.Text = "  + " + (tagsCount - indexToShow);
                        tagOneTxtView.Visibility = ViewStates.Visible;
                        tagTwoTxtView.Visibility = ViewStates.Visible;
                        tagThreeTxtView.Visibility = ViewStates.Visible;
                    }

                }
            }
            else
            {
                tagsWrapper.Visibility = ViewStates.Gone;
            }
        }
    }
}
