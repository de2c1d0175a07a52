/*
 * Shows each scaling statement as a row with a seek bar, taking the scale's ends from the first
 * and last entries of the dimension list. The bar's progress runs from zero, so a progress equals
 * the chosen value minus the minimum. While the user drags, the holder turns the progress back
 * into a dimension and shows its value and label. On release it writes that value into the shared
 * options list. When the dialogue is answered and answers are not enabled, the adapter's touch
 * listener swallows touches and the rows get a disabled background.
 */
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using EventApp.Models;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using Android.Widget;
using static Android.Views.View;
using System.Collections.Generic;
using static Android.Widget.SeekBar;
using AndroidX.AppCompat.App;
using Android.Graphics;
using System.Linq;
using AndroidX.ConstraintLayout.Widget;
using Android.Content;
using Android.Views.Accessibility;

namespace EventApp.Adapter
{
    /// <summary>
    /// The adapter is also the touch listener set on every seek bar it creates, so one
    /// answered/enabled state controls all rows.
    /// </summary>
    public class DialogScalingListAdapter : RecyclerView.Adapter, IOnTouchListener
    {
        private AppCompatActivity ctx;
        private List<NotificationOptions> listScalingNotificationOptions;
        private bool enableAnswers;
        public Dialogue scalingDialogItem;
        private bool isRespondOnlyOnce;
        private bool isAnswered;
        private List<ScaleStatementDimensions> listScaleStatementDimensions;
        /// <summary>
        /// Static, so it is shared by every adapter instance; it is overwritten each time a holder
        /// is created.
        /// </summary>
        public static int cellHeight;

        public DialogScalingListAdapter(AppCompatActivity ctx,
            List<NotificationOptions> listScalingNotificationOptions,
            bool enableAnswers,
            Dialogue DialoglistItems,
            bool isAnswered,
            List<ScaleStatementDimensions> listScaleStatementDimensions)
        {
            this.ctx = ctx;
            this.listScalingNotificationOptions = listScalingNotificationOptions;
            this.enableAnswers = enableAnswers;
            this.scalingDialogItem = DialoglistItems;
            this.isAnswered = isAnswered;
            this.listScaleStatementDimensions = listScaleStatementDimensions;
        }

        /// <summary>
        /// A null options list gives an empty list of rows instead of an exception.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (listScalingNotificationOptions != null)
                {
                    return listScalingNotificationOptions.Count;
                }
                return 0;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyViewHolder myViewHolder = holder as MyViewHolder;
            // Treats the first dimension as the minimum and the last as the maximum, so an empty
            // dimension list throws here.
            int min = listScaleStatementDimensions[0].Value;
            int givenScaleValue = listScalingNotificationOptions[position].GivenScaleValue;
            int max = listScaleStatementDimensions[listScaleStatementDimensions.Count - 1].Value;

            myViewHolder.TxtScalingItemQuestion.Text = listScalingNotificationOptions[position].Text;
            myViewHolder.TxtMinScaling.Text = min.ToString();
            myViewHolder.TxtMaxScaling.Text = max.ToString();
            myViewHolder.TxtStronglyDisagree.Text = listScaleStatementDimensions[0].Label;
            myViewHolder.TxtStronglyAgree.Text = listScaleStatementDimensions[listScaleStatementDimensions.Count - 1].Label;
            // Shifts the scale to start at zero; for dimension values 1 to 5 the bar gets Max 4,
            // and a given value of 3 becomes progress 2.
            myViewHolder.ScalingSeekBar.Max = (max - min);
            myViewHolder.ScalingSeekBar.Progress = (givenScaleValue - min);
            // Maps the progress back to a value. Because a seek bar clamps its progress to the
            // range 0 to Max, a given value of 0 on a 1 to 5 scale shows as progress 0 and matches
            // the dimension with value 1. If no dimension has the value, the label keeps whatever
            // text the recycled view last had.
            ScaleStatementDimensions scaleStatementDimension = listScaleStatementDimensions.Where(x => min + myViewHolder.ScalingSeekBar.Progress == x.Value).ToList().FirstOrDefault();
            if (scaleStatementDimension != null)
            {
                myViewHolder.SeekBarTextView.Text = scaleStatementDimension.Value.ToString() + (!string.IsNullOrEmpty(scaleStatementDimension.Label) ? (" " + scaleStatementDimension.Label) : string.Empty); ;
                // Writes the matched value back, so an out-of-range given value is stored as the
                // clamped end of the scale.
                listScalingNotificationOptions[position].GivenScaleValue = scaleStatementDimension.Value;
            }
            // The position travels on the bar's Tag so the holder's listener knows which option to
            // update.
            myViewHolder.ScalingSeekBar.Tag = position;
            // Background, colours and fonts are set on every bind because recycled views may carry
            // another row's state.
            SetCellBackground(myViewHolder);
            SetColorsForScalingItem(myViewHolder);
            SetTypefaceForScalingItem(myViewHolder);
        }

        /// <summary>
        /// Uses the same condition as OnTouch, so a row that looks disabled also ignores touches.
        /// </summary>
        private void SetCellBackground(MyViewHolder myViewHolder)
        {
            if (isAnswered && !enableAnswers)
            {
                myViewHolder.rootListItem.SetBackgroundResource(Resource.Drawable.ViewDisabled);
            }
            else
            {
                myViewHolder.rootListItem.SetBackgroundResource(Resource.Drawable.item_view_border);
            }
        }

        private void SetTypefaceForScalingItem(MyViewHolder myViewHolder)
        {
            myViewHolder.TxtScalingItemQuestion.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            myViewHolder.TxtMinScaling.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
            myViewHolder.TxtMaxScaling.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
            myViewHolder.SeekBarTextView.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            myViewHolder.TxtStronglyAgree.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            myViewHolder.TxtStronglyDisagree.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
        }

        private void SetColorsForScalingItem(MyViewHolder myViewHolder)
        {
            myViewHolder.TxtScalingItemQuestion.SetTextColor(ctx.Resources.GetColor(Resource.Color.black));
            myViewHolder.TxtMinScaling.SetTextColor(ctx.Resources.GetColor(Resource.Color.gray_dark));
            myViewHolder.TxtMaxScaling.SetTextColor(ctx.Resources.GetColor(Resource.Color.gray_dark));
            myViewHolder.SeekBarTextView.SetTextColor(ctx.Resources.GetColor(Resource.Color.gray_dark));
            myViewHolder.TxtStronglyAgree.SetTextColor(ctx.Resources.GetColor(Resource.Color.gray_dark));
            myViewHolder.TxtStronglyDisagree.SetTextColor(ctx.Resources.GetColor(Resource.Color.gray_dark));
        }

        /// <summary>
        /// Only changes the field. Rows already on screen show the new state once they are rebound,
        /// and OnTouch uses it straight away.
        /// </summary>
        public void setIsAnswered(bool isanswered)
        {
            this.isAnswered = isanswered;
        }

        /// <summary>
        /// Each holder gets the adapter's own list references, so values the holder writes are the
        /// ones the adapter reads when it binds.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(ctx).Inflate(
                Resource.Layout.recycler_scaling_dialog_item,
                parent, false);

            var viewHolder = new MyViewHolder(itemView, listScalingNotificationOptions, listScaleStatementDimensions);

            viewHolder.ScalingSeekBar.SetOnSeekBarChangeListener(viewHolder);
            viewHolder.ScalingSeekBar.SetOnTouchListener(this);

            // The delegate gives accessibility events the current value label as their
            // description.
            viewHolder.ScalingSeekBar.SetAccessibilityDelegate(new CustomSeekbarDelegate(viewHolder.SeekBarTextView));

            // Stores the parent's measured height, not the height of the new row.
            cellHeight = parent.MeasuredHeight;
            return viewHolder;
        }

        /// <summary>
        /// Acts as the seek bar's change listener for its own row and uses the Tag to find the
        /// option it must update.
        /// </summary>
        public class MyViewHolder : RecyclerView.ViewHolder, IOnSeekBarChangeListener
        {
            public TextView TxtScalingItemQuestion { get; set; }
            public TextView TxtMinScaling { get; set; }
            public TextView TxtMaxScaling { get; set; }
            public TextView SeekBarTextView { get; set; }
            public TextView TxtStronglyAgree { get; set; }
            public TextView TxtStronglyDisagree { get; set; }
            public SeekBar ScalingSeekBar { get; set; }
            public ConstraintLayout rootListItem { get; set; }

            private List<NotificationOptions> listScalenotification;
            private List<ScaleStatementDimensions> listscaleStatementDimensions;

            public MyViewHolder(View itemView, List<NotificationOptions> listScalenotification,
                List<ScaleStatementDimensions> listscaleStatementDimensions) : base(itemView)
            {
                ScalingSeekBar = itemView.FindViewById<SeekBar>(Resource.Id.seekBar);
                SeekBarTextView = itemView.FindViewById<TextView>(Resource.Id.seekTxt);
                TxtScalingItemQuestion = itemView.FindViewById<TextView>(Resource.Id.txt_scaling_item_question);

                TxtMinScaling = itemView.FindViewById<TextView>(Resource.Id.txt_minscaling);
                TxtMaxScaling = itemView.FindViewById<TextView>(Resource.Id.txt_maxscaling);
                TxtStronglyAgree = itemView.FindViewById<TextView>(Resource.Id.txt_stronglyagree);
                TxtStronglyDisagree = itemView.FindViewById<TextView>(Resource.Id.txt_stronglydisagree);
                rootListItem = itemView.FindViewById<ConstraintLayout>(Resource.Id.rootListItem);

                this.listScalenotification = listScalenotification;
                this.listscaleStatementDimensions = listscaleStatementDimensions;
            }

            /// <summary>
            /// Only refreshes the visible label while the progress changes; the chosen value is
            /// stored in OnStopTrackingTouch.
            /// </summary>
            public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
            {
                int max = listscaleStatementDimensions[listscaleStatementDimensions.Count - 1].Value;
                int min = listscaleStatementDimensions[0].Value;
                int position = (int)seekBar.Tag;
                // Uses the same conversion as OnBindViewHolder: value = minimum + progress,
                // matched exactly against the dimension values.
                ScaleStatementDimensions scaleStatementDimension = listscaleStatementDimensions.Where(x => min + seekBar.Progress == x.Value).ToList().FirstOrDefault();
                if (scaleStatementDimension != null)
                {
                    SeekBarTextView.Text = scaleStatementDimension.Value.ToString() + (!string.IsNullOrEmpty(scaleStatementDimension.Label) ? (" " + scaleStatementDimension.Label) : string.Empty); ;
                }
            }

            public void OnStartTrackingTouch(SeekBar seekBar)
            {

            }

            /// <summary>
            /// Commits the value only when the user lets go of the bar, so intermediate positions
            /// during a drag are not stored.
            /// </summary>
            public void OnStopTrackingTouch(SeekBar seekBar)
            {
                int max = listscaleStatementDimensions[listscaleStatementDimensions.Count - 1].Value;
                int min = listscaleStatementDimensions[0].Value;
                int position = (int)seekBar.Tag;
                ScaleStatementDimensions scaleStatementDimension = listscaleStatementDimensions.Where(x => min + seekBar.Progress == x.Value).ToList().FirstOrDefault();

                if (scaleStatementDimension != null)
                {
                    listScalenotification[position].GivenScaleValue = scaleStatementDimension.Value;
                    // Copies the label text that OnProgressChanged set, so the spoken description
                    // matches the committed value.
                    SeekBarTextView.ContentDescription = SeekBarTextView.Text;
                }
            }
        }

        /// <summary>
        /// Returning true consumes the touch so the bar cannot move; returning false lets the seek
        /// bar handle it normally.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (isAnswered && !enableAnswers)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Replaces the description of accessibility events from the host with the label's text at the
    /// moment each event is set up.
    /// </summary>
    public class CustomSeekbarDelegate : View.AccessibilityDelegate
    {
        TextView seekBarTextView;

        public CustomSeekbarDelegate(TextView seekBarTextView)
        {
            this.seekBarTextView = seekBarTextView;
        }

        public override void OnInitializeAccessibilityEvent(View host, AccessibilityEvent e)
        {
            e.ContentDescription = seekBarTextView.Text;
        }
    }
}
