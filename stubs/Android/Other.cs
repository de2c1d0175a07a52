// Plain stand-in of the Android platform and AndroidX parts that only the files no job reaches call
// (the legacy BaseActivityHelper, the unused helpers, the full-text search, the social-media pages): SlidingMenuSharp's
// sliding menu, which keeps its settings and never slides; the members of Drawable that a drawable
// of the app's own overrides; the span that indents a paragraph's first lines; a relative layout's rules;
// the display's real metrics and the (absent) hardware keys; AppCompat's search field, whose text box raises
// the query's changes; a list's empty view.
using Android.Graphics;

namespace Android.Graphics.Drawables
{
    public partial class Drawable
    {
        /// <summary>PixelFormat.Translucent, as Android's drawables mostly answer.</summary>
        public virtual int Opacity => -3;
        public virtual int IntrinsicWidth => -1;

        public virtual void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }
}

namespace Android.Graphics
{
    public partial class Canvas
    {
        public int Height { get; set; }
    }
}

namespace Android.Text.Style
{
    public interface ILeadingMarginSpan
    {
        int GetLeadingMargin(bool first);
        void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top, int baseline, int bottom, Java.Lang.ICharSequence text, int start, int end, bool first, Android.Text.Layout layout);
    }

    public interface ILeadingMarginSpanLeadingMarginSpan2 : ILeadingMarginSpan
    {
        int LeadingMarginLineCount { get; }
    }
}

namespace Android.Widget
{
    public enum LayoutRules
    {
        Below = 3,
        AlignParentLeft = 9,
        CenterVertical = 15,
        AlignParentRight = 11,
        CenterInParent = 13,
    }

    public partial class RelativeLayout
    {
        public new partial class LayoutParams
        {
            /// <summary>The rules set, each with its anchor (-1 for true).</summary>
            public System.Collections.Generic.Dictionary<LayoutRules, int> Rules { get; } = new();
            public void AddRule(LayoutRules verb) => Rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => Rules[verb] = subject;
        }
    }

    public partial class TextView
    {
        public Color? HintTextColor { get; private set; }
        public void SetHintTextColor(Color color) => HintTextColor = color;
    }
}

namespace Android.Views
{
    public partial class Display
    {
        public void GetRealMetrics(Android.Util.DisplayMetrics outMetrics) => GetMetrics(outMetrics);
    }

    /// <summary>The phone has no hardware menu key.</summary>
    public partial class ViewConfiguration : Java.Lang.Object
    {
        public static ViewConfiguration Get(Android.Content.Context context) => new ViewConfiguration();
        public bool HasPermanentMenuKey => false;
    }

    /// <summary>The phone has no hardware keys.</summary>
    public partial class KeyCharacterMap : Java.Lang.Object
    {
        public static bool DeviceHasKey(Keycode keyCode) => false;
    }
}

namespace AndroidX.AppCompat.Widget
{
    /// <summary>
    /// A search field: its text field (search_src_text, a child in the layout here, where AppCompat builds it
    /// itself) raises QueryTextChange with each change of its text.
    /// </summary>
    public partial class SearchView : Android.Widget.LinearLayout
    {
        public SearchView(Android.Content.Context context) : base(context)
        {
        }

        public SearchView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event System.EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        protected internal override void OnFinishInflate()
        {
            base.OnFinishInflate();
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is SearchAutoComplete field)
                {
                    field.TextChanged += (s, e) => QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, field.Text));
                }
            }
        }

        public class QueryTextChangeEventArgs : System.EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public class SearchAutoComplete : Android.Widget.EditText
        {
            public SearchAutoComplete(Android.Content.Context context) : base(context)
            {
            }

            public SearchAutoComplete(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
            {
            }
        }
    }
}

namespace Android.Widget
{
    public partial class ImageView
    {
        public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color.ToArgb(), PorterDuff.Mode.SrcAtop);
    }
}

namespace SlidingMenuSharp
{
    public enum TouchMode
    {
        Margin,
        Fullscreen,
        None,
    }

    /// <summary>The menu behind a screen's content (SlidingMenuSharp): it keeps what it is set to and never slides.</summary>
    public partial class SlidingMenu
    {
        public TouchMode TouchModeAbove { get; set; }

        /// <summary>The widths of the menu and its shadow, as dimension resources; nothing is drawn.</summary>
        public int BehindWidthRes { get; set; }
        public int ShadowWidthRes { get; set; }

        /// <summary>Raised when the menu is slid open; nothing slides it here.</summary>
        public event System.EventHandler Opened;
    }
}

namespace Android.Widget
{
    public partial class AdapterView
    {
        Android.Views.View emptyView;

        /// <summary>The view shown instead of the list while its adapter has no rows (set when the view is set).</summary>
        public Android.Views.View EmptyView
        {
            get => emptyView;
            set
            {
                emptyView = value;
                if (emptyView != null)
                {
                    emptyView.Visibility = Count == 0 ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                }
            }
        }
    }

    public partial class AbsListView
    {
        /// <summary>The rows are asked from the adapter each time the screen is shown, so nothing is kept to redraw.</summary>
        public void InvalidateViews()
        {
        }
    }
}
