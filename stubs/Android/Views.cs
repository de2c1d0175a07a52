// Plain stand-in of the Android platform: Android.Views - the view tree, windows, the layout inflater that builds views from the app's layout XML, and key events.
using System.Reflection;
using Android.Views;
using Binder = Android.OS.Binder;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Insets = Android.Graphics.Insets;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidStub;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public interface IViewParent
    {
    }

    public partial class View : Java.Lang.Object
    {
        IOnClickListener clickListener;
        ViewTreeObserver observer;
        bool enabled = true;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (attrs is XmlAttributes x)
            {
                Id = x.Reference("id");
                Visibility = x["visibility"] switch
                {
                    "gone" => ViewStates.Gone,
                    "invisible" => ViewStates.Invisible,
                    _ => ViewStates.Visible,
                };
                Enabled = x["enabled"] != "false";
                // Android leaves LayoutParameters null in the view constructor and sets them from
                // the parent's generateLayoutParams when the view is added; this stub always sets
                // MarginLayoutParams here, and a missing layout_width or layout_height gives
                // WrapContent where Android's inflater throws.
                LayoutParameters = new ViewGroup.MarginLayoutParams(LayoutSize(x["layout_width"], context), LayoutSize(x["layout_height"], context));
                ContentDescription = x.Text("contentDescription");
                var background = x["background"];
                if (background != null)
                {
                    Background = background.StartsWith("#") || background.StartsWith("@color/") || background.StartsWith("@android:color/")
                        ? new ColorDrawable(background.StartsWith("#") ? Color.ParseColor(background) : Context.Resources.GetColor(ResourceTable.Reference(background)))
                        : Drawable.FromReference(background);
                }
            }
        }

        /// <summary>A layout_width / layout_height: match_parent, wrap_content or a size in pixels.</summary>
        static int LayoutSize(string value, Context context) => value switch
        {
            null or "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            _ => (int)TypedValue.ApplyDimension(value.EndsWith("px") ? ComplexUnitType.Px : ComplexUnitType.Dip,
                float.TryParse(System.Text.RegularExpressions.Regex.Match(value, @"-?[\d.]+").Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n) ? n : 0,
                context.Resources.DisplayMetrics),
        };

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        public Context Context { get; }
        public virtual int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get => enabled; set => enabled = value; }
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public float Alpha { get; set; } = 1f;
        public string ContentDescription { get; set; }
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        /// <summary>
        /// Position and size are always 0 in this stub, since no measure or layout pass runs; on
        /// Android they hold the results of the last layout.
        /// </summary>
        public int Left => 0;
        public int Top => 0;
        public int Right => 0;
        public int Bottom => 0;
        public int Width => 0;
        public int Height => 0;
        public int MeasuredWidth => 0;
        public int MeasuredHeight => 0;

        public View RootView
        {
            get
            {
                View v = this;
                while (v.Parent is View p)
                {
                    v = p;
                }
                return v;
            }
        }

        public IBinder WindowToken => RootView.token ??= new Binder();
        Binder token;

        /// <summary>
        /// Android's IsShown also returns false when the topmost view is not attached to a window;
        /// this stub returns true for a detached tree whose views are all Visible.
        /// </summary>
        public bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.Parent as View)
                {
                    if (v.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public ViewTreeObserver ViewTreeObserver => RootView.observer ??= new ViewTreeObserver();

        /// <summary>Whether a tap does something (a click handler or listener is set).</summary>
        public bool HasOnClickListeners => click != null || clickListener != null;

        EventHandler click;
        public event EventHandler Click
        {
            add => click += value;
            remove => click -= value;
        }

        /// <summary>
        /// Android's SetOnClickListener also makes the view clickable; this stub leaves Clickable
        /// unchanged.
        /// </summary>
        public void SetOnClickListener(IOnClickListener l) => clickListener = l;

        public virtual bool PerformClick()
        {
            bool handled = HasOnClickListeners;
            clickListener?.OnClick(this);
            click?.Invoke(this, EventArgs.Empty);
            return handled;
        }

        public T FindViewById<T>(int id) where T : View
        {
            var view = FindViewTraversal(id);
            if (view == null || view is T)
            {
                return (T)view;
            }
            throw new InvalidCastException($"View {ResourceTable.Name(id)} is a {view.GetType().Name} (from its layout), not a {typeof(T).Name}");
        }

        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public StatusBarVisibility SystemUiVisibility { get; set; }
        /// <summary>
        /// On Android, RootWindowInsets is null for a detached view and the insets listener runs
        /// when insets are dispatched; here RootWindowInsets is never null and the listener runs at
        /// once with empty insets.
        /// </summary>
        public WindowInsets RootWindowInsets => new WindowInsets();
        public void SetOnApplyWindowInsetsListener(IOnApplyWindowInsetsListener listener) => listener?.OnApplyWindowInsets(this, new WindowInsets());

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = new Drawable { Source = "@" + ResourceTable.Name(resid) };

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void ScrollTo(int x, int y)
        {
        }

        /// <summary>
        /// RequestFocus always returns true here, while Android returns false for a view that is
        /// not focusable or not visible.
        /// </summary>
        public bool RequestFocus() => true;
        public void ClearFocus()
        {
        }

        public void Invalidate()
        {
        }

        public void RequestLayout()
        {
        }

        public bool Post(Action action)
        {
            Host.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Host.Post(action, delayMillis);
            return true;
        }

        protected internal virtual void OnFinishInflate()
        {
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnApplyWindowInsetsListener
        {
            WindowInsets OnApplyWindowInsets(View v, WindowInsets insets);
        }
    }

    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LowProfile = 1,
        HideNavigation = 2,
        Fullscreen = 4,
        LayoutStable = 256,
        LayoutHideNavigation = 512,
        LayoutFullscreen = 1024,
        Immersive = 2048,
        ImmersiveSticky = 4096,
        LightStatusBar = 8192,
    }

    /// <summary>The device has no system bars: every inset is zero.</summary>
    public partial class WindowInsets : Java.Lang.Object
    {
        public Insets GetInsets(int typeMask) => new Insets();

        public static partial class Type
        {
            public static int StatusBars() => 1;
            public static int NavigationBars() => 2;
            public static int SystemGestures() => 16;
        }
    }

    public partial class Display : Java.Lang.Object
    {
        public void GetSize(Point outSize) => GetRealSize(outSize);

        public void GetRealSize(Point outSize)
        {
            var m = Android.Content.Res.Resources.System.DisplayMetrics;
            outSize.X = m.WidthPixels;
            outSize.Y = m.HeightPixels;
        }

        /// <summary>
        /// Only width, height and density are copied here, whereas Android fills every field of the
        /// metrics.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var m = Android.Content.Res.Resources.System.DisplayMetrics;
            (outMetrics.WidthPixels, outMetrics.HeightPixels, outMetrics.Density) = (m.WidthPixels, m.HeightPixels, m.Density);
        }
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public GravityFlags Gravity { get; set; }
        public float DimAmount { get; set; }
        public WindowManagerFlags Flags { get; set; }

        /// <summary>
        /// Android's CopyFrom copies all fields and returns a bit mask of the fields that changed;
        /// this copies five fields and always returns 0.
        /// </summary>
        public int CopyFrom(WindowManagerLayoutParams o)
        {
            (Width, Height, Gravity, DimAmount, Flags) = (o.Width, o.Height, o.Gravity, o.DimAmount, o.Flags);
            return 0;
        }
    }

    public partial class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);
        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child, index);
        }

        /// <summary>
        /// For a child without LayoutParameters, Android's AddView supplies the group's default
        /// params; it also throws when the index is above ChildCount. This stub keeps null params
        /// and appends when the index is out of range.
        /// </summary>
        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.Parent = this;
            children.Insert(index < 0 || index > children.Count ? children.Count : index, child);
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public void RemoveViewAt(int index) => RemoveView(GetChildAt(index));

        public virtual void RemoveAllViews()
        {
            foreach (var child in children)
            {
                child.Parent = null;
            }
            children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id)
            {
                return this;
            }
            foreach (var child in children.ToArray())
            {
                var v = child.FindViewTraversal(id);
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                (LeftMargin, TopMargin, RightMargin, BottomMargin) = (left, top, right, bottom);
            }
        }
    }

    public sealed partial class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> layoutListeners = new List<IOnGlobalLayoutListener>();

        public event EventHandler GlobalLayout;
        public bool IsAlive => true;
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => layoutListeners.Add(listener);
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => layoutListeners.Remove(listener);

        /// <summary>A layout pass of the window happened.</summary>
        internal void DispatchOnGlobalLayout()
        {
            foreach (var l in layoutListeners.ToArray())
            {
                l.OnGlobalLayout();
            }
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
        ActionBar = 8,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        LayoutNoLimits = 0x200,
        Fullscreen = 0x400,
        Secure = 0x2000,
        TranslucentStatus = 0x4000000,
        TranslucentNavigation = 0x8000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        Start = 8388611,
        End = 8388613,
    }

    /// <summary>The window of an activity or dialog: a decor view holding the content frame.</summary>
    public partial class Window : Java.Lang.Object
    {
        readonly FrameLayout content;

        internal Window(Context context)
        {
            Context = context;
            var decor = new FrameLayout(context);
            content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(content);
            DecorView = decor;
        }

        public Context Context { get; }
        public View DecorView { get; }
        public WindowManagerFlags Flags { get; private set; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public void SetContentView(int layoutResID)
        {
            content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, content, true);
        }

        public void SetContentView(View view)
        {
            content.RemoveAllViews();
            content.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);
        /// <summary>
        /// Android's AddFlags, ClearFlags and SetFlags change Attributes.Flags; this stub keeps
        /// Flags apart from Attributes. Likewise SetLayout and SetGravity below leave Attributes
        /// unchanged, where Android updates its width, height and gravity.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void SetStatusBarColor(Color color)
        {
        }

        public void SetNavigationBarColor(Color color)
        {
        }

        public void SetSoftInputMode(SoftInput mode)
        {
        }

        public void SetLayout(int width, int height)
        {
        }

        public void SetGravity(GravityFlags gravity)
        {
        }

        public void SetBackgroundDrawable(Drawable drawable)
        {
        }

        public void SetBackgroundDrawableResource(int resId)
        {
        }
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
        protected LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(Context, resource, root, attachToRoot);
    }

    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    public enum Keycode
    {
        Back = 4,
        Del = 67,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }
}

namespace AndroidStub
{
    sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    /// <summary>The device has no soft keyboard: text is typed with the device's 'type' command.</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
        public bool IsActive => false;
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }
}

namespace Android
{
    /// <summary>Platform resource ids (android.R).</summary>
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int List = 0x0102000a;
            public const int Message = 0x0102000b;
            public const int Content = 0x01020002;
            public const int Text1 = 0x01020014;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
        }

        public sealed partial class String
        {
            public const int Cancel = 0x01040000;
            public const int No = 0x01040009;
            public const int Ok = 0x0104000a;
            public const int Yes = 0x01040013;
        }

        public sealed partial class Attribute
        {
            public const int ProgressBarStyle = 0x01010077;
        }

        public sealed partial class Style
        {
            public const int ThemeNoTitleBarFullscreen = 0x0103000a;
        }

        public sealed partial class Color
        {
            public const int White = 0x0106000b;
            public const int Black = 0x0106000c;
            public const int Transparent = 0x0106000d;
        }
    }
}

namespace AndroidStub
{
    /// <summary>The attributes of a layout element, read by local name ("text" for android:text).</summary>
    public sealed partial class XmlAttributes : Java.Lang.Object, IAttributeSet
    {
        readonly XAttribute[] attributes;

        internal XmlAttributes(XElement element, Context context)
        {
            attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
            Context = context;
        }

        Context Context { get; }
        public string this[string name] => (string)attributes.FirstOrDefault(a => a.Name.LocalName == name);
        public int AttributeCount => attributes.Length;
        public string GetAttributeName(int index) => attributes[index].Name.LocalName;
        public string GetAttributeValue(int index) => attributes[index].Value;
        /// <summary>
        /// Android's attribute set matches the namespace URI; this one ignores it and reads by
        /// local name only.
        /// </summary>
        public string GetAttributeValue(string namespaceUri, string name) => this[name];

        /// <summary>The id an attribute names, 0 when absent.</summary>
        public int Reference(string name) => ResourceTable.Reference(this[name]);

        /// <summary>An attribute as text: a literal, or the string it references.</summary>
        public string Text(string name)
        {
            var value = this[name];
            if (value == null || !value.StartsWith("@string/") && !value.StartsWith("@android:string/"))
            {
                return value == null ? null : ResourceTable.Unescape(value);
            }
            try
            {
                return Context.Resources.GetString(ResourceTable.Reference(value));
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                return value;
            }
        }
    }

    /// <summary>Builds view trees from the app's layout files (Resources/layout/*.xml).</summary>
    static class Inflater
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, XDocument> layouts = new Dictionary<string, XDocument>();

        public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
        {
            var path = ResourceTable.LayoutPath(resource);
            XDocument doc;
            lock (layouts)
            {
                if (!layouts.TryGetValue(path, out doc))
                {
                    layouts[path] = doc = XDocument.Load(path);
                }
            }
            var el = doc.Root;
            if (el.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new Android.Views.InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                AddChildren(context, el, root);
                return root;
            }
            var view = Create(context, el);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        static View Create(Context context, XElement el)
        {
            var attrs = new XmlAttributes(el, context);
            if (el.Name.LocalName == "include")
            {
                // Android's include also applies the include tag's layout_width, layout_height and
                // other layout_ attributes; only id and visibility are applied here.
                var included = Inflate(context, attrs.Reference("layout"), null, false);
                if (attrs["id"] != null)
                {
                    included.Id = attrs.Reference("id");
                }
                if (attrs["visibility"] != null)
                {
                    included.Visibility = attrs["visibility"] == "gone" ? ViewStates.Gone : attrs["visibility"] == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                }
                return included;
            }
            var tag = el.Name.LocalName == "view" ? attrs["class"] : el.Name.LocalName;
            var type = ViewType(tag, el.HasElements);
            var view = Construct(type, context, attrs);
            if (view is ViewGroup group)
            {
                AddChildren(context, el, group);
            }
            view.OnFinishInflate();
            return view;
        }

        static void AddChildren(Context context, XElement parent, ViewGroup group)
        {
            foreach (var child in parent.Elements())
            {
                // Android applies requestFocus and tag elements to their parent view; they are
                // skipped here.
                if (child.Name.LocalName is "requestFocus" or "tag")
                {
                    continue;
                }
                if (child.Name.LocalName == "include" && IsMerge(context, child))
                {
                    Inflate(context, new XmlAttributes(child, context).Reference("layout"), group, true);
                    continue;
                }
                var view = Create(context, child);
                view.LayoutParameters = group.ChildParams(view.LayoutParameters);
                group.AddView(view);
            }
        }

        static bool IsMerge(Context context, XElement include)
        {
            var path = ResourceTable.LayoutPath(new XmlAttributes(include, context).Reference("layout"));
            return XDocument.Load(path).Root.Name.LocalName == "merge";
        }

        static View Construct(Type type, Context context, XmlAttributes attrs)
        {
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (ctor != null)
            {
                return (View)ctor.Invoke(new object[] { context, attrs });
            }
            ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet), typeof(int) });
            if (ctor != null)
            {
                return (View)ctor.Invoke(new object[] { context, attrs, 0 });
            }
            return (View)Activator.CreateInstance(type, context);
        }

        /// <summary>
        /// The class of a layout tag: a platform widget by simple name, else a class whose full name matches the
        /// Java name ignoring case (androidx.core.widget.NestedScrollView, com.google.android.material...), else a
        /// stand-in of the same kind judged by the name.
        /// </summary>
        static Type ViewType(string tag, bool hasChildren)
        {
            lock (types)
            {
                if (types.Count == 0)
                {
                    foreach (var assembly in new[] { typeof(View).Assembly, Host.AppAssembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null).Distinct())
                    {
                        Type[] all;
                        try
                        {
                            all = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            all = e.Types.Where(t => t != null).ToArray();
                        }
                        foreach (var t in all.Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.FullName != null))
                        {
                            types.TryAdd(t.FullName, t);
                            if (t.Namespace is "Android.Widget" or "Android.Views" or "Android.Webkit")
                            {
                                types.TryAdd(t.Name, t);
                            }
                        }
                    }
                }
                if (types.TryGetValue(tag, out var type) || tag.StartsWith("com.") && types.TryGetValue(tag.Substring(4), out type))
                {
                    return type;
                }
                var simple = tag.Substring(tag.LastIndexOf('.') + 1);
                type = types.Values.FirstOrDefault(t => t.Name.Equals(simple, StringComparison.OrdinalIgnoreCase))
                    ?? new[] { typeof(EditText), typeof(TextView), typeof(CheckBox), typeof(Button), typeof(ImageView), typeof(ProgressBar), typeof(ScrollView) }
                        .FirstOrDefault(t => simple.EndsWith(t.Name, StringComparison.OrdinalIgnoreCase))
                    ?? (hasChildren || simple.EndsWith("Layout") ? typeof(FrameLayout) : typeof(View));
                Console.Error.WriteLine($"W/LayoutInflater: no class for <{tag}>, using {type.Name}");
                types[tag] = type;
                return type;
            }
        }
    }
}
