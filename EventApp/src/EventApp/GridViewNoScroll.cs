/*
 * A GridView that ignores drags and measures to its full content height, so it shows all rows
 * without scrolling inside another scrolling view.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EventApp
{
    public class GridViewNoScroll: GridView
    {
        public GridViewNoScroll(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

       
        public override bool OnTouchEvent(MotionEvent e)
        {
         
            if (e.Action == MotionEventActions.Move)
                return true;
            return base.OnTouchEvent(e);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Int32.MaxValue >> 3 (268435455) fits in the 30 size bits that a MeasureSpec leaves
            // beside its two mode bits.
            var expandSpec = MeasureSpec.MakeMeasureSpec(Int32.MaxValue >> 3,
                MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, expandSpec);
        }
        

    }
}
