/*
 * A ListView that, when its height is not fixed by the parent, reports a height equal to the
 * summed heights of its first items rather than the default ListView height. The constructor
 * registers the view as its own scroll and touch listener. Both callbacks nudge the list by one
 * pixel only when the adapter holds more than 99 items and the stored touch action equals the Move
 * action. OnMeasure handles the three measure modes separately and, on any exception, keeps the
 * size from base measuring.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EventApp
{
    public sealed class NestedListView : ListView, View.IOnTouchListener, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Only the constructor assigns this, setting it to -1; OnScroll and OnTouch compare it
        /// with the Move action value.
        /// </summary>
        readonly int listViewTouchAction;
        /// <summary>
        /// Caps how many items OnMeasure measures, and sets the adapter size above which OnScroll
        /// and OnTouch act: 100 or more items pass the Count &gt; 99 checks.
        /// </summary>
        const int MAXIMUM_LIST_ITEMS_VIEWABLE = 99;
        public NestedListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            listViewTouchAction = -1;
            // Registering itself means OnScroll and OnTouch below receive this list's own events.
            SetOnScrollListener(this);
            SetOnTouchListener(this);
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (Adapter is not null && Adapter.Count > MAXIMUM_LIST_ITEMS_VIEWABLE)
            {
                if (listViewTouchAction == (int)MotionEventActions.Move)
                {
                    ScrollBy(0, -1);
                }
            }
        }

        public void OnScrollStateChanged(AbsListView view, [global::Android.Runtime.GeneratedEnum] ScrollState scrollState)
        {

        }
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Base measuring runs first so MeasuredWidth and MeasuredHeight are set; the Exactly
            // branch and the final SetMeasuredDimension reuse them.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Any exception inside is swallowed, leaving the dimensions set by base.OnMeasure.
            try
            {
                var totalHeight = 0;
                var heightMode = MeasureSpec.GetMode(heightMeasureSpec);
                var heightSize = MeasureSpec.GetSize(heightMeasureSpec);

                // Under AtMost and Unspecified, height is summed from item views. Example: three
                // items of 50 px and DividerHeight 2 give 150 + 2*3 = 156.
                if (heightMode != MeasureSpecMode.Exactly)
                {
                    var listAdapter = Adapter;
                    if (listAdapter is not null && !listAdapter.IsEmpty)
                    {
                        var listPosition = 0;

                        // There is no need to go over all items from the adapter because the list glitches when it hits the bottom of the visible list
                        for (listPosition = 0; listPosition < listAdapter.Count && listPosition < MAXIMUM_LIST_ITEMS_VIEWABLE; listPosition++)
                        {
                            // No convertView is passed, so nothing is reused from the list's own
                            // rows.
                            var listItem = listAdapter.GetView(listPosition, null, this);
                            // To support GridView items that are not stretched in width
                            if (listItem is ViewGroup)
                            {
                                listItem.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            }
                            listItem.Measure(widthMeasureSpec, heightMeasureSpec);
                            totalHeight += listItem.MeasuredHeight;
                        }
                        // After the loop listPosition equals the number of items measured, so one
                        // divider is counted per measured item.
                        totalHeight += (DividerHeight) * (listPosition);
                    }

                    // Only AtMost caps the sum at the parent's limit; under Unspecified the full
                    // sum is kept.
                    if (heightMode == MeasureSpecMode.AtMost && totalHeight > heightSize)
                    {
                        if (totalHeight > heightSize)
                        {
                            totalHeight = heightSize;
                        }
                    }
                }
                else
                {
                    totalHeight = MeasuredHeight;
                }

                SetMeasuredDimension(MeasuredWidth, totalHeight);
            }
            catch (Exception)
            {

            }
        }

        public bool OnTouch(View? v, MotionEvent? e)
        {
            if (Adapter is not null && Adapter.Count > MAXIMUM_LIST_ITEMS_VIEWABLE)
            {
                if (listViewTouchAction == (int)MotionEventActions.Move)
                {
                    ScrollBy(0, 1);
                }
            }
            // Returning false leaves the event unconsumed, so normal ListView touch handling still
            // runs.
            return false;
        }
    }
}
