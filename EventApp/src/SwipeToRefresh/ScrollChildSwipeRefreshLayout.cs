/*
 * Keeps pull-to-refresh from starting while any view inside the layout, at any depth, can still
 * scroll upward. A nested list therefore scrolls back to its top before the refresh gesture can
 * begin.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.SwipeRefreshLayout.Widget;

namespace SwipeToRefresh
{
    public class ScrollChildSwipeRefreshLayout : SwipeRefreshLayout
    {
        public ScrollChildSwipeRefreshLayout(Context context)
            : base(context)
        {
        }
        public ScrollChildSwipeRefreshLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
        /// <summary>
        /// Every child's subtree is searched; a direction of -1 asks whether the view can
        /// scroll toward its top.
        /// </summary>
        public override bool CanChildScrollUp()
        {
            // Any stops at the first view that can scroll up. One such view anywhere blocks the
            // gesture, even if it is not the view being touched.
            var abs = Enumerable.Range(0, ChildCount).SelectMany(i => GetChildrenRecursively(GetChildAt(i)))
                .Any(v => v.CanScrollVertically(-1));
            return abs;
        }
        /// <summary>
        /// Walks the tree depth-first and lazily, yielding each parent before its children; a null
        /// view yields nothing.
        /// </summary>
        public IEnumerable<View> GetChildrenRecursively(View v)
        {
            if (v == null) yield break;
            yield return v;
            ViewGroup grp = v as ViewGroup;
            if (grp != null)
                for (int i = 0; i < grp.ChildCount; ++i)
                    foreach (var o in GetChildrenRecursively(grp.GetChildAt(i)))
                        yield return o;
        }

    }
}
