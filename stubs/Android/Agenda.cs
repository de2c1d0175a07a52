// Plain stand-in of the Android platform and AndroidX / Material / Flexbox libraries for the agenda: TabLayout
// keeps its tabs and tells its listener which one is selected, ViewPager with FragmentPagerAdapter shows one page (a
// fragment) at a time and can be swiped, touch, measuring and drawing do nothing (nothing is drawn), a bottom sheet is a
// dialog fragment, a Flow lays out nothing and only keeps the views it references.
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStub;

namespace Android.Views
{
    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    public partial class View
    {
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>Nothing is laid out: measuring keeps no size.</summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        public bool CanScrollVertically(int direction) => false;
        public int PaddingLeft => 0;
        public int PaddingRight => 0;

        public static partial class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;
        }
    }
}

namespace Android.Widget
{
    public partial class ListView
    {
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }
    }

    /// <summary>A frame that shows one child at a time; here only its background (a track's colour line) matters.</summary>
    public partial class ViewAnimator : FrameLayout
    {
        public ViewAnimator(Context context) : base(context)
        {
        }

        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>The activity's tool bar: a group holding the title views of the layout.</summary>
    public partial class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Android.App
{
    public partial class Activity
    {
        /// <summary>The tool bar becomes the action bar; it is shown as part of the layout anyway.</summary>
        public void SetActionBar(Android.Widget.Toolbar toolbar)
        {
        }
    }
}

namespace Android.OS
{
    /// <summary>Saved state (a list's scroll position); nothing scrolls here, so it carries nothing.</summary>
    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }
}

namespace Android.Flexbox
{
    /// <summary>A wrapping row of views (the session's tags).</summary>
    public partial class FlexboxLayout : ViewGroup
    {
        public FlexboxLayout(Context context) : base(context)
        {
        }

        public FlexboxLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.ConstraintLayout.Helper.Widget
{
    /// <summary>Lays out the views it references (views of its parent) in rows; here it only keeps the references.</summary>
    public partial class Flow : View
    {
        readonly List<View> referenced = new List<View>();

        public Flow(Context context) : base(context)
        {
        }

        public Flow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void AddView(View view) => referenced.Add(view);
    }
}

namespace AndroidX.CardView.Widget
{
    public partial class CardView
    {
        public bool UseCompatPadding { get; set; }
        public float CardElevation { get; set; }
        public float Radius { get; set; }
        public bool PreventCornerOverlap { get; set; }

        public void SetContentPadding(int left, int top, int right, int bottom)
        {
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public partial class SwipeRefreshLayout
    {
        public virtual bool CanChildScrollUp() => false;
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public const int NoPosition = -1;

        /// <summary>The row a child view shows (rows are the children, in order).</summary>
        public int GetChildAdapterPosition(View child) => IndexOfChild(child);

        public interface IOnItemTouchListener
        {
            bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent e);
            void OnRequestDisallowInterceptTouchEvent(bool disallow);
            void OnTouchEvent(RecyclerView recyclerView, MotionEvent e);
        }

        public partial class ItemDecoration
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }

            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public abstract partial class Adapter
        {
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView)
            {
            }

            public void NotifyItemRangeInserted(int positionStart, int itemCount) => NotifyDataSetChanged();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => NotifyDataSetChanged();
        }

        public abstract partial class LayoutManager
        {
            public virtual IParcelable OnSaveInstanceState() => null;

            public virtual void OnRestoreInstanceState(IParcelable state)
            {
            }
        }
    }

    public partial class LinearLayoutManager
    {
        public void ScrollToPositionWithOffset(int position, int offset)
        {
        }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class FragmentTransaction
    {
        public const int TransitFragmentFade = 4099;

        public FragmentTransaction SetTransition(int transit) => this;
    }

    public partial class Fragment
    {
        /// <summary>A pager tells its shown page's fragment true, the page it leaves false.</summary>
        public virtual void SetMenuVisibility(bool menuVisible)
        {
        }
    }

    /// <summary>Pages that are fragments: a page's fragment is made (GetItem) when the page is first shown and kept.</summary>
    public abstract partial class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, (Fragment Fragment, FrameLayout Page)> made = new Dictionary<int, (Fragment, FrameLayout)>();

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        /// <summary>The page's fragment, made and added into a page of the pager the first time.</summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (!made.TryGetValue(position, out var page))
            {
                page = (GetItem(position), new FrameLayout(container.Context));
                made[position] = page;
                container.AddView(page.Page);
                manager.AddNow(page.Page, page.Fragment);
            }
            return page.Fragment;
        }

        internal override View PageView(int position) => made.TryGetValue(position, out var page) ? page.Page : null;

        Fragment primary;

        internal override void SetPrimaryItem(int position)
        {
            var fragment = made.TryGetValue(position, out var page) ? page.Fragment : null;
            if (fragment != primary)
            {
                primary?.SetMenuVisibility(false);
                fragment?.SetMenuVisibility(true);
                primary = fragment;
            }
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);
        internal virtual View PageView(int position) => null;

        internal virtual void SetPrimaryItem(int position)
        {
        }
    }

    /// <summary>
    /// Shows one page of its adapter at a time (made when first shown, after the caller's work, as at layout). The device
    /// swipes it with 'swipe &lt;id&gt; left|right'; its page-change listeners hear the scroll states a swipe goes through.
    /// </summary>
    public partial class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        PagerAdapter adapter;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int CurrentItem { get; private set; }
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                RemoveAllViews();
                CurrentItem = 0;
                Host.Post(ShowCurrent);
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            item = Math.Max(0, Math.Min(item, (adapter?.Count ?? 1) - 1));
            if (item == CurrentItem)
            {
                Host.Post(ShowCurrent);
                return;
            }
            Host.Post(() => MoveTo(item, false));
        }

        /// <summary>A swipe to the next (+1) or previous (-1) page; false at either end.</summary>
        public bool Swipe(int direction)
        {
            int item = CurrentItem + direction;
            if (adapter == null || item < 0 || item >= adapter.Count)
            {
                return false;
            }
            MoveTo(item, true);
            return true;
        }

        void MoveTo(int item, bool dragged)
        {
            if (dragged)
            {
                StateChanged(ScrollStateDragging);
                Scrolled(Math.Min(CurrentItem, item), 0.5f, Width / 2);
            }
            StateChanged(ScrollStateSettling);
            CurrentItem = item;
            ShowCurrent();
            foreach (var l in listeners.ToList())
            {
                l.OnPageSelected(item);
            }
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            Scrolled(item, 0, 0);
            StateChanged(ScrollStateIdle);
        }

        void Scrolled(int position, float offset, int pixels)
        {
            foreach (var l in listeners.ToList())
            {
                l.OnPageScrolled(position, offset, pixels);
            }
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(position, offset, pixels));
        }

        void StateChanged(int state)
        {
            foreach (var l in listeners.ToList())
            {
                l.OnPageScrollStateChanged(state);
            }
        }

        void ShowCurrent()
        {
            if (adapter == null || adapter.Count == 0)
            {
                return;
            }
            adapter.InstantiateItem(this, CurrentItem);
            adapter.SetPrimaryItem(CurrentItem);
            var shown = adapter.PageView(CurrentItem);
            for (int i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Visibility = GetChildAt(i) == shown ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public partial class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
                PositionOffsetPixels = positionOffsetPixels;
            }

            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}

namespace Google.Android.Material.AppBar
{
    public partial class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context)
        {
        }

        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Google.Android.Material.BottomSheet
{
    /// <summary>A sheet from the bottom of the screen: shown as a dialog.</summary>
    public partial class BottomSheetDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
    }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>A tab of the layout (&lt;TabItem android:id android:text&gt;); the tab layout turns it into a tab.</summary>
    public partial class TabItem : View
    {
        public TabItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Text = (attrs as XmlAttributes)?.Text("text") ?? "";
        }

        public string Text { get; }
    }

    /// <summary>
    /// A row of tabs; a tab's view takes taps (it carries its TabItem's id), and a tap selects the tab and tells the
    /// listeners. The first tab starts selected.
    /// </summary>
    public partial class TabLayout : LinearLayout
    {
        readonly List<Tab> tabs = new List<Tab>();
        readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int SelectedTabPosition { get; private set; }
        public int TabCount => tabs.Count;
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public void AddOnTabSelectedListener(IOnTabSelectedListener listener) => listeners.Add(listener);

        public void SetSelectedTabIndicatorColor(int color)
        {
        }

        public void SetTabTextColors(int normalColor, int selectedColor)
        {
        }

        protected internal override void OnFinishInflate()
        {
            base.OnFinishInflate();
            var items = Enumerable.Range(0, ChildCount).Select(GetChildAt).OfType<TabItem>().ToList();
            foreach (var item in items)
            {
                RemoveView(item);
                var tab = new Tab(this, tabs.Count, item.Id, item.Text);
                tabs.Add(tab);
                AddView(tab.View);
            }
        }

        void Select(Tab tab)
        {
            var old = GetTabAt(SelectedTabPosition);
            if (old == tab)
            {
                foreach (var l in listeners.ToList())
                {
                    l.OnTabReselected(tab);
                }
                return;
            }
            SelectedTabPosition = tab.Position;
            foreach (var l in listeners.ToList())
            {
                if (old != null)
                {
                    l.OnTabUnselected(old);
                }
                l.OnTabSelected(tab);
            }
        }

        public partial class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            readonly TextView text;

            internal Tab(TabLayout parent, int position, int id, string title)
            {
                this.parent = parent;
                Position = position;
                View = new TabView(parent.Context) { Id = id };
                text = new TextView(parent.Context) { Text = title };
                View.AddView(text);
                View.Click += (s, e) => Select();
            }

            public int Position { get; }
            public TabView View { get; }
            public string Text => text.Text;

            public Tab SetText(string title)
            {
                text.Text = title;
                return this;
            }

            public void Select() => parent.Select(this);
        }

        public partial class TabView : LinearLayout
        {
            public TabView(Context context) : base(context)
            {
            }
        }

        public interface IOnTabSelectedListener
        {
            void OnTabReselected(Tab tab);
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
        }
    }
}

namespace Android.Graphics
{
    /// <summary>Decodes images; here only the header callback's type is named.</summary>
    public sealed partial class ImageDecoder : Java.Lang.Object
    {
        public bool MutableRequired { get; set; }

        public sealed partial class ImageInfo : Java.Lang.Object
        {
        }

        public abstract partial class Source : Java.Lang.Object
        {
        }

        public interface IOnHeaderDecodedListener
        {
            void OnHeaderDecoded(ImageDecoder decoder, ImageInfo info, Source source);
        }
    }
}

namespace Android.Graphics
{
    public partial class Canvas
    {
        public int Save() => 1;

        public void Restore()
        {
        }

        public void Translate(float dx, float dy)
        {
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        public int PaddingTop => 0;
        public int PaddingBottom => 0;

        /// <summary>The first view of this subtree (itself first) whose Tag equals the one given.</summary>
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

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        public void Layout(int l, int t, int r, int b)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        static int lastGeneratedId = 0x00ffffff;

        /// <summary>A fresh id for a view made in code (below the range of the app's resource ids).</summary>
        public static int GenerateViewId() => Interlocked.Decrement(ref lastGeneratedId);
    }

    public partial class ViewGroup
    {
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension) => childDimension >= 0 ? View.MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly) : spec;
    }
}

namespace Android.Text.Style
{
    public partial class UnderlineSpan : CharacterStyle
    {
    }
}

namespace Android.Content
{
    public partial class Intent
    {
        public const string ActionInsert = "android.intent.action.INSERT";
    }
}

namespace Android.App
{
    public partial class Activity
    {
        /// <summary>The device runs one task.</summary>
        public int TaskId => 1;
    }
}

namespace Android.App
{
    /// <summary>A notification as posted: its title, text and what a tap on it sends.</summary>
    public partial class Notification : Java.Lang.Object
    {
        internal string Title;
        internal string Text;
        internal PendingIntent ContentIntent;
        internal bool AutoCancel;

        public partial class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetChannelId(string channelId) => this;

            public Notification Build() => notification;
        }
    }

    public partial class NotificationManager
    {
        /// <summary>Shows the notification on the device; one posted again under its id replaces it.</summary>
        public void Notify(int id, Notification notification) => Host.RunOnUi(() =>
        {
            Host.Notifications.RemoveAll(n => n.Id == id);
            Host.Notifications.Add((id, notification));
        });

        public void Cancel(int id) => Host.RunOnUi(() => Host.Notifications.RemoveAll(n => n.Id == id));
    }
}

namespace AndroidStub
{
    public static partial class Host
    {
        /// <summary>The notifications on the device, oldest first.</summary>
        public static readonly List<(int Id, Notification Notification)> Notifications = new List<(int, Notification)>();

        /// <summary>The notifications as the screen shows them.</summary>
        public static IEnumerable<string> DescribeNotifications() =>
            Notifications.Select((n, i) => $"[notification {i}] {n.Notification.Title}: {n.Notification.Text}");

        /// <summary>A tap on the n-th notification: its intent is sent (an auto-cancel one leaves the device).</summary>
        public static string TapNotification(int n)
        {
            if (n < 0 || n >= Notifications.Count)
            {
                return $"there are {Notifications.Count} notifications";
            }
            var (_, notification) = Notifications[n];
            if (notification.AutoCancel)
            {
                Notifications.RemoveAt(n);
            }
            notification.ContentIntent?.Send();
            return null;
        }

        /// <summary>The set alarms by time: when each goes off and what it sends.</summary>
        public static IEnumerable<string> DescribeAlarms() => AlarmManager.Set().Select((a, i) =>
            $"[alarm {i}] {DateTimeOffset.FromUnixTimeMilliseconds(a.At).UtcDateTime:yyyy-MM-dd HH:mm} UTC: {a.Operation.Intent.ComponentType?.Name ?? a.Operation.Intent.Action}"
            + (a.Operation.Intent.GetStringExtra("Title") is string title ? " (" + title + ")" : ""));

        /// <summary>Fires the n-th set alarm now, as if its time had come.</summary>
        public static string FireAlarm(int n) => AlarmManager.FireNow(n) ? null : $"there are {AlarmManager.Set().Count} alarms";

        /// <summary>Forgets the alarms and notifications of an earlier run (a new device).</summary>
        public static void ClearAlarmsAndNotifications()
        {
            foreach (var alarm in AlarmManager.Set())
            {
                alarm.Timer?.Dispose();
            }
            lock (AlarmManager.alarms)
            {
                AlarmManager.alarms.Clear();
            }
            Notifications.Clear();
        }

        /// <summary>
        /// A system broadcast: it reaches each of the app's receivers whose [IntentFilter] names its action, as the
        /// manifest registers them.
        /// </summary>
        public static string Broadcast(Intent intent)
        {
            var receivers = AppAssembly?.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))).ToList();
            if (receivers == null || receivers.Count == 0)
            {
                return "no receiver takes " + intent.Action;
            }
            foreach (var type in receivers)
            {
                Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, new Intent(intent)));
            }
            return null;
        }
    }
}
