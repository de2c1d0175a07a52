using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using System;

namespace EventApp.HelperClasses
{
    internal class MyLeadingMarginSpan2 : Java.Lang.Object, ILeadingMarginSpanLeadingMarginSpan2
    {
        private int margin;
        private int lines;
        bool wasDrawCalled;
        int drawLineCount = 0;
        public MyLeadingMarginSpan2(int lines, int margin)
        {
            this.margin = margin;
            this.lines = lines;
        }
        public int LeadingMarginLineCount
        {
            get { return lines; }
        }

        public void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top, int baseline, int bottom, ICharSequence text, int start, int end, bool first, Layout layout)
        {
            // Draws nothing; the span affects layout only through its margin.
            wasDrawCalled = true;
        }

        public int GetLeadingMargin(bool first)
        {
            return first ? margin : 0;
        }
    }
}
