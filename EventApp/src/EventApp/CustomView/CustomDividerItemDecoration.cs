/*
 * Draws a horizontal divider between RecyclerView rows. GetItemOffsets reserves a gap the
 * divider's height above every row except adapter position 0. OnDraw then paints the divider
 * across the parent's padded width, starting at each visible child's bottom edge plus its bottom
 * margin, so it lands in the gap reserved above the next row.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;

namespace EventApp.CustomView
{
    public class CustomDividerItemDecoration : RecyclerView.ItemDecoration
    {
        private Drawable divider;
        public CustomDividerItemDecoration(Drawable divider)
        {
            this.divider = divider;
        }
        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);
            if (parent.GetChildAdapterPosition(view) == 0)
            {
                return;
            }
            outRect.Top = divider.IntrinsicHeight;
        }

        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            // Left and right follow the RecyclerView's padding, so the divider stops at the padded
            // edges and ignores child margins.
            int left = parent.PaddingLeft;
            int right = parent.Width - parent.PaddingRight;

            int childCount = parent.ChildCount;

            for (int i = 0; i < childCount; i++)
            {
                View child = parent.GetChildAt(i);

                RecyclerView.LayoutParams layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;

                int top = child.Bottom + layoutParams.BottomMargin;
                int bottom = top + divider.IntrinsicHeight;

                divider.SetBounds(left, top, right, bottom);
                divider.Draw(c);
            }
        }
    }
}
