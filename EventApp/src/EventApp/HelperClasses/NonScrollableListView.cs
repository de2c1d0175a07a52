/*
 * A ListView that measures to the full height of all its rows, so inside a scroll container it
 * grows instead of scrolling itself.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace EventApp.HelperClasses
{

    public class NonScrollableListView : ListView
    {
        public NonScrollableListView(Context context) : base(context)
        {
        }

        public NonScrollableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public NonScrollableListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // MeasureSpec keeps the mode in the top two bits, so int.MaxValue >> 2 is the largest
            // size it can carry; AtMost with that size lets the list take all the height its rows
            // need.
            int heightMeasureSpecCustom = MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, heightMeasureSpecCustom);
            // The measured height is written back into the layout params, so the parent lays the
            // list out at that height.
            LayoutParameters.Height = MeasuredHeight;
        }
    }
}
