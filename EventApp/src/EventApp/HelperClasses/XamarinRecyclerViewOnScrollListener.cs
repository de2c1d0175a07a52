/*
 * Scroll listener for a RecyclerView laid out by a LinearLayoutManager, used for paging. It raises
 * ScrollEvent when the user starts dragging the list and LoadMoreEvent when the last item becomes
 * fully visible during a downward scroll. The layout manager passed to the constructor must be the
 * one attached to the observed RecyclerView, because its visible positions are compared with the
 * adapter's item count.
 */
using AndroidX.RecyclerView.Widget;
using System;

namespace EventApp.HelperClasses
{
    public class XamarinRecyclerViewOnScrollListener : AndroidX.RecyclerView.Widget.RecyclerView.OnScrollListener
    {
        public delegate void LoadMoreEventHandler(object sender, EventArgs e);

        public event LoadMoreEventHandler LoadMoreEvent;
        public delegate void ScroollEventHandler(object sender, EventArgs e);

        public event ScroollEventHandler ScrollEvent;
        private AndroidX.RecyclerView.Widget.LinearLayoutManager LayoutManager;

        public XamarinRecyclerViewOnScrollListener(AndroidX.RecyclerView.Widget.LinearLayoutManager layoutManager)
        {
            LayoutManager = layoutManager;

        }

        public override void OnScrollStateChanged(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);
            // State 1 is RecyclerView.ScrollStateDragging, so the event is raised once when a
            // touch drag begins, not for flings or settling.
            if (newState == 1)
            {
                ScrollEvent.Invoke(this, null);
            }

        }
        public override void OnScrolled(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            var visibleItemCount = recyclerView.ChildCount;
            var totalItemCount = recyclerView.GetAdapter().ItemCount;
            var pastVisiblesItems = LayoutManager.FindFirstVisibleItemPosition();
            var lastVisibleItemPosition = LayoutManager.FindLastCompletelyVisibleItemPosition();
            // When every item already has a view on screen, for example 5 items with 5 children,
            // there is nothing more to page in, so the method returns.
            if (visibleItemCount == totalItemCount)
            {
                return;
            }
            // Fires only on downward scrolls. For example, with 20 items, a last completely
            // visible position of 19 triggers a load.
            if (lastVisibleItemPosition >= totalItemCount - 1 && dy > 0)
            {
                LoadMoreEvent.Invoke(this, null);
            }

        }
    }
}
