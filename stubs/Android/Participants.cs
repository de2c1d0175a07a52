// Plain stand-in of the Android platform and libraries for the participants job: touch and scroll listeners and
// measuring (a nested list), list filtering, StickyListHeaders' list, the classic ViewPager with FragmentPagerAdapter
// (a pager shows its current page), the contacts provider's names (an insert goes to the contacts app, which the
// device shows), and children of a LinearLayout getting its layout parameters, as inflation gives them.
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStub;
using Java.Lang;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed partial class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    public enum ImportantForAccessibility
    {
        Auto = 0,
        Yes = 1,
        No = 2,
        NoHideDescendants = 4,
    }

    public partial class View
    {
        IOnTouchListener touchListener;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public ImportantForAccessibility ImportantForAccessibility { get; set; }

        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        /// <summary>No layout pass measures views here; Measure asks the view as a parent would.</summary>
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

        public static partial class MeasureSpec
        {
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }
    }

    public partial class ViewGroup
    {
        /// <summary>The layout parameters a child inflated into this group gets (those of the group's kind).</summary>
        internal virtual LayoutParams ChildParams(LayoutParams p) => p;
    }
}

namespace Android.OS
{
    public interface IParcelable
    {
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

    public partial class LinearLayout
    {
        internal override ViewGroup.LayoutParams ChildParams(ViewGroup.LayoutParams p)
        {
            if (p == null || p is LayoutParams)
            {
                return p;
            }
            var lp = new LayoutParams(p.Width, p.Height);
            if (p is ViewGroup.MarginLayoutParams m)
            {
                lp.SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            return lp;
        }
    }

    public abstract partial class AbsListView
    {
        IOnScrollListener scrollListener;

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }

        public void SetOnScrollListener(IOnScrollListener listener) => scrollListener = listener;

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

    public interface IFilterable
    {
        Filter Filter { get; }
    }

    /// <summary>Filters as Android's does: the filtering on a worker, the results published on the UI thread.</summary>
    public abstract partial class Filter : Java.Lang.Object
    {
        protected abstract FilterResults PerformFiltering(ICharSequence constraint);
        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

        public void InvokeFilter(string constraint)
        {
            var text = new Java.Lang.String(constraint ?? "");
            var results = PerformFiltering(text);
            Host.Post(() => PublishResults(text, results));
        }

        public partial class FilterResults : Java.Lang.Object
        {
            public Java.Lang.Object Values { get; set; }
            public int Count { get; set; }
        }
    }
}

namespace StickyListHeaders
{
    /// <summary>An adapter whose rows fall under headers (StickyListHeaders).</summary>
    public interface IStickyListHeadersAdapter : IListAdapter
    {
        View GetHeaderView(int position, View convertView, ViewGroup parent);
        long GetHeaderId(int position);
    }

    /// <summary>StickyListHeaders' list: a list whose rows are the adapter's rows (the headers are not drawn).</summary>
    public partial class StickyListHeadersListView : ListView
    {
        public StickyListHeadersListView(Context context) : base(context)
        {
        }

        public StickyListHeadersListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>The scroll position; here always the top.</summary>
        public IParcelable OnSaveInstanceState() => null;

        public void OnRestoreInstanceState(IParcelable state)
        {
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public virtual ICharSequence GetPageTitleFormatted(int position) => null;
        internal abstract View Page(ViewPager pager, int position);
    }

    /// <summary>A pager shows its current page; the others are made when they become current.</summary>
    public partial class ViewPager : ViewGroup
    {
        readonly Dictionary<int, View> pages = new Dictionary<int, View>();
        PagerAdapter adapter;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int CurrentItem { get; private set; }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                pages.Clear();
                RemoveAllViews();
                CurrentItem = 0;
                Host.Post(ShowCurrent);
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            CurrentItem = System.Math.Max(0, System.Math.Min(item, (adapter?.Count ?? 1) - 1));
            Host.Post(ShowCurrent);
        }

        void ShowCurrent()
        {
            if (adapter == null || adapter.Count == 0)
            {
                return;
            }
            if (!pages.ContainsKey(CurrentItem))
            {
                pages[CurrentItem] = adapter.Page(this, CurrentItem);
            }
            foreach (var page in pages)
            {
                page.Value.Visibility = page.Key == CurrentItem ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class Fragment
    {
        public virtual void SetMenuVisibility(bool menuVisible)
        {
        }
    }

    /// <summary>Pages that are fragments: each page's fragment is added into its page when the page is made.</summary>
    public abstract partial class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager manager;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        internal override View Page(AndroidX.ViewPager.Widget.ViewPager pager, int position)
        {
            var page = new FrameLayout(pager.Context);
            pager.AddView(page);
            var fragment = GetItem(position);
            manager.AddNow(page, fragment);
            fragment.SetMenuVisibility(true);
            return page;
        }
    }
}

namespace Android.Content
{
    public partial class Intent
    {
        public const string ActionInsert = "android.intent.action.INSERT";
    }
}

namespace Android.Provider
{
    /// <summary>The contacts provider's names; an insert intent goes to the contacts app (another app).</summary>
    public static partial class ContactsContract
    {
        public static partial class Contacts
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/contacts");
            public const string ContentType = "vnd.android.cursor.dir/contact";
        }

        public static partial class Intents
        {
            public static partial class Insert
            {
                public const string Name = "name";
                public const string Phone = "phone";
                public const string Email = "email";
                public const string Notes = "notes";
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public partial class Drawable
    {
        /// <summary>The drawable a reference names: a &lt;shape&gt; file inflates to a GradientDrawable, as on Android.</summary>
        public static Drawable FromReference(string reference)
        {
            var name = reference.StartsWith("@drawable/") ? reference.Substring("@drawable/".Length) : null;
            var file = name == null ? null : Path.Combine(Host.ResourcesDir, "drawable", name + ".xml");
            bool shape = file != null && File.Exists(file) && System.Xml.Linq.XDocument.Load(file).Root?.Name.LocalName == "shape";
            return shape ? new GradientDrawable { Source = reference } : new Drawable { Source = reference };
        }
    }
}

namespace Android.Graphics.Drawables
{
    public partial class Drawable
    {
        public bool IsVisible { get; private set; } = true;

        public bool SetVisible(bool visible, bool restart)
        {
            bool changed = IsVisible != visible;
            IsVisible = visible;
            return changed;
        }
    }
}

namespace Android.Text
{
    [System.Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        TextFlagCapSentences = 16384,
        TextFlagMultiLine = 131072,
    }
}

namespace Android.Views
{
    public partial class View
    {
        /// <summary>This view or the first descendant whose tag equals the one given.</summary>
        public View FindViewWithTag(Java.Lang.Object tag)
        {
            if (Tag != null && tag != null && Equals(Tag.Value, tag.Value))
            {
                return this;
            }
            if (this is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var found = group.GetChildAt(i).FindViewWithTag(tag);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}

namespace Android.Widget
{
    /// <summary>Radio buttons of which one is checked: checking one unchecks the others.</summary>
    public partial class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            if (child is RadioButton button)
            {
                button.CheckedChange += (sender, e) =>
                {
                    if (e.IsChecked)
                    {
                        for (int i = 0; i < ChildCount; i++)
                        {
                            if (GetChildAt(i) is RadioButton other && other != button)
                            {
                                other.Checked = false;
                            }
                        }
                    }
                };
            }
        }
    }

    public partial class ImageView
    {
        public enum ScaleType
        {
            Matrix = 0,
            FitXy = 1,
            FitStart = 2,
            FitCenter = 3,
            FitEnd = 4,
            Center = 5,
            CenterCrop = 6,
            CenterInside = 7,
        }

        public void SetScaleType(ScaleType scaleType)
        {
        }
    }

    public partial class EditText
    {
        public Android.Text.InputTypes InputType { get; set; }

        public void SetSingleLine(bool singleLine)
        {
        }
    }
}

namespace AndroidStub
{
    public static partial class Host
    {
        /// <summary>What an intent for another app hands over in its extras (a new contact's name, phone ...).</summary>
        static string HandedOver(Intent intent)
        {
            var extras = intent.Extras;
            if (extras == null || extras.IsEmpty)
            {
                return "";
            }
            return " with " + string.Join(", ", extras.KeySet().OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + extras.Get(k)));
        }
    }
}
