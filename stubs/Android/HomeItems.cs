// Plain stand-in of the Android platform for the home screen items (issue 9): a list that sizes itself to its rows
// (touch and scroll listeners, measure specs, a row's enabled state). No layout pass runs here: measuring a view only
// calls its OnMeasure, and touch and scroll events never come.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Views
{
    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = int.MinValue,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public partial class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
    }

    public partial class View
    {
        IOnTouchListener touchListener;

        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
        }

        public void ScrollBy(int x, int y)
        {
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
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

    public partial interface IAdapter
    {
        bool IsEmpty => Count == 0;
    }

    public abstract partial class BaseAdapter
    {
        /// <summary>Whether the row at this position takes taps; the device does not tap a disabled row.</summary>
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

namespace Android.Widget
{
    public enum AutoSizeTextType
    {
        None = 0,
        Uniform = 1,
    }

    public partial class TextView
    {
        /// <summary>The lines of the text: no layout wraps it here, so only its line breaks count.</summary>
        public int LineCount => Text.Length == 0 ? 0 : Text.Split('\n').Length;

        public int AutoSizeTextType { get; set; }
    }
}

namespace AndroidX.Core.Widget
{
    /// <summary>Text sizing that fits the view: the text view keeps the kind of sizing asked for.</summary>
    public static partial class TextViewCompat
    {
        public const int AutoSizeTextTypeNone = 0;
        public const int AutoSizeTextTypeUniform = 1;

        public static void SetAutoSizeTextTypeWithDefaults(Android.Widget.TextView textView, int autoSizeTextType) => textView.AutoSizeTextType = autoSizeTextType;

        public static void SetAutoSizeTextTypeUniformWithConfiguration(Android.Widget.TextView textView, int autoSizeMinTextSize, int autoSizeMaxTextSize, int autoSizeStepGranularity, int unit) => textView.AutoSizeTextType = AutoSizeTextTypeUniform;
    }
}

namespace Android.Webkit
{
    public partial class WebViewClient
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    public partial class WebChromeClient : Java.Lang.Object
    {
    }

    public partial class WebView
    {
        public void SetWebChromeClient(WebChromeClient client)
        {
        }
    }
}

namespace Android.Widget
{
    public partial class LinearLayout
    {
        public new partial class LayoutParams
        {
            public LayoutParams(int width, int height, float weight) : this(width, height)
            {
                Weight = weight;
            }
        }
    }
}
