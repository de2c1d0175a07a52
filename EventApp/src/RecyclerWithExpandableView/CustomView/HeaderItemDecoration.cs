/*
 * Draws a sticky section header over the top of a RecyclerView and claims touches that land on it.
 * On every draw it takes the adapter position of the first visible child, asks the
 * StickyHeaderInterface for that item's header, and inflates, binds, measures and lays out a fresh
 * header view. The header is normally drawn at the top. When the next header's view reaches the
 * bottom of the current one, the current header is drawn shifted up so the next one pushes it off.
 * fixLayoutSize sets mStickyHeaderHeight, which touch interception and contact detection then
 * read, so it stays zero until the first draw.
 */
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using Android.Views;

namespace RecyclerWithExpandableView.CustomView
{
    public class HeaderItemDecoration : RecyclerView.ItemDecoration, RecyclerView.IOnItemTouchListener
    {
        private StickyHeaderInterface mListener;

        private int mStickyHeaderHeight;


        public HeaderItemDecoration(StickyHeaderInterface listener)
        {
            mListener = listener;
        }

        /// <summary>
        /// Intercepts every gesture that starts within the header's height from the list's top, so
        /// list items under the drawn header do not receive it. OnTouchEvent then does nothing with
        /// the gesture.
        /// </summary>
        public bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent @event)
        {
            if ((@event.GetY()) <= mStickyHeaderHeight)
            {
                return true;
            }
            return false;
        }

        public void OnRequestDisallowInterceptTouchEvent(bool disallow)
        {

        }

        public void OnTouchEvent(RecyclerView recyclerView, MotionEvent @event)
        {

        }
        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);

            var topChild = ((ViewGroup)parent).GetChildAt(0);
            if (topChild == null)
            {
                return;
            }

            var topChildPosition = parent.GetChildAdapterPosition(topChild);
            if (topChildPosition == RecyclerView.NoPosition)
            {
                return;
            }

            int headerPos = mListener.getHeaderPositionForItem(topChildPosition);
            // getHeaderViewForItem maps headerPos through getHeaderPositionForItem again, which
            // assumes a header position maps to itself.
            View currentHeader = getHeaderViewForItem(headerPos, parent);
            fixLayoutSize(parent, currentHeader);
            // The header is laid out from y 0, so its bottom edge is also its contact line in list
            // coordinates.
            int contactPoint = currentHeader.Bottom;

            View childInContact = getChildInContact(parent, contactPoint, headerPos);

            // Only a header child that touches the contact line pushes the current header; an
            // ordinary item there leaves it drawn in place.
            if ((childInContact != null) && mListener.isHeader(parent.GetChildAdapterPosition(childInContact)))
            {
                moveHeader(c, currentHeader, childInContact);
                return;
            }

            drawHeader(c, currentHeader);
        }

        private View getHeaderViewForItem(int itemPosition, RecyclerView parent)
        {
            int headerPosition = mListener.getHeaderPositionForItem(itemPosition);
            int layoutResId = mListener.getHeaderLayout(headerPosition);

            //top layout
            var headerView = LayoutInflater.From(parent.Context).Inflate(layoutResId, parent, false);
            mListener.bindHeaderData(headerView, headerPosition);
            return headerView;
        }

        private void drawHeader(Canvas c, View header)
        {
            c.Save();
            c.Translate(0, 0);
            header.Draw(c);
            c.Restore();
        }

        private void moveHeader(Canvas c, View currentHeader, View nextHeader)
        {
            c.Save();
            // Example: with a current header 100 px tall and the next header's top at 60, drawing
            // shifts by -40, so the current header's bottom meets the next header's top.
            c.Translate(0, nextHeader.Top - currentHeader.Height);
            currentHeader.Draw(c);
            c.Restore();
        }

        /// <summary>
        /// Returns the first child, in layout order, whose span (plus any tolerance) covers
        /// contactPoint, or null if none does.
        /// </summary>
        private View getChildInContact(RecyclerView parent, int contactPoint, int currentHeaderPos)
        {
            View childInContact = null;
            for (int i = 0; i < ((ViewGroup)parent).ChildCount; i++)
            {
                int heightTolerance = 0;
                View child = ((ViewGroup)parent).GetChildAt(i);

                //measure height tolerance with child if child is another header
                if (currentHeaderPos != i)
                {
                    bool isChildHeader = mListener.isHeader(parent.GetChildAdapterPosition(child));
                    if (isChildHeader)
                    {
                        // A header shorter than the sticky header is extended by the height
                        // difference, so contact starts as if it were as tall as the sticky
                        // header. Example: sticky height 120 and child height 80 give a tolerance
                        // of 40.
                        heightTolerance = mStickyHeaderHeight - child.Height;
                    }
                }

                //add heightTolerance if child top be in display area
                int childBottomPosition;
                // The tolerance applies only to children whose top is below the list's top edge.
                if (child.Top > 0)
                {
                    childBottomPosition = child.Bottom + heightTolerance;
                }
                else
                {
                    childBottomPosition = child.Bottom;
                }

                if (childBottomPosition > contactPoint)
                {
                    if (child.Top <= contactPoint)
                    {
                        // This child overlaps the contactPoint
                        childInContact = child;
                        break;
                    }
                }
            }
            return childInContact;
        }
        /**
         * Properly measures and layouts the top sticky header.
         * @param parent ViewGroup: RecyclerView in this case.
         */
        private void fixLayoutSize(ViewGroup parent, View view)
        {
            // Width is the list's width and height is unbounded, so under the header's own layout
            // parameters it can fill the width less padding and take its natural height.
            int widthSpec = View.MeasureSpec.MakeMeasureSpec(parent.Width, MeasureSpecMode.Exactly);
            int heightSpec = View.MeasureSpec.MakeMeasureSpec(parent.Height, MeasureSpecMode.Unspecified);

            int childWidthSpec = ViewGroup.GetChildMeasureSpec(widthSpec,
              parent.PaddingLeft + parent.PaddingRight, view.LayoutParameters.Width);
            int childHeightSpec = ViewGroup.GetChildMeasureSpec(heightSpec,
              parent.PaddingTop + parent.PaddingBottom, view.LayoutParameters.Height);

            view.Measure(childWidthSpec, childHeightSpec);

            // Stores the measured height in mStickyHeaderHeight as part of laying out the header.
            view.Layout(0, 0, view.MeasuredWidth, mStickyHeaderHeight = view.MeasuredHeight);
        }

        public interface StickyHeaderInterface
        {
            int getHeaderPositionForItem(int itemPosition);

            int getHeaderLayout(int headerPosition);

            void bindHeaderData(View header, int headerPosition);

            bool isHeader(int itemPosition);
        }
    }


}
