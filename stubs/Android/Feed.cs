// Stand-in for the AndroidX RecyclerView scroll listener, and the other platform members the
// activity feed's screens use (issue 16).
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
        /// <summary>Nothing is laid out on a screen here: no row counts as completely visible.</summary>
        public int FindLastCompletelyVisibleItemPosition() => -1;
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
