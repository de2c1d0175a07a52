// Plain stand-in of the Android platform and AndroidX for the information folders and pages: ViewPager with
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

namespace AndroidX.Fragment.App
{
    public partial class Fragment
    {
        public virtual bool UserVisibleHint { get; set; } = true;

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
            Open(url);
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


namespace Java.Lang
{
    public partial class Object
    {
        /// <summary>An array handed where a Java object is taken (a value callback's result).</summary>
        public static implicit operator Object(Object[] value) => value == null ? null : new Object(value);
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
