// Plain stand-in of the Android platform for the tickets, check-in, QR scan and in-app browser job:
// Android.Webkit (a web view that fetches pages of the stand-in server and keeps their title, text
// and links; downloads go to the download listener), the PDF renderer, the file and URL classes the
// browser calls, a bitmap decoder that reads BMP images (and the QR code in them), and the Play
// services barcode scanner (Android.Gms.Vision) whose camera is the device's: the device's "scan"
// command shows it a code.
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidStub;

namespace Android.Webkit
{
    public enum CacheModes
    {
        Default = -1,
        Normal = 0,
        CacheElseNetwork = 1,
        NoCache = 2,
        CacheOnly = 3,
    }

    public partial class WebSettings
    {
        public CacheModes CacheMode { get; set; }
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android) AppleWebKit/537.36 (KHTML, like Gecko) Mobile";
    }

    public interface IDownloadListener
    {
        void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    /// <summary>No cookies are kept: the pages of the stand-in server set none.</summary>
    public partial class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        public string GetCookie(string url) => null;
    }

    public static partial class URLUtil
    {
        /// <summary>The file name a download would get: Content-Disposition's filename, else the address's last segment.</summary>
        public static string GuessFileName(string url, string contentDisposition, string mimeType)
        {
            var m = Regex.Match(contentDisposition ?? "", "filename\\*?=\"?(?:UTF-8'')?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                return Uri.UnescapeDataString(m.Groups[1].Value.Trim());
            }
            var last = Android.Net.Uri.Parse(url).LastPathSegment;
            return string.IsNullOrEmpty(last) ? "downloadfile.bin" : last;
        }
    }

    /// <summary>
    /// The page a web view shows: what it loaded (an address or data), its title, its text without the
    /// markup and its links. Only pages on this machine (the stand-in server) are fetched: the device
    /// reaches no other host, so another address shows as not reachable. A response that is no page
    /// (Content-Disposition: attachment, or a type a browser does not show) goes to the download
    /// listener and the current page stays.
    /// </summary>
    public partial class WebView
    {
        IDownloadListener downloadListener;

        public string Title { get; private set; }
        /// <summary>The page's text as the user reads it, markup removed.</summary>
        public string PageText { get; private set; }
        public IReadOnlyList<(string Text, string Href)> Links { get; private set; } = new List<(string, string)>();

        public void SetDownloadListener(IDownloadListener listener) => downloadListener = listener;

        public void ClearCache(bool includeDiskFiles)
        {
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        /// <summary>What the device shows for the web view: address, title, text and links.</summary>
        public string ScreenText
        {
            get
            {
                var s = Url ?? "(blank)";
                if (!string.IsNullOrEmpty(Title))
                {
                    s += " \"" + Title + "\"";
                }
                if (!string.IsNullOrEmpty(PageText))
                {
                    s += " text: \"" + PageText + "\"";
                }
                if (Links.Count > 0)
                {
                    s += " links: " + string.Join(" ", Links.Select((l, i) => $"[{i}] \"{l.Text}\""));
                }
                return s;
            }
        }

        /// <summary>A tap on the page's n-th link: the client may take it over, else the web view goes there.</summary>
        public string TapLink(int n)
        {
            if (n < 0 || n >= Links.Count)
            {
                return $"the page has {Links.Count} links";
            }
            var href = Links[n].Href;
            if (client?.ShouldOverrideUrlLoading(this, new ResourceRequest(Android.Net.Uri.Parse(href))) != true)
            {
                LoadUrl(href);
            }
            return null;
        }

        /// <summary>Fetches what the address names: a page is kept to be shown (true), a download goes to the listener (false).</summary>
        bool Open(string url)
        {
            var page = Fetch(url);
            if (page.Download)
            {
                downloadListener?.OnDownloadStart(url, Settings.UserAgentString, page.ContentDisposition, page.MimeType, page.Length);
                return false;
            }
            Title = page.Title;
            PageText = page.Text;
            Links = page.Links;
            return true;
        }

        void ShowData(string url, string html)
        {
            var page = Page.FromHtml(html, url);
            Url = url;
            Title = page.Title;
            PageText = page.Text;
            Links = page.Links;
        }

        static Page Fetch(string url)
        {
            var uri = Android.Net.Uri.Parse(url ?? "");
            if (url?.StartsWith(AssetPrefix) == true)
            {
                return Asset(url);
            }
            if (!LocalAddress.IsLocal(uri))
            {
                return new Page { Text = "(not reachable: this device reaches only the stand-in server)" };
            }
            try
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                using var response = http.GetAsync(url).Result;
                var type = response.Content.Headers.ContentType?.MediaType ?? "text/html";
                var disposition = response.Content.Headers.ContentDisposition?.ToString();
                if (!response.IsSuccessStatusCode)
                {
                    return new Page { Title = ((int)response.StatusCode).ToString(), Text = response.ReasonPhrase };
                }
                if (disposition?.StartsWith("attachment", StringComparison.OrdinalIgnoreCase) == true
                    || !(type.StartsWith("text/") || type.StartsWith("image/") || type.Contains("json")))
                {
                    return new Page { Download = true, ContentDisposition = disposition, MimeType = type, Length = response.Content.Headers.ContentLength ?? -1 };
                }
                if (type.StartsWith("image/"))
                {
                    return new Page { Text = "(image " + type + ")" };
                }
                var body = response.Content.ReadAsStringAsync().Result;
                return type == "text/html" ? Page.FromHtml(body, url) : new Page { Text = Collapse(body) };
            }
            catch (Exception e)
            {
                return new Page { Text = "(could not load: " + (e.InnerException ?? e).Message + ")" };
            }
        }

        static string Collapse(string text) => Regex.Replace(text ?? "", "\\s+", " ").Trim();

        sealed class ResourceRequest : Java.Lang.Object, IWebResourceRequest
        {
            public ResourceRequest(Android.Net.Uri url)
            {
                Url = url;
            }

            public Android.Net.Uri Url { get; }
            public bool IsForMainFrame => true;
        }

        sealed class Page
        {
            public string Title, Text, ContentDisposition, MimeType;
            public bool Download;
            public long Length;
            public List<(string, string)> Links = new List<(string, string)>();

            public static Page FromHtml(string html, string baseUrl)
            {
                html = Regex.Replace(html ?? "", "<!--.*?-->", " ", RegexOptions.Singleline);
                var page = new Page();
                var title = Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                page.Title = title.Success ? Collapse(WebUtility.HtmlDecode(title.Groups[1].Value)) : null;
                var body = Regex.Replace(html, "<(head|script|style)[^>]*>.*?</\\1>", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                foreach (Match a in Regex.Matches(body, "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    var href = WebUtility.HtmlDecode(a.Groups[1].Value);
                    if (baseUrl != null && Uri.TryCreate(baseUrl, UriKind.Absolute, out var b) && Uri.TryCreate(b, href, out var abs))
                    {
                        href = abs.ToString();
                    }
                    page.Links.Add((Collapse(WebUtility.HtmlDecode(Regex.Replace(a.Groups[2].Value, "<[^>]+>", " "))), href));
                }
                page.Text = Collapse(WebUtility.HtmlDecode(Regex.Replace(body, "<[^>]+>", " ")));
                return page;
            }
        }
    }
}

namespace AndroidStub
{
    /// <summary>The only host this device reaches over the network: this machine (the stand-in server).</summary>
    public static class LocalAddress
    {
        public static bool IsLocal(Android.Net.Uri uri) =>
            (uri.Scheme == "http" || uri.Scheme == "https") && uri.Host is "127.0.0.1" or "localhost" or "[::1]" or "::1";
    }
}

namespace Android.Graphics
{
    /// <summary>
    /// Decodes BMP images (the format Android and the stand-in server share without a codec here); the
    /// bitmap's source tells its size, and the text of a QR code in it as the eye of a phone's user
    /// would read it with a scanner.
    /// </summary>
    public static partial class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null || length < 54 || data[offset] != 'B' || data[offset + 1] != 'M')
            {
                return null;
            }
            int width = BitConverter.ToInt32(data, offset + 18), height = BitConverter.ToInt32(data, offset + 22);
            int bits = BitConverter.ToInt16(data, offset + 28), start = BitConverter.ToInt32(data, offset + 10);
            if (width <= 0 || height == 0 || (bits != 24 && bits != 32))
            {
                return null;
            }
            bool bottomUp = height > 0;
            height = Math.Abs(height);
            int stride = (width * bits / 8 + 3) / 4 * 4;
            var luminance = new byte[width * height];
            for (int y = 0; y < height; y++)
            {
                int row = offset + start + (bottomUp ? height - 1 - y : y) * stride;
                for (int x = 0; x < width; x++)
                {
                    int p = row + x * bits / 8;
                    luminance[y * width + x] = (byte)((data[p] + data[p + 1] + data[p + 2]) / 3);
                }
            }
            var result = new ZXing.QrCode.QRCodeReader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(new ZXing.RGBLuminanceSource(luminance, width, height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8))));
            return new Bitmap { Width = width, Height = height, Source = result != null ? $"QR code \"{result.Text}\" ({width}x{height})" : $"image {width}x{height}" };
        }
    }
}

namespace Android.Gms.Vision
{
    /// <summary>A detector gets the camera's frames and hands what it finds to its processor.</summary>
    public abstract partial class Detector : Java.Lang.Object
    {
        IProcessor processor;

        public bool IsOperational => true;
        public void SetProcessor(IProcessor processor) => this.processor = processor;

        public void Release()
        {
            processor?.Release();
            processor = null;
        }

        /// <summary>What the camera sees in one frame (the device's scan command: a code's text).</summary>
        internal abstract Java.Lang.Object Detect(string seen);

        internal void Receive(string seen) => processor?.ReceiveDetections(new Detections(new SparseArray { { 0, Detect(seen) } }));

        public interface IProcessor
        {
            void ReceiveDetections(Detections detections);
            void Release();
        }

        public partial class Detections : Java.Lang.Object
        {
            internal Detections(SparseArray items)
            {
                DetectedItems = items;
            }

            public SparseArray DetectedItems { get; }
        }
    }

    /// <summary>
    /// The camera: while started it shows the device's scan command (AndroidStub.Camera.Show) to its
    /// detector, one frame per command.
    /// </summary>
    public partial class CameraSource : Java.Lang.Object
    {
        readonly Detector detector;

        CameraSource(Detector detector)
        {
            this.detector = detector;
        }

        public void Start(ISurfaceHolder holder) => AndroidStub.Camera.Running = this;

        public void Stop()
        {
            if (AndroidStub.Camera.Running == this)
            {
                AndroidStub.Camera.Running = null;
            }
        }

        public void Release() => Stop();

        internal void Show(string code) => detector.Receive(code);

        public partial class Builder : Java.Lang.Object
        {
            readonly Detector detector;

            public Builder(Context context, Detector detector)
            {
                this.detector = detector;
            }

            public Builder SetAutoFocusEnabled(bool enabled) => this;
            public Builder SetRequestedPreviewSize(int width, int height) => this;
            public CameraSource Build() => new CameraSource(detector);
        }
    }
}

namespace Android.Gms.Vision.Barcodes
{
    [Flags]
    public enum BarcodeFormat
    {
        QrCode = 256,
    }

    public partial class Barcode : Java.Lang.Object
    {
        public string RawValue { get; internal set; }
        public string DisplayValue { get; internal set; }
    }

    public partial class BarcodeDetector : Detector
    {
        internal override Java.Lang.Object Detect(string seen) => new Barcode { RawValue = seen, DisplayValue = seen };

        public partial class Builder : Java.Lang.Object
        {
            public Builder(Context context)
            {
            }

            public Builder SetBarcodeFormats(BarcodeFormat formats) => this;
            public BarcodeDetector Build() => new BarcodeDetector();
        }
    }
}

namespace AndroidStub
{
    /// <summary>The device's camera: the started camera source, if any.</summary>
    public static class Camera
    {
        internal static Android.Gms.Vision.CameraSource Running;

        public static bool IsOn => Running != null;

        /// <summary>Holds a code in front of the camera; false when no camera is on.</summary>
        public static bool Show(string code)
        {
            var camera = Running;
            camera?.Show(code);
            return camera != null;
        }
    }
}

namespace Android.Util
{
    /// <summary>Objects by int key, in key order.</summary>
    public partial class SparseArray : Java.Lang.Object, System.Collections.IEnumerable
    {
        readonly SortedDictionary<int, Java.Lang.Object> items = new SortedDictionary<int, Java.Lang.Object>();

        public int Size() => items.Count;
        public void Add(int key, Java.Lang.Object value) => items[key] = value;
        public void Put(int key, Java.Lang.Object value) => items[key] = value;
        public Java.Lang.Object Get(int key) => items.TryGetValue(key, out var v) ? v : null;
        public int KeyAt(int index) => items.Keys.ElementAt(index);
        public Java.Lang.Object ValueAt(int index) => items.Values.ElementAt(index);
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}

namespace Android.Views
{
    public interface ISurfaceHolder
    {
    }

    /// <summary>A camera preview's surface; it draws nothing here.</summary>
    public partial class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context)
        {
        }

        public SurfaceView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ISurfaceHolder Holder { get; } = new SurfaceHolder();

        sealed class SurfaceHolder : ISurfaceHolder
        {
        }
    }
}

namespace Java.IO
{
    public partial class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }
}

namespace Android.Util
{
    [Flags]
    public enum Base64Flags
    {
        Default = 0,
        NoPadding = 1,
        NoWrap = 2,
    }

    public static partial class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str.Trim());
    }
}

namespace Android.Content.PM
{
    public partial class PackageManager
    {
        public const int MatchDefaultOnly = 65536;
    }
}
