// Plain stand-in of the Android platform for the home screen items: a list that sizes itself to its rows
// (scroll listeners, measure specs, a row's enabled state). No layout pass runs here: a measured size is not kept,
// and scroll events never come.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Views
{
    public partial class View
    {
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
        }

        public void ScrollBy(int x, int y)
        {
        }

        /// <summary>A measure spec: the mode in the top two bits, the size in the rest.</summary>
        public static partial class MeasureSpec
        {
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }
    }
}

namespace Android.Widget
{
    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public enum AutoSizeTextType
    {
        None = 0,
        Uniform = 1,
    }

    public partial interface IAdapter
    {
        bool IsEmpty => Count == 0;
    }

    public abstract partial class BaseAdapter
    {
        /// <summary>Whether the row at this position takes taps.</summary>
        public virtual bool IsEnabled(int position) => true;
    }

    public abstract partial class AbsListView
    {
        IOnScrollListener scrollListener;

        public void SetOnScrollListener(IOnScrollListener l) => scrollListener = l;

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }

        public new partial class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public partial class ListView
    {
        public int DividerHeight { get; set; }
    }
}
