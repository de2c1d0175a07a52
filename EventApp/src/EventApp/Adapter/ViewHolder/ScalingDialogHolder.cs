/*
 * Shows one scale-statement card: a title, a SeekBar spanning the first to the last dimension
 * value, labels for both ends, and text with the current value and its label. The option and
 * dimension lists come from the holder's creator and are changed in place. Binding and the end of
 * a drag write the chosen value into GivenScaleValue of the option at the row's position, which
 * the bar's Tag carries to the listener methods. Those three methods run only once this holder is
 * set as the bar's change listener.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using System.Linq;
using AndroidX.ConstraintLayout.Widget;
using RenleDex.Standard.Model;
using AndroidX.CardView.Widget;
using EventApp.HelperClasses;

namespace EventApp.Adapter.ViewHolder
{
    public class ScalingDialogHolder : RecyclerView.ViewHolder, SeekBar.IOnSeekBarChangeListener
    {
        /// <summary>
        /// Ordered scale points: index 0 is the minimum end and the last index the maximum end.
        /// Progress values that match no entry show no label and are not stored.
        /// </summary>
        private List<NotificationDimension> ScaleStatementDimensionsList;
        /// <summary>
        /// Options for the whole list, indexed by row position; GivenScaleValue is written back
        /// into these shared objects.
        /// </summary>
        private List<NotificationOption> NotificationOptionList;
        public ConstraintLayout ConstraintLayoutCardView { get; internal set; }
        public TextView ScalingItemTitle { get; set; }
        public TextView MinScaling { get; set; }
        public TextView MaxScaling { get; set; }
        public TextView SeekBarTextView { get; set; }
        public TextView StronglyAgree { get; set; }
        public TextView StronglyDisagree { get; set; }
        public SeekBar ScalingSeekBar { get; set; }
        public CardView CardView { get; set; }
        public ScalingDialogHolder(View itemView, List<NotificationOption> _list, List<NotificationDimension> scaleStatementDimensionsList) : base(itemView)
        {
            ConstraintLayoutCardView = itemView.FindViewById<ConstraintLayout>(Resource.Id.constraintLayoutCardView);
            ScalingSeekBar = itemView.FindViewById<SeekBar>(Resource.Id.scalingSeekBar);
            SeekBarTextView = itemView.FindViewById<TextView>(Resource.Id.seekBarTextView);
            ScalingItemTitle = itemView.FindViewById<TextView>(Resource.Id.scalingItemTitle);
            MinScaling = itemView.FindViewById<TextView>(Resource.Id.minScaling);
            MaxScaling = itemView.FindViewById<TextView>(Resource.Id.maxScaling);
            StronglyAgree = itemView.FindViewById<TextView>(Resource.Id.stronglyAgree);
            StronglyDisagree = itemView.FindViewById<TextView>(Resource.Id.stronglyDisagree);
            CardView = itemView.FindViewById<CardView>(Resource.Id.cardView);
            NotificationOptionList = _list;
            ScaleStatementDimensionsList = scaleStatementDimensionsList;
        }

        public void BindText(bool isCardEnabled, int position)
        {
            if (isCardEnabled)
            {
                CardView.Clickable = true;
                CardView.Enabled = true;
                ScalingSeekBar.Enabled = true;
                ScalingSeekBar.ProgressTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.highlighted_text_light);
                ScalingSeekBar.ThumbTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_dark_menu);
                ScalingItemTitle.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_dark));
                SeekBarTextView.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_dark));
                MaxScaling.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_dark));
                MinScaling.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_dark));
                StronglyAgree.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_dark));
                StronglyDisagree.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_dark));
            }
            else
            {
                CardView.Clickable = false;
                CardView.Enabled = false;
                ScalingSeekBar.Enabled = false;
                CardView.Elevation = 4;
                ScalingItemTitle.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_hint));
                SeekBarTextView.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_hint));
                ScalingSeekBar.ProgressTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_hover);
                ScalingSeekBar.ThumbTintList = ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_hover);
                MaxScaling.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_hint));
                MinScaling.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_hint));
                StronglyAgree.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_hint));
                StronglyDisagree.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.text_hint));
            }
            // The listener methods receive only the SeekBar, so the row position travels in Tag as
            // a boxed int and is cast back with (int).
            ScalingSeekBar.Tag = position;
            // With dimensions valued 1 to 5, the bar spans 1..5, and the end labels come from the
            // first and last entries. An empty dimension list throws here.
            var minValue = ScaleStatementDimensionsList[0].NotificationDimensionValue;
            var maxValue = ScaleStatementDimensionsList[ScaleStatementDimensionsList.Count - 1].NotificationDimensionValue;
            ScalingItemTitle.Text = NotificationOptionList[position].Text;
            MinScaling.Text = minValue.ToString();
            MaxScaling.Text = maxValue.ToString();
            StronglyAgree.Text = ScaleStatementDimensionsList[ScaleStatementDimensionsList.Count - 1].NotificationDimensionLabel;
            StronglyDisagree.Text = ScaleStatementDimensionsList[0].NotificationDimensionLabel;
            ScalingSeekBar.Max = maxValue;
            ScalingSeekBar.Min = minValue;
            // Progress is set after the range, so a stored value outside it is clamped by the bar.
            // A stored 0 with range 1..5 shows as 1.
            int progressValue = NotificationOptionList[position].GivenScaleValue;
            ScalingSeekBar.Progress = progressValue;

            // Looks up the dimension whose value equals the clamped progress. Progress 3 with {3,
            // "Neutral"} shows "3. Neutral", and an empty label shows just "3". With values 1, 3,
            // 5 and progress 2, nothing matches, so the text keeps its earlier content and the
            // option is not rewritten.
            var progressItem = ScaleStatementDimensionsList.Where(x => ScalingSeekBar.Progress == x.NotificationDimensionValue).ToList().FirstOrDefault();
            if (progressItem != null)
            {
                SeekBarTextView.Text = progressItem.NotificationDimensionValue.ToString() + (!string.IsNullOrEmpty(progressItem.NotificationDimensionLabel) ? ". " + progressItem.NotificationDimensionLabel : string.Empty);
                // Storing the matched value normalises the model to what the bar shows; in the
                // clamping case above, GivenScaleValue becomes 1.
                NotificationOptionList[position].GivenScaleValue = progressItem.NotificationDimensionValue;
            }
            CardView.ContentDescription = ScalingItemTitle.Text;
        }

        /// <summary>
        /// Fires for user drags and for programmatic changes alike, but only refreshes the
        /// displayed text. The model is written only when the touch ends.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            var position = (int)seekBar.Tag;
            var progressItem = ScaleStatementDimensionsList.Where(x => seekBar.Progress == x.NotificationDimensionValue).ToList().FirstOrDefault();
            if (progressItem != null)
            {
                SeekBarTextView.Text = progressItem.NotificationDimensionValue.ToString() + (!string.IsNullOrEmpty(progressItem.NotificationDimensionLabel) ? ". " + progressItem.NotificationDimensionLabel : string.Empty);
            }
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
            // The active progress drawable is shown during a drag, and OnStopTrackingTouch
            // restores the normal one.
            ScalingSeekBar.ProgressDrawable = ContextCompat.GetDrawable(ItemView.Context, Resource.Drawable.seekbar_progress_active);
        }

        /// <summary>
        /// Commits the final value to the option whose position is in the Tag. If the progress
        /// matches no dimension, the earlier GivenScaleValue is kept.
        /// </summary>
        public void OnStopTrackingTouch(SeekBar seekBar)
        {
            var position = (int)seekBar.Tag;
            var progressItem = ScaleStatementDimensionsList.Where(x => seekBar.Progress == x.NotificationDimensionValue).ToList().FirstOrDefault();
            if (progressItem != null)
            {
                NotificationOptionList[position].GivenScaleValue = progressItem.NotificationDimensionValue;
            }
            ScalingSeekBar.ProgressDrawable = ContextCompat.GetDrawable(ItemView.Context, Resource.Drawable.seekbar_progress);
        }
    }
}
