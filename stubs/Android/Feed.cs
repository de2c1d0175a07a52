// Stand-in for the AndroidX RecyclerView scroll listener and the rows a screen shows (the device's
// scroll drags a list to its end), and the other platform members the activity feed's screens use.
namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        /// <summary>AndroidX's RecyclerView.OnScrollListener: told of scroll state changes and scrolls.</summary>
        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }

            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }
        }

        readonly System.Collections.Generic.List<OnScrollListener> feedScrollListeners = new System.Collections.Generic.List<OnScrollListener>();

        public void AddOnScrollListener(OnScrollListener listener) => feedScrollListeners.Add(listener);

        /// <summary>The rows a phone's screen shows at a time; the rows of a longer list below them show when it is scrolled.</summary>
        const int RowsOnScreen = 4;
        int firstShown;

        /// <summary>The first row on the screen.</summary>
        internal int FirstShown => Math.Max(0, Math.Min(firstShown, (adapter?.ItemCount ?? 0) - RowsOnScreen));

        /// <summary>The rows laid out on the screen: AndroidX counts only those as the list's children.</summary>
        public new int ChildCount => Math.Min(RowsOnScreen, Math.Max(0, (adapter?.ItemCount ?? 0) - FirstShown));

        /// <summary>
        /// The device's scroll: a finger drags the list up until its last row shows, and the scroll listeners are told
        /// of the drag and the scroll; false when every row shows already.
        /// </summary>
        public bool ScrollToEnd()
        {
            int end = Math.Max(0, (adapter?.ItemCount ?? 0) - RowsOnScreen), dy = end - FirstShown;
            if (dy <= 0)
            {
                return false;
            }
            firstShown = end;
            foreach (var listener in feedScrollListeners.ToList())
            {
                listener.OnScrollStateChanged(this, 1);
                listener.OnScrolled(this, 0, dy);
                listener.OnScrollStateChanged(this, 0);
            }
            return true;
        }

        public abstract partial class LayoutManager
        {
            /// <summary>The list this lays out.</summary>
            internal RecyclerView Owner;
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public abstract partial class Adapter
        {
            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
        }
    }

    public partial class LinearLayoutManager
    {
        /// <summary>The rows of its list and those on the screen (each shows whole); -1 when no row shows.</summary>
        public int ItemCount => Owner?.GetAdapter()?.ItemCount ?? 0;
        public int ChildCount => Owner?.ChildCount ?? 0;
        public int FindFirstVisibleItemPosition() => ChildCount == 0 ? -1 : Owner.FirstShown;
        public int FindLastVisibleItemPosition() => ChildCount == 0 ? -1 : Owner.FirstShown + ChildCount - 1;
        public int FindLastCompletelyVisibleItemPosition() => FindLastVisibleItemPosition();
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public partial class ConstraintLayout
    {
        public new partial class LayoutParams
        {
            public int MarginEnd { get; set; }
            public int CircleRadius { get; set; }
        }
    }
}

namespace AndroidX.Lifecycle
{
    /// <summary>Stand-in for AndroidX's Lifecycle: only its states.</summary>
    public abstract class Lifecycle : Java.Lang.Object
    {
        public sealed class State : Java.Lang.Object
        {
            public static readonly State Resumed = new State();
        }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class FragmentTransaction
    {
        /// <summary>The fragment's highest lifecycle state; added fragments are resumed anyway here.</summary>
        public FragmentTransaction SetMaxLifecycle(Fragment fragment, AndroidX.Lifecycle.Lifecycle.State state) => this;
    }

    public partial class Fragment
    {
        /// <summary>The fragment told of this one's result through its OnActivityResult, with the code given.</summary>
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        /// <summary>Kept across configuration changes; there are none here.</summary>
        public bool RetainInstance { get; set; }
    }
}

namespace Android.Graphics
{
    public partial class Bitmap
    {
        /// <summary>The same picture at the size asked for.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
            => new Bitmap { Source = src.Source, Width = dstWidth, Height = dstHeight };
    }
}

namespace Android.App
{
    public partial class Activity
    {
        /// <summary>The fragments waiting for a result, by their request code.</summary>
        internal readonly System.Collections.Generic.Dictionary<int, AndroidX.Fragment.App.Fragment> FragmentRequests = new System.Collections.Generic.Dictionary<int, AndroidX.Fragment.App.Fragment>();
    }
}
