/*
 * Draws a divider drawable below every visible RecyclerView child, inset 12 pixels from each side,
 * over the item views.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace EventApp.Adapter.Common
{
    public class MyRecyclerViewItemDecoration : RecyclerView.ItemDecoration
    {
        private Context ctx;

        private int resId;
        Drawable mDivider;

        public MyRecyclerViewItemDecoration(Context ctx, int resId)
        {
            this.ctx = ctx;
            this.resId = resId;

            mDivider = ContextCompat.GetDrawable(ctx, resId);
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);

            int left = 12;
            int right = parent.Width - 12;
            // ChildCount covers only the attached views, so dividers are drawn for the rows laid
            // out, not for every adapter item.
            for (int i = 0; i < parent.ChildCount; i++)
            {
                View child = parent.GetChildAt(i);
                var parms =
                    child.LayoutParameters as RecyclerView.LayoutParams;
                // The divider starts at the child's bottom plus its bottom margin and is as tall
                // as the drawable's intrinsic height. Example: bottom 200, margin 8 and height 2
                // give a band from 208 to 210.
                int top = child.Bottom + parms.BottomMargin;
                int bottom = top + mDivider.IntrinsicHeight;
                mDivider.SetBounds(left, top, right, bottom);
                mDivider.Draw(c);
            }
        }
    }
}
