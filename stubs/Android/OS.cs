// Plain stand-in of the Android platform: Android.OS (bundles, handlers on the device's UI thread, build info), Android.Net (uris, connectivity) and Android.Util.Log.
using AndroidStub;

namespace Android.OS
{
    public partial class BaseBundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map;

        public BaseBundle()
        {
            map = new Dictionary<string, object>();
        }

        public BaseBundle(BaseBundle other)
        {
            map = new Dictionary<string, object>(other.map);
        }

        internal void Put(string key, object value) => map[key] = value;
        internal T Value<T>(string key, T defaultValue) => map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        internal T Get<T>(string key) => Value(key, default(T));

        public bool IsEmpty => map.Count == 0;
        public bool ContainsKey(string key) => map.ContainsKey(key);
        public ICollection<string> KeySet() => map.Keys.ToList();

        public Java.Lang.Object Get(string key) => map.TryGetValue(key, out var v) ? v switch
        {
            null => null,
            Java.Lang.Object o => o,
            string s => s,
            int i => i,
            long l => l,
            bool b => b,
            double d => d,
            float f => f,
            _ => v.ToString(),
        } : null;

        public void PutString(string key, string value) => Put(key, value);
        public string GetString(string key) => Value<string>(key, null);
        public string GetString(string key, string defaultValue) => Value(key, defaultValue);
        public void PutInt(string key, int value) => Put(key, value);
        public int GetInt(string key) => Value(key, 0);
        public int GetInt(string key, int defaultValue) => Value(key, defaultValue);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public bool GetBoolean(string key) => Value(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Value(key, defaultValue);
        public void PutDouble(string key, double value) => Put(key, value);
        public double GetDouble(string key) => Value(key, 0d);
        public double GetDouble(string key, double defaultValue) => Value(key, defaultValue);
        public void PutAll(BaseBundle bundle)
        {
            foreach (var p in bundle.map)
            {
                map[p.Key] = p.Value;
            }
        }
    }

    public sealed partial class Bundle : BaseBundle
    {
        public Bundle()
        {
        }

        public Bundle(Bundle b) : base(b)
        {
        }
    }

    public static partial class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryPictures = "Pictures";
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(Host.DataDir, "sdcard", type));
    }

    public interface IBinder
    {
    }

    public partial class Binder : Java.Lang.Object, IBinder
    {
    }

    public sealed partial class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => Host.Device == null || Host.Device.IsUiThread ? MainLooper : null;
    }

    /// <summary>Posts work to the device's UI thread; removed callbacks are skipped when their time comes.</summary>
    public partial class Handler : Java.Lang.Object
    {
        readonly Dictionary<object, List<object>> pending = new Dictionary<object, List<object>>();

        public Handler()
        {
        }

        /// <summary>
        /// The looper is ignored: posts from this handler always run on the device's UI thread,
        /// whereas Android runs them on the thread of the looper passed in.
        /// </summary>
        public Handler(Looper looper)
        {
        }

        public bool Post(Action action) => PostDelayed(action, 0);
        public bool Post(Java.Lang.IRunnable r) => Schedule(r, r.Run, 0);
        public bool PostDelayed(Action action, long delayMillis) => Schedule(action, action, delayMillis);
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => Schedule(r, r.Run, delayMillis);

        bool Schedule(object key, Action action, long delayMillis)
        {
            var token = new object();
            lock (pending)
            {
                if (!pending.TryGetValue(key, out var tokens))
                {
                    pending[key] = tokens = new List<object>();
                }
                tokens.Add(token);
            }
            Host.Post(() =>
            {
                lock (pending)
                {
                    if (!pending.TryGetValue(key, out var tokens) || !tokens.Remove(token))
                    {
                        return;
                    }
                    if (tokens.Count == 0)
                    {
                        pending.Remove(key);
                    }
                }
                action();
            }, delayMillis);
            // Always true here; Android returns false when the looper is quitting.
            return true;
        }

        public void RemoveCallbacks(Action action) => Remove(action);
        public void RemoveCallbacks(Java.Lang.IRunnable r) => Remove(r);

        void Remove(object key)
        {
            lock (pending)
            {
                pending.Remove(key);
            }
        }
    }

    public enum BuildVersionCodes
    {
        Honeycomb = 11,
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
        U = 34,
        UpsideDownCake = 34,
        VanillaIceCream = 35,
    }

    public static partial class Build
    {
        public static string Manufacturer => "Stand-in";
        public static string Model => "Device";
        public static string Brand => "Stand-in";

        public static partial class VERSION
        {
            /// <summary>
            /// A fixed answer (API 34, release 14) on every run, where Android reports the device's
            /// own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.U;
            public static string Release => "14";
        }
    }
}

namespace Android.Net
{
    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
        Ethernet = 3,
    }

    public partial class Network : Java.Lang.Object
    {
    }

    public partial class NetworkCapabilities : Java.Lang.Object
    {
        /// <summary>
        /// Only Wi-Fi is reported, whatever the network; Android answers for the network's actual
        /// transports.
        /// </summary>
        public bool HasTransport(TransportType transportType) => transportType == TransportType.Wifi;
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => Host.Online;
    }

    /// <summary>The device is on Wi-Fi unless started offline.</summary>
    public partial class ConnectivityManager : Java.Lang.Object
    {
        public Network ActiveNetwork => Host.Online ? new Network() : null;
        public NetworkInfo ActiveNetworkInfo => Host.Online ? new NetworkInfo() : null;
        /// <summary>
        /// Any non-null network gets capabilities here; Android gives null for a network it does
        /// not know.
        /// </summary>
        public NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities();
    }

    /// <summary>scheme:[//authority]path[?query][#fragment], parsed as android.net.Uri does.</summary>
    public partial class Uri : Java.Lang.Object
    {
        static readonly System.Text.RegularExpressions.Regex Shape = new System.Text.RegularExpressions.Regex(@"^(?:([a-zA-Z][a-zA-Z0-9+.\-]*):)?(?://([^/?#]*))?([^?#]*)(?:\?([^#]*))?(?:#(.*))?$");
        readonly string text;

        Uri(string text)
        {
            this.text = text;
            var m = Shape.Match(text);
            Scheme = m.Groups[1].Success ? m.Groups[1].Value : null;
            Authority = m.Groups[2].Success ? m.Groups[2].Value : null;
            Path = Decode(m.Groups[3].Value, false);
            // Query, fragment and authority are kept encoded here, unlike Android's getQuery,
            // getFragment and getAuthority, which return them decoded; only the path and the query
            // parameters are decoded.
            Query = m.Groups[4].Success ? m.Groups[4].Value : null;
            Fragment = m.Groups[5].Success ? m.Groups[5].Value : null;
            var host = Authority;
            if (host != null)
            {
                host = host.Substring(host.IndexOf('@') + 1);
                host = host.Contains(':') ? host.Substring(0, host.LastIndexOf(':')) : host;
            }
            Host = host;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment != null ? "#" + fragment : ""));

        public string Scheme { get; }
        public string Authority { get; }
        public string Host { get; }
        public string Path { get; }
        public string Query { get; }
        public string Fragment { get; }
        public IList<string> PathSegments => (Path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
        public string LastPathSegment => PathSegments.LastOrDefault();

        IEnumerable<(string Key, string Value)> Parameters => (Query ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2)).Select(p => (Decode(p[0], true), p.Length > 1 ? Decode(p[1], true) : ""));

        public ICollection<string> QueryParameterNames => Parameters.Select(p => p.Key).Distinct().ToList();
        public string GetQueryParameter(string key) => Parameters.Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault();

        static string Decode(string s, bool plusIsSpace) => System.Uri.UnescapeDataString(plusIsSpace ? s.Replace('+', ' ') : s);
        public override string ToString() => text;
    }
}

namespace Android.Util
{
    /// <summary>Logcat: written to the error stream.</summary>
    public static partial class Log
    {
        static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine($"{level}/{tag}: {msg}");
            // Always 0, where Android's Log methods return the number of bytes written.
            return 0;
        }

        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }
}
