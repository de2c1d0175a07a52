/*
 * Shows one row of a ranking list: the option text, its rank number and a glyph drawn in the
 * FontAwesome typeface. Binding writes the rank back into the NotificationOption itself, so the
 * model always holds the row's current place in the list. Disabled cards are drawn in hint colours
 * and given a raised elevation.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.ViewHolder
{
    public class RankingDialogListingHolder : RecyclerView.ViewHolder
    {
        public CardView CardView { get; internal set; }
        public ConstraintLayout ConstraintLayoutCardView { get; internal set; }
        public TextView SwapTextView { get; internal set; }
        public TextView NumberTextView { get; internal set; }
        public TextView TitleTextView { get; internal set; }

        public RankingDialogListingHolder(View itemView) : base(itemView)
        {
            ConstraintLayoutCardView = itemView.FindViewById<ConstraintLayout>(Resource.Id.constraintLayoutCardView);
            CardView = itemView.FindViewById<CardView>(Resource.Id.cardView);
            SwapTextView = itemView.FindViewById<TextView>(Resource.Id.swapText);
            NumberTextView = itemView.FindViewById<TextView>(Resource.Id.number);
            TitleTextView = itemView.FindViewById<TextView>(Resource.Id.title);
            // The glyph is set once here because it never changes between binds; it only renders
            // as intended with the typeface set on the next line.
            SwapTextView.Text = "\uF0C9";
            SwapTextView.SetTypeface(FontFactory.GetFontAwesome(itemView.Context), TypefaceStyle.Normal);
        }

        public void BindText(NotificationOption notificationOptions, bool isCardEnabled, int position)
        {
            TitleTextView.Text = notificationOptions.Text;
            // Ranks are one-based: position 0 becomes rank 1, and position 4 becomes rank 5.
            // Because the model is changed here, binding a row again after it moves updates the
            // stored rank.
            notificationOptions.NotificationItemGivenRank = position + 1;
            NumberTextView.Text = notificationOptions.NotificationItemGivenRank.ToString();
            // The background is reset on every bind because a recycled holder may carry a
            // background left over from earlier use.
            ConstraintLayoutCardView.SetBackgroundResource(Resource.Drawable.transparent);
            if (isCardEnabled)
            {
                TitleTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.text_dark));
                NumberTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.text_dark));
                SwapTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.highlighted_text_light));
            }
            else
            {
                TitleTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.text_hint));
                NumberTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.text_hint));
                SwapTextView.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.text_hint));
                // Elevation is assigned only in this branch; the enabled branch leaves the card
                // with whatever elevation it already had.
                CardView.Elevation = 4;
            }
            // The accessibility description mirrors the title that was just bound.
            CardView.ContentDescription = TitleTextView.Text;
        }
    }
}
