/*
 * Renders a collapsible program track card. It shows the title in bold, the start time of the
 * first sub-program when there is one, and either the track image or a calendar glyph in a circle
 * tinted with the track colour. A show more/less label and an arrow reflect IsExpanded. BindText
 * runs both private helpers, so each bind resets the image and toggle views of the recycled card;
 * this class only reflects the expanded flag and does not change it.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using EventApp.HelperClasses;
using RenleDex.Standard.HelperClasses;
using RecyclerWithExpandableView.Model;

namespace EventApp.Adapter.ViewHolder
{
    class TrackViewHolder : RecyclerView.ViewHolder
    {
        public TextView programTracktxtView { get; set; }
        public TextView prgTrackDateTimeTxtView { get; set; }
        public ImageView trackImageView { get; set; }
        public TextView trackTxtImageView { get; set; }
        public TextView trackTxtShowMore { get; set; }
        public TextView trackTxtToggleArrow { get; set; }
        public CardView programtrackcardView { get; set; }

        public TrackViewHolder(View view) : base(view)
        {
            programTracktxtView = view.FindViewById<TextView>(Resource.Id.programNameTxtView);
            prgTrackDateTimeTxtView = view.FindViewById<TextView>(Resource.Id.prgTrackDateTimeTxtView);
            trackImageView = view.FindViewById<ImageView>(Resource.Id.trackImageView);
            trackTxtImageView = view.FindViewById<TextView>(Resource.Id.trackTxtImageView);
            trackTxtShowMore = view.FindViewById<TextView>(Resource.Id.trackTxtShowMore);
            trackTxtToggleArrow = view.FindViewById<TextView>(Resource.Id.trackTxtToggleArrow);
            programtrackcardView = view.FindViewById<CardView>(Resource.Id.programtrackcardView);
        }

        public void BindText(ProgramItemVM programItemVM)
        {
            // The arrow glyphs are FontAwesome codes, so the typeface is applied on every bind
            // before ToggleShowMore sets them.
            trackTxtToggleArrow.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
            programTracktxtView.Text = programItemVM.title;
            // The null-conditional check covers both a null and an empty sub-program list. In
            // either case the date text is not assigned and keeps its previous value.
            if (programItemVM.subProgramItems?.Any() == true)
            {
                prgTrackDateTimeTxtView.Text = DateTimeStandardFormatsHelper.Instance.GetProgramListTime(programItemVM.subProgramItems[0].startDate);
            }
            programTracktxtView.SetTypeface(FontFactory.GetFontBold(ItemView.Context), TypefaceStyle.Normal);
            SetImageToTrackItem(programItemVM);
            ToggleShowMore(programItemVM);
        }

        private void SetImageToTrackItem(ProgramItemVM programItemVM)
        {
            if (!string.IsNullOrEmpty(programItemVM.ImageUrl))
            {
                trackImageView.Visibility = ViewStates.Visible;
                // Invisible rather than Gone keeps each view's layout space while it is hidden.
                trackTxtImageView.Visibility = ViewStates.Invisible;
                Glide.With(ItemView.Context).Load(programItemVM.ImageUrl).Placeholder(Resource.Drawable.generic_placeholder).Into(trackImageView);
            }
            else
            {
                trackImageView.Visibility = ViewStates.Invisible;
                trackTxtImageView.SetTypeface(FontFactory.GetFontAwesome(ItemView.Context), TypefaceStyle.Normal);
                trackTxtImageView.Text = FontAwesomeCodeHelper.CALENDAR;
                // ParseColor throws on a null or malformed TrackColor, so an item without an image
                // needs a valid colour string such as "#3F51B5". The glyph turns white on a dark
                // track colour and black on a light one.
                Android.Graphics.Color color = Android.Graphics.Color.ParseColor(programItemVM.TrackColor);
                trackTxtImageView.SetTextColor(Util.IsColorDark(color) ? Android.Graphics.Color.White : Android.Graphics.Color.Black);

                // The fill and the stroke use the same colour, giving a solid tinted circle behind
                // the glyph.
                var drawable = new GradientDrawable();
                drawable.SetShape(ShapeType.Oval);
                drawable.SetCornerRadius(100);
                drawable.SetColor(color);
                drawable.SetStroke(1, color);
                trackTxtImageView.Background = drawable;
                trackTxtImageView.Visibility = ViewStates.Visible;
            }
        }

        private void ToggleShowMore(ProgramItemVM programItemVM)
        {
            // A collapsed item shows the show_more text with the sub-program count, so 3 sub-items
            // give the text followed by " (3)". Here subProgramItems is dereferenced directly, so
            // a collapsed item needs a non-null list.
            if (!programItemVM.IsExpanded)
            {
                var counttext = ItemView.Context.GetString(Resource.String.show_more);
                trackTxtShowMore.Text = counttext + " (" + programItemVM.subProgramItems.Count.ToString() + ")";
                trackTxtToggleArrow.Text = FontAwesomeCodeHelper.ARROWUP;
            }
            else
            {
                trackTxtShowMore.Text = ItemView.Context.GetString(Resource.String.show_less);
                trackTxtToggleArrow.Text = FontAwesomeCodeHelper.ARROWDOWN;
            }
        }
    }
}
