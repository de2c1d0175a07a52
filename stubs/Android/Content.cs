// Plain stand-in of the Android platform: Android.Content - contexts, intents and shared preferences kept in a file of the device's data folder.
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using AndroidStub;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768,
    }

    public partial class Context : Java.Lang.Object
    {
        public const string AccessibilityService = "accessibility";
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string DownloadService = "download";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string WindowService = "window";

        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        public virtual Resources Resources => Resources.System;
        public virtual Context ApplicationContext => Application.Context;
        public virtual string PackageName => Host.AppAssembly?.GetName().Name.ToLowerInvariant() ?? "app";
        public virtual Resources.Theme Theme { get; } = new Resources.Theme();
        public PackageManager PackageManager => new PackageManager(PackageName);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        /// <summary>
        /// The mode argument is ignored here, so every name gives the same shared, app-private
        /// store; on Android a world-readable or world-writeable mode throws a SecurityException
        /// from Android 7 on.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => FilePreferences.Get(name);
        public virtual void StartActivity(Intent intent) => Host.StartActivity(intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        /// <summary>
        /// Every permission is reported as granted here, while Android answers Granted or Denied
        /// from the permissions the app actually holds.
        /// </summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;
        public virtual Permission CheckCallingOrSelfPermission(string permission) => Permission.Granted;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
            {
                return Android.Views.LayoutInflater.From(this);
            }
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        ConnectivityService => new Android.Net.ConnectivityManager(),
                        InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                        NotificationService => new NotificationManager(),
                        AccessibilityService => new Android.Views.Accessibility.AccessibilityManager(),
                        AlarmService => new AlarmManager(),
                        DownloadService => new DownloadManager(),
                        WindowService => new AndroidStub.WindowManager(),
                        ActivityService => new ActivityManager(),
                        AppOpsService => new AppOpsManager(),
                        _ => null,
                    };
                    services[name] = service;
                }
                return service;
            }
        }

        /// <summary>A context whose resources use the given configuration (e.g. another locale).</summary>
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) =>
            new ConfigurationContext(this, new Resources(new Configuration(overrideConfiguration)));

        sealed class ConfigurationContext : ContextWrapper
        {
            readonly Resources resources;

            public ConfigurationContext(Context baseContext, Resources resources) : base(baseContext)
            {
                this.resources = resources;
            }

            public override Resources Resources => resources;
        }
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext)
        {
            BaseContext = baseContext;
        }

        public Context BaseContext { get; private set; }

        protected internal virtual void AttachBaseContext(Context @base) => BaseContext = @base;

        public override Resources Resources => BaseContext?.Resources ?? base.Resources;
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        FromBackground = 0x4,
        RequireNonBrowser = 0x400,
        ClearTask = 0x8000,
        NoAnimation = 0x10000,
        ReorderToFront = 0x20000,
        ExcludeFromRecents = 0x800000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionTimeSet = "android.intent.action.TIME_SET";
        public const string ActionTimezoneChanged = "android.intent.action.TIMEZONE_CHANGED";
        public const string ActionTimeTick = "android.intent.action.TIME_TICK";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraStream = "android.intent.extra.STREAM";

        Android.OS.Bundle extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        /// <summary>
        /// The context is ignored and only the type is kept, whereas Android builds a component
        /// name from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Flags = o.Flags;
            ComponentType = o.ComponentType;
            ClassName = o.ClassName;
            Categories = new List<string>(o.Categories);
            extras = o.extras == null ? null : new Android.OS.Bundle(o.extras);
        }

        /// <summary>The activity class the intent names (the component), if explicit.</summary>
        public Type ComponentType { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ICollection<string> Categories { get; private set; } = new List<string>();
        public Android.OS.Bundle Extras => extras == null ? null : new Android.OS.Bundle(extras);

        Android.OS.Bundle Bundle => extras ??= new Android.OS.Bundle();
        Intent Put(string name, object value)
        {
            Bundle.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, byte value) => Put(name, value);
        // Java's byte is signed in the bindings; it is read back with GetByteExtra.
        public Intent PutExtra(string name, sbyte value) => Put(name, (byte)value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutExtras(Android.OS.Bundle bundle)
        {
            Bundle.PutAll(bundle);
            return this;
        }

        public Intent PutExtras(Intent src) => src.extras == null ? this : PutExtras(src.extras);
        public bool HasExtra(string name) => extras?.ContainsKey(name) == true;
        public string GetStringExtra(string name) => extras?.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
        public byte GetByteExtra(string name, byte defaultValue) => extras?.Get<byte?>(name) ?? defaultValue;

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        /// <summary>The component by class name: one of the app's activities, else a class of another app.</summary>
        public Intent SetClassName(string packageName, string className)
        {
            ClassName = className;
            ComponentType = Host.AppAssembly?.GetTypes().FirstOrDefault(t => t.FullName == className || t.Name == className.Substring(className.LastIndexOf('.') + 1) && typeof(Activity).IsAssignableFrom(t));
            return this;
        }

        internal string ClassName { get; private set; }

        /// <summary>Same action, data, type, component and categories (extras do not count), as Intent.filterEquals.</summary>
        public bool FilterEquals(Intent other) => other != null && Action == other.Action && Data?.ToString() == other.Data?.ToString()
            && Type == other.Type && ComponentType == other.ComponentType && ClassName == other.ClassName && Categories.SequenceEqual(other.Categories);

        public Intent SetClass(Context packageContext, Type type)
        {
            ComponentType = type;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public override string ToString() => "Intent {"
            + (Action != null ? " act=" + Action : "")
            + (Data != null ? " dat=" + Data : "")
            + (Type != null ? " typ=" + Type : "")
            + (ComponentType != null ? " cmp=" + ComponentType.Name : ClassName != null ? " cmp=" + ClassName : "")
            + (GetStringExtra(ExtraText) is string text ? " text=\"" + text + "\"" : "")
            + (extras?.Get<Intent>(ExtraIntent) is Intent target ? " of " + target : extras != null && !extras.IsEmpty ? " (has extras)" : "") + " }";
    }

    public partial class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        bool Contains(string key);
        IDictionary<string, object> All { get; }
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        bool GetBoolean(string key, bool defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }
}

namespace Android.Preferences
{
    public static partial class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", Android.Content.FileCreationMode.Private);
    }
}

namespace Android.Views
{
    public partial class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper(Android.Content.Context baseContext) : base(baseContext)
        {
        }
    }
}

namespace AndroidStub
{
    /// <summary>SharedPreferences kept as JSON in {data folder}/shared_prefs/{name}.json.</summary>
    sealed class FilePreferences : Java.Lang.Object, Android.Content.ISharedPreferences
    {
        static readonly Dictionary<string, FilePreferences> open = new Dictionary<string, FilePreferences>();
        readonly string file;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        FilePreferences(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                {
                    map[p.Key] = p.Value.ValueKind switch
                    {
                        JsonValueKind.String => p.Value.GetString(),
                        JsonValueKind.True => true,
                        JsonValueKind.False => false,
                        _ => p.Value.TryGetInt64(out long l) ? l : p.Value.GetDouble(),
                    };
                }
            }
        }

        public static FilePreferences Get(string name)
        {
            var file = Path.Combine(Host.DataDir, "shared_prefs", name + ".json");
            lock (open)
            {
                if (!open.TryGetValue(file, out var prefs))
                {
                    open[file] = prefs = new FilePreferences(file);
                }
                return prefs;
            }
        }

        T Read<T>(string key, T defValue, Func<object, T> convert)
        {
            lock (map)
            {
                return map.TryGetValue(key, out var v) && v != null ? convert(v) : defValue;
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (map)
                {
                    return new Dictionary<string, object>(map);
                }
            }
        }

        public bool Contains(string key) => Read(key, false, _ => true);
        public string GetString(string key, string defValue) => Read(key, defValue, v => (string)v);
        public int GetInt(string key, int defValue) => Read(key, defValue, Convert.ToInt32);
        public long GetLong(string key, long defValue) => Read(key, defValue, Convert.ToInt64);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue, v => (bool)v);
        public Android.Content.ISharedPreferencesEditor Edit() => new Editor(this);

        void Save(List<Action<Dictionary<string, object>>> changes)
        {
            lock (map)
            {
                changes.ForEach(c => c(map));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonSerializer.Serialize(map));
            }
        }

        sealed class Editor : Java.Lang.Object, Android.Content.ISharedPreferencesEditor
        {
            readonly FilePreferences prefs;
            readonly List<Action<Dictionary<string, object>>> changes = new List<Action<Dictionary<string, object>>>();

            public Editor(FilePreferences prefs)
            {
                this.prefs = prefs;
            }

            Android.Content.ISharedPreferencesEditor Put(string key, object value)
            {
                changes.Add(m => m[key] = value);
                return this;
            }

            public Android.Content.ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            /// <summary>
            /// Ints are stored as longs, so GetLong can read a key written with PutInt here;
            /// Android throws a ClassCastException for that.
            /// </summary>
            public Android.Content.ISharedPreferencesEditor PutInt(string key, int value) => Put(key, (long)value);
            public Android.Content.ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public Android.Content.ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public Android.Content.ISharedPreferencesEditor Remove(string key)
            {
                changes.Add(m => m.Remove(key));
                return this;
            }

            public Android.Content.ISharedPreferencesEditor Clear()
            {
                changes.Insert(0, m => m.Clear());
                return this;
            }

            /// <summary>
            /// A failed write throws here instead of returning false as Android does; the result is
            /// otherwise always true.
            /// </summary>
            public bool Commit()
            {
                prefs.Save(changes);
                changes.Clear();
                return true;
            }

            /// <summary>
            /// Apply writes the file at once on the calling thread here, while Android updates
            /// memory at once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    public enum PackageInfoFlags
    {
        Activities = 1,
        MatchDefaultOnly = 65536,
    }

    public partial class ResolveInfo : Java.Lang.Object
    {
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    /// <summary>The device has this app installed and no other.</summary>
    public partial class PackageManager : Java.Lang.Object
    {
        readonly string packageName;

        internal PackageManager(string packageName)
        {
            this.packageName = packageName;
        }

        /// <summary>
        /// Only this app's activities can match here, and any match gives one empty ResolveInfo
        /// with no activity details, unlike Android, which searches every installed app and fills
        /// the result in.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Android.Content.Intent intent, PackageInfoFlags flags) =>
            Host.FindActivity(intent) != null ? new List<ResolveInfo> { new ResolveInfo() } : new List<ResolveInfo>();

        public PackageInfo GetPackageInfo(string name, PackageInfoFlags flags)
        {
            if (name != packageName)
            {
                throw new NameNotFoundException(name);
            }
            var version = Host.AppAssembly?.GetName().Version ?? new Version(1, 0);
            // The version comes from the app's assembly rather than a manifest, so 2.3.4 gives
            // VersionName "2.3.4" and VersionCode 2*10000 + 3*100 + 4 = 20304.
            return new PackageInfo { PackageName = name, VersionName = version.ToString(3), VersionCode = version.Major * 10000 + version.Minor * 100 + Math.Max(0, version.Build) };
        }

        public Android.Content.Intent GetLaunchIntentForPackage(string name) =>
            name == packageName && Host.AppAssembly != null ? new Android.Content.Intent { ComponentType = Host.MainLauncher(Host.AppAssembly) } : null;

        public partial class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
