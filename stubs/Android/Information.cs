// Plain stand-in of the Android platform and AndroidX for the information folders and pages (issue 8): ViewPager with
// FragmentPagerAdapter (the current page is shown, pages are made when first shown; the device swipes it), the web view's
// history and clients (no page is rendered), PdfRenderer (a page of blank size), ParcelFileDescriptor, URLConnection (a
// plain HTTP GET), and the measuring and touch members of views that the list helpers override.
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStub;

namespace AndroidX.ViewPager.Widget
{
    /// <summary>Pages of a pager; the pager asks for one page at a time and tells which one is shown.</summary>
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        /// <summary>Makes the page inside the pager; returns what stands for the page.</summary>
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;

        /// <summary>The page now shown.</summary>
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        internal event Action Changed;
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>
    /// Shows one page of its adapter at a time; a page is made when it is first shown (after the caller's work, as at
    /// layout). A change of page (SetCurrentItem, or the device's swipe) is reported as a selection and a settled scroll.
    /// </summary>
    public partial class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        readonly Dictionary<int, (View View, Java.Lang.Object Item)> pages = new Dictionary<int, (View, Java.Lang.Object)>();
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        PagerAdapter adapter;
        int current;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        public int CurrentItem
        {
            get => current;
            set => SetCurrentItem(value, false);
        }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                pages.Clear();
                RemoveAllViews();
                current = 0;
                Host.Post(ShowCurrent);
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

        /// <summary>Moves to a page, kept within the pages there are.</summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            int target = Math.Max(0, Math.Min(item, (adapter?.Count ?? 1) - 1));
            bool changed = adapter != null && target != current;
            current = target;
            Host.Post(() =>
            {
                ShowCurrent();
                if (changed)
                {
                    foreach (var l in listeners.ToList())
                    {
                        l.OnPageSelected(target);
                    }
                    PageSelected?.Invoke(this, new PageSelectedEventArgs(target));
                }
                foreach (var l in listeners.ToList())
                {
                    l.OnPageScrolled(target, 0, 0);
                    l.OnPageScrollStateChanged(ScrollStateIdle);
                }
                PageScrolled?.Invoke(this, new PageScrolledEventArgs(target, 0, 0));
                PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(ScrollStateIdle));
            });
        }

        void ShowCurrent()
        {
            if (adapter == null || adapter.Count == 0)
            {
                return;
            }
            int page = current;
            if (!pages.ContainsKey(page))
            {
                int before = ChildCount;
                var item = adapter.InstantiateItem(this, page);
                pages[page] = (item as View ?? (ChildCount > before ? GetChildAt(ChildCount - 1) : null), item);
            }
            adapter.SetPrimaryItem(this, page, pages[page].Item);
            foreach (var p in pages.Where(p => p.Value.View != null))
            {
                p.Value.View.Visibility = p.Key == page ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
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

        public partial class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state)
            {
                State = state;
            }

            public int State { get; }
        }
    }
}

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// Pages that are fragments, kept while the pager lives: a page is a frame into which its fragment is added when
    /// it is first shown; the shown page's fragment is the one with a visible menu and UserVisibleHint.
    /// </summary>
    public abstract partial class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        readonly FragmentManager manager;
        Fragment primary;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        protected FragmentPagerAdapter(FragmentManager fm, int behavior) : this(fm)
        {
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            fragment.SetMenuVisibility(false);
            fragment.UserVisibleHint = false;
            var frame = new FrameLayout(container.Context);
            container.AddView(frame);
            manager.AddNow(frame, fragment);
            return fragment;
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = @object as Fragment;
            if (fragment == primary)
            {
                return;
            }
            if (primary != null)
            {
                primary.SetMenuVisibility(false);
                primary.UserVisibleHint = false;
            }
            fragment?.SetMenuVisibility(true);
            if (fragment != null)
            {
                fragment.UserVisibleHint = true;
            }
            primary = fragment;
        }
    }

    public partial class Fragment
    {
        public bool IsMenuVisible { get; private set; } = true;

        public virtual bool UserVisibleHint { get; set; } = true;

        public virtual void SetMenuVisibility(bool menuVisible) => IsMenuVisible = menuVisible;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>Asks for permissions; the device grants them, and the answer comes to this fragment.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Android.Content.PM.Permission.Granted).ToArray()));
    }
}

namespace Android.Webkit
{
    public partial class WebSettings : Java.Lang.Object
    {
        public bool AllowFileAccess { get; set; }
        PluginState plugins;
        public bool SupportZoom() => true;
        public void SetAppCacheEnabled(bool flag)
        {
        }

        public void SetPluginState(PluginState state) => plugins = state;
        public PluginState GetPluginState() => plugins;

        public enum PluginState
        {
            On = 0,
            OnDemand = 1,
            Off = 2,
        }
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public partial class PermissionRequest : Java.Lang.Object
    {
    }

    /// <summary>The web view's page chrome; file choosers and permission requests come from pages, and no page runs here.</summary>
    public partial class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public virtual void OnPermissionRequest(PermissionRequest request)
        {
        }

        public abstract partial class FileChooserParams : Java.Lang.Object
        {
            public abstract string[] GetAcceptTypes();
        }
    }

    /// <summary>The web view keeps the addresses it went to as its history; going back or on shows that page again.</summary>
    public partial class WebView
    {
        readonly List<string> history = new List<string>();
        int at = -1;

        public bool CanGoBack() => at > 0;
        public bool CanGoForward() => at < history.Count - 1;

        public void GoBack()
        {
            if (CanGoBack())
            {
                Show(history[--at]);
            }
        }

        public void GoForward()
        {
            if (CanGoForward())
            {
                Show(history[++at]);
            }
        }

        public void Reload()
        {
            if (at >= 0)
            {
                Show(history[at]);
            }
        }

        public void StopLoading()
        {
        }

        public bool ZoomIn() => true;
        public bool ZoomOut() => true;

        partial void Went(string url)
        {
            history.RemoveRange(at + 1, history.Count - at - 1);
            history.Add(url);
            at = history.Count - 1;
        }

        void Show(string url)
        {
            Url = url;
            client?.OnPageStarted(this, url, null);
            client?.OnPageFinished(this, url);
        }
    }
}

namespace Android.Graphics
{
    public partial class Matrix : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode
    {
        ForDisplay = 1,
        ForPrint = 2,
    }

    /// <summary>Opens a PDF file's pages; a page has a blank A4 size and renders nothing.</summary>
    public partial class PdfRenderer : Java.Lang.Object
    {
        public PdfRenderer(Android.OS.ParcelFileDescriptor input)
        {
        }

        public int PageCount => 1;
        public Page OpenPage(int index) => new Page();

        public void Close()
        {
        }

        public partial class Page : Java.Lang.Object
        {
            public int Width => 595;
            public int Height => 842;

            public void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode)
            {
            }

            public void Close()
            {
            }
        }
    }
}

namespace Android.OS
{
    [Flags]
    public enum ParcelFileMode
    {
        ReadOnly = 268435456,
    }

    /// <summary>An open file, as handed to renderers.</summary>
    public partial class ParcelFileDescriptor : Java.Lang.Object
    {
        ParcelFileDescriptor(Java.IO.File file)
        {
            File = file;
        }

        public Java.IO.File File { get; }

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode) =>
            file.Exists() ? new ParcelFileDescriptor(file) : throw new Java.IO.FileNotFoundException(file.Path);

        public void Close()
        {
        }
    }
}

namespace Java.Net
{
    public partial class URL : Java.Lang.Object
    {
        readonly string spec;

        public URL(string spec)
        {
            this.spec = spec;
        }

        public URLConnection OpenConnection() => new URLConnection(spec);
        public override string ToString() => spec;
    }

    /// <summary>A plain HTTP GET of the address; its body is the input stream.</summary>
    public partial class URLConnection : Java.Lang.Object
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string spec;

        internal URLConnection(string spec)
        {
            this.spec = spec;
        }

        public Stream InputStream { get; private set; }

        public async Task ConnectAsync()
        {
            try
            {
                var response = await http.GetAsync(spec);
                response.EnsureSuccessStatusCode();
                InputStream = new MemoryStream(await response.Content.ReadAsByteArrayAsync());
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException or InvalidOperationException)
            {
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}

namespace Java.IO
{
    public partial class File
    {
        public static readonly string Separator = "/";

        public void DeleteOnExit()
        {
        }
    }

    /// <summary>Writes a file of the device.</summary>
    public partial class FileOutputStream : Java.Lang.Object
    {
        readonly FileStream stream;

        public FileOutputStream(File file)
        {
            stream = new FileStream(file.Path, FileMode.Create);
        }

        public Task WriteAsync(byte[] buffer) => stream.WriteAsync(buffer, 0, buffer.Length);
        public void Close() => stream.Dispose();
    }
}

namespace Android.Views
{
    public enum MeasureSpecMode
    {
        Unspecified = 0,
        AtMost = -2147483648,
        Exactly = 1073741824,
    }

    public partial class View
    {
        /// <summary>Nothing is measured on the device; a view's measure is only asked by its own overrides.</summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public static partial class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
        }
    }
}

namespace Java.Util
{
    public partial class Date : Java.Lang.Object
    {
        public Date()
        {
            Value = DateTime.Now;
        }

        internal DateTime Value { get; }
    }
}

namespace Java.Text
{
    /// <summary>Java date patterns for the letters the app uses (y, M, d, H, m, s).</summary>
    public partial class SimpleDateFormat : Java.Lang.Object
    {
        readonly string pattern;

        public SimpleDateFormat(string pattern)
        {
            this.pattern = pattern;
        }

        public string Format(Java.Util.Date date) => date.Value.ToString(pattern, System.Globalization.CultureInfo.InvariantCulture);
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
}

namespace Java.Lang
{
    public partial class Object
    {
        /// <summary>An array handed where a Java object is taken (a value callback's result).</summary>
        public static implicit operator Object(Object[] value) => value == null ? null : new Object(value);
    }
}

namespace Android.OS
{
    public interface IParcelable
    {
    }
}

namespace Android.Net
{
    public partial class Uri : Android.OS.IParcelable
    {
        public static Uri FromFile(Java.IO.File file) => Parse("file://" + file.AbsolutePath);
    }
}

namespace Android.Content
{
    public partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    /// <summary>Picked items of a content picker's result.</summary>
    public partial class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item>();

        public ClipData(Android.Net.Uri[] uris)
        {
            items.AddRange(uris.Select(u => new Item(u)));
        }

        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];

        public partial class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }

    public partial class Intent : Android.OS.IParcelable
    {
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";

        public ClipData ClipData { get; set; }

        public Intent PutExtra(string name, Android.OS.IParcelable value) => Put(name, value);
        public Intent PutExtra(string name, Android.OS.IParcelable[] value) => Put(name, value);

        /// <summary>
        /// The app that would take the intent: one of this app's screens, else one of the phone's own apps (a browser for
        /// web links, a viewer for typed files, mail, dialler, maps, the store, share targets, pickers and the camera).
        /// Other schemes (another company's meeting app, say) have no app on this phone.
        /// </summary>
        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm)
        {
            var own = Host.FindActivity(this);
            if (own != null)
            {
                return new ComponentName(Host.AppAssembly?.GetName().Name, own.FullName);
            }
            string scheme = Data?.Scheme?.ToLowerInvariant();
            bool phone = Action switch
            {
                ActionView => Type != null || scheme is "http" or "https" or "file" or "content" or "mailto" or "tel" or "geo" or "market",
                ActionSend or ActionSendto or ActionDial or ActionChooser or ActionGetContent or ActionPick => true,
                Android.Provider.MediaStore.ActionImageCapture or Android.Provider.MediaStore.ActionVideoCapture => true,
                _ => false,
            };
            return phone ? new ComponentName("phone", Action) : null;
        }
    }
}

namespace Android.Provider
{
    public static partial class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Java.IO
{
    public partial class File
    {
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            var path = System.IO.Path.Combine(directory.Path, prefix + Guid.NewGuid().ToString("N").Substring(0, 8) + (suffix ?? ".tmp"));
            System.IO.File.WriteAllBytes(path, Array.Empty<byte>());
            return new File(path);
        }
    }
}

namespace Android.Content
{
    public partial class Context
    {
        /// <summary>The app's cache folder: a folder of the device's data folder.</summary>
        public Java.IO.File CacheDir
        {
            get
            {
                var dir = System.IO.Path.Combine(Host.DataDir, "cache");
                System.IO.Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }
    }
}

namespace Android.Graphics
{
    public partial class Bitmap
    {
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap { Width = width, Height = height };

        /// <summary>Writes the image; nothing is drawn here, so the file holds only the image's size.</summary>
        public async Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
        {
            var bytes = System.Text.Encoding.ASCII.GetBytes($"{format} {Width}x{Height}");
            await stream.WriteAsync(bytes, 0, bytes.Length);
            return true;
        }

        public sealed partial class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }

        public sealed partial class CompressFormat : Java.Lang.Object
        {
            readonly string name;

            CompressFormat(string name)
            {
                this.name = name;
            }

            public static readonly CompressFormat Jpeg = new CompressFormat("JPEG");
            public static readonly CompressFormat Png = new CompressFormat("PNG");
            public static readonly CompressFormat Webp = new CompressFormat("WEBP");
            public override string ToString() => name;
        }
    }
}

namespace Bumptech.Glide
{
    public partial class RequestManager
    {
        public RequestBuilder Load(Java.IO.File file) => new RequestBuilder().Load(file?.Path);
    }

    public partial class RequestBuilder
    {
        public RequestBuilder DontAnimate() => this;
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        public int CompoundDrawablePadding { get; set; }
        /// <summary>The drawables beside the text: left, top, right, bottom.</summary>
        public Android.Graphics.Drawables.Drawable[] CompoundDrawables { get; private set; } = new Android.Graphics.Drawables.Drawable[4];

        public void SetCompoundDrawablesWithIntrinsicBounds(Android.Graphics.Drawables.Drawable left, Android.Graphics.Drawables.Drawable top, Android.Graphics.Drawables.Drawable right, Android.Graphics.Drawables.Drawable bottom) =>
            CompoundDrawables = new[] { left, top, right, bottom };
    }
}

namespace Android.Views
{
    public partial class View
    {
        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
    }
}

namespace Android.App
{
    public partial class AlertDialog
    {
        public const int ThemeHoloLight = 3;
    }
}

namespace AndroidX.AppCompat.App
{
    /// <summary>The support library's alert dialog: the platform's one.</summary>
    public partial class AlertDialog : Android.App.AlertDialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }

        public new partial class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context)
            {
            }
        }
    }
}

namespace Android.Util
{
    public static partial class Log
    {
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, args.Length == 0 ? format : format + " " + string.Join(" ", args));
    }
}
