// Plain stand-in of the Android platform: resources - ids from the app's generated ResourceConstant, values and layouts read from the Resources folder at run time.
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Content.Res;

namespace AndroidStub
{
    /// <summary>Maps resource ids to names (by reflection over the generated class) and reads values and layout files.</summary>
    public static partial class ResourceTable
    {
        static readonly object gate = new object();
        static Dictionary<int, (string Type, string Name)> byId;
        static Dictionary<(string Type, string Name), int> byName;
        static readonly Dictionary<string, Dictionary<string, object>> values = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// Names with no generated constant get ids counting up from here (0x7e000001, then
        /// 0x7e000002) within one run, unlike Android.
        /// </summary>
        static int nextDynamicId = 0x7e000001;

        static void Load()
        {
            if (byId != null)
            {
                return;
            }
            var ids = new Dictionary<int, (string, string)>();
            var names = new Dictionary<(string, string), int>();
            var assemblies = new List<Assembly>();
            if (Host.AppAssembly != null)
            {
                assemblies.Add(Host.AppAssembly);
            }
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            var designer = assemblies.Select(a => a.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant")).FirstOrDefault(t => t != null);
            foreach (var nested in designer?.GetNestedTypes() ?? Type.EmptyTypes)
            {
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    int id = (int)field.GetRawConstantValue();
                    ids[id] = (nested.Name, field.Name);
                    names[(nested.Name, field.Name)] = id;
                }
            }
            byName = names;
            byId = ids;
        }

        /// <summary>(type, name) of an id, e.g. ("Layout", "activity_main"); null when unknown.</summary>
        public static (string Type, string Name)? Find(int id)
        {
            lock (gate)
            {
                Load();
                return byId.TryGetValue(id, out var r) ? r : null;
            }
        }

        public static string Name(int id) => Find(id)?.Name;

        /// <summary>The id of a resource name; names not generated (e.g. platform ones) get a new id.</summary>
        public static int Id(string type, string name)
        {
            name = name.Replace('.', '_').Replace('-', '_');
            lock (gate)
            {
                Load();
                if (!byName.TryGetValue((type, name), out int id))
                {
                    id = nextDynamicId++;
                    byName[(type, name)] = id;
                    byId[id] = (type, name);
                }
                return id;
            }
        }

        /// <summary>The generated id of a name, 0 when the app has no such resource.</summary>
        public static int Generated(string type, string name)
        {
            lock (gate)
            {
                Load();
                return byName.TryGetValue((type, name.Replace('.', '_')), out int id) && (id >> 24) == 0x7f ? id : 0;
            }
        }

        /// <summary>The id a layout attribute names ("@+id/x", "@string/y", "@android:id/z"), or 0.</summary>
        public static int Reference(string value)
        {
            if (string.IsNullOrEmpty(value) || value[0] != '@' && value[0] != '?')
            {
                return 0;
            }
            var body = value.Substring(1).TrimStart('+');
            int slash = body.IndexOf('/');
            if (slash < 0)
            {
                return 0;
            }
            var kind = body.Substring(0, slash);
            kind = kind.Substring(kind.IndexOf(':') + 1);
            var name = body.Substring(slash + 1);
            if (value.Contains("android:"))
            {
                // Platform resources: the constants of Android.Resource (android.R), e.g. @android:id/text1 = Android.Resource.Id.Text1.
                var pascal = string.Concat(name.Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p.Substring(1)));
                var field = typeof(Android.Resource).GetNestedType(TypeName(kind))?.GetField(pascal);
                return field != null ? (int)field.GetRawConstantValue() : Id(TypeName(kind), "android_" + name);
            }
            return Id(TypeName(kind), name);
        }

        /// <summary>The generated class name of an aapt resource type.</summary>
        public static string TypeName(string kind) => kind switch
        {
            "anim" => "Animation",
            "animator" => "Animator",
            "attr" => "Attribute",
            "bool" => "Boolean",
            "dimen" => "Dimension",
            "string-array" or "integer-array" or "array" => "Array",
            _ => kind.Length == 0 ? kind : char.ToUpperInvariant(kind[0]) + kind.Substring(1),
        };

        public static string LayoutPath(int id)
        {
            var name = Name(id) ?? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            var path = Path.Combine(Host.ResourcesDir, "layout", name + ".xml");
            // Layout file names may differ in case from the constant (e.g. ChatLayout -> chatlayout.xml).
            return File.Exists(path) || !Directory.Exists(Path.GetDirectoryName(path)) ? path : Directory.EnumerateFiles(Path.GetDirectoryName(path)).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name + ".xml", StringComparison.OrdinalIgnoreCase)) ?? path;
        }

        /// <summary>A value from values/*.xml (values-{lang} first), references followed; null when missing.</summary>
        public static object Value(string type, string name, string lang = null)
        {
            for (int depth = 0; depth < 10; depth++)
            {
                object v = null;
                if (!string.IsNullOrEmpty(lang))
                {
                    Values(lang).TryGetValue(type + "/" + name, out v);
                }
                if (v == null)
                {
                    Values("").TryGetValue(type + "/" + name, out v);
                }
                if (v is string s && s.StartsWith("@") && s.Contains('/'))
                {
                    int id = Reference(s);
                    var target = Find(id);
                    if (target == null)
                    {
                        return s;
                    }
                    (type, name) = target.Value;
                    continue;
                }
                return v;
            }
            return null;
        }

        static Dictionary<string, object> Values(string lang)
        {
            lock (gate)
            {
                if (values.TryGetValue(lang, out var map))
                {
                    return map;
                }
                map = new Dictionary<string, object>();
                // Only the plain values folder and values-{lang} are read, so region and other
                // qualifiers that Android picks from are ignored.
                var dir = Path.Combine(Host.ResourcesDir, lang.Length == 0 ? "values" : "values-" + lang);
                if (Directory.Exists(dir))
                {
                    foreach (var file in Directory.GetFiles(dir, "*.xml"))
                    {
                        foreach (var el in XDocument.Load(file).Root?.Elements() ?? Enumerable.Empty<XElement>())
                        {
                            var name = ((string)el.Attribute("name"))?.Replace('.', '_');
                            if (name == null)
                            {
                                continue;
                            }
                            var kind = el.Name.LocalName == "item" ? (string)el.Attribute("type") ?? "item" : el.Name.LocalName;
                            var type = TypeName(kind);
                            map[type + "/" + name] = type == "Array" || type == "Plurals" || type == "Style"
                                ? el.Elements("item").Select(i => Unescape(i.Value)).ToList()
                                : Unescape(el.Value);
                        }
                    }
                }
                values[lang] = map;
                return map;
            }
        }

        /// <summary>Android string escapes: surrounding quotes, \n, \t, \', \", \@, \?, \\.</summary>
        internal static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
            {
                s = s.Substring(1, s.Length - 2);
            }
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>Java's String.format patterns (%s, %d, %1$s, %.2f) applied with .NET formatting.</summary>
        public static string Format(string pattern, object[] args)
        {
            int next = 0;
            return System.Text.RegularExpressions.Regex.Replace(pattern, @"%(?:(\d+)\$)?(?:\.(\d+))?([sdfx%])", m =>
            {
                if (m.Groups[3].Value == "%")
                {
                    return "%";
                }
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                var arg = index < args.Length ? args[index] : null;
                if (m.Groups[3].Value == "f" && arg is IFormattable f)
                {
                    return f.ToString("F" + (m.Groups[2].Success ? m.Groups[2].Value : "6"), CultureInfo.InvariantCulture);
                }
                // Java's String.format throws for a missing argument, but here an index past the
                // end gives null and prints as an empty string. %x also lands here, so 255 prints
                // as 255, not ff.
                return Convert.ToString(arg, CultureInfo.InvariantCulture);
            });
        }
    }
}

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        static Resources system;

        public Resources(Configuration configuration = null)
        {
            Configuration = configuration ?? new Configuration();
        }

        public static Resources System => system ??= new Resources();
        public Configuration Configuration { get; }
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        string Lang => Configuration.Locale?.Language;

        object Get(string type, int id)
        {
            var r = AndroidStub.ResourceTable.Find(id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return AndroidStub.ResourceTable.Value(type, r.Name, Lang) ?? throw new NotFoundException($"{type} resource {r.Name} has no value");
        }

        /// <summary>
        /// Platform strings give their constant's name instead of the device's text, so Cancel
        /// gives "Cancel" and Ok gives "OK".
        /// </summary>
        public string GetString(int id) => typeof(Android.Resource.String).GetFields().FirstOrDefault(f => (int)f.GetRawConstantValue() == id)?.Name.ToUpperInvariant() switch
        {
            "OK" => "OK",
            null => (string)Get("String", id),
            var platform => platform[0] + platform.Substring(1).ToLowerInvariant(),
        };
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => AndroidStub.ResourceTable.Format(GetString(id), formatArgs.Select(a => a?.Value).ToArray());

        public Android.Graphics.Color GetColor(int id) => GetColor(id, null);
        public Android.Graphics.Color GetColor(int id, Theme theme) => Android.Graphics.Color.ParseColor(ColorText(id));

        internal static string ColorText(int id)
        {
            // Platform colours give their constant's name in lower case (Black gives "black")
            // rather than the platform's colour value.
            var platform = typeof(Android.Resource.Color).GetFields().FirstOrDefault(f => (int)f.GetRawConstantValue() == id);
            if (platform != null)
            {
                return platform.Name.ToLowerInvariant();
            }
            var r = AndroidStub.ResourceTable.Find(id);
            if (r != null && AndroidStub.ResourceTable.Value("Color", r.Value.Name) is string s)
            {
                return s;
            }
            // A colour state list file (res/color/x.xml): its default colour is the item without a state.
            var file = r == null ? null : Path.Combine(AndroidStub.Host.ResourcesDir, "color", r.Value.Name + ".xml");
            if (file != null && File.Exists(file))
            {
                var item = global::System.Xml.Linq.XDocument.Load(file).Root.Elements().LastOrDefault();
                var value = (string)item?.Attributes().FirstOrDefault(a => a.Name.LocalName == "color");
                if (value != null)
                {
                    return value.StartsWith("@") ? ColorText(AndroidStub.ResourceTable.Reference(value)) : value;
                }
            }
            throw new NotFoundException("Color resource ID #0x" + id.ToString("x"));
        }

        public int GetDimensionPixelSize(int id) => (int)Math.Round(Dimension((string)Get("Dimension", id)));

        float Dimension(string text)
        {
            var m = global::System.Text.RegularExpressions.Regex.Match(text.Trim(), @"^(-?[\d.]+)\s*(\w*)$");
            float n = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            // Only dp, dip and sp are scaled, all by Density (2 by default), so "16sp" gives 32
            // while "12pt" stays 12. Android scales sp by the font scale and converts pt, in and
            // mm.
            return m.Groups[2].Value is "dp" or "dip" or "sp" ? n * DisplayMetrics.Density : n;
        }

        /// <summary>
        /// defPackage is ignored, and only the app's generated ids (top byte 0x7f) come back, so
        /// platform names give 0.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => AndroidStub.ResourceTable.Generated(AndroidStub.ResourceTable.TypeName(defType), name);

        /// <summary>
        /// Only locale and font scale are copied, and the metrics argument is ignored.
        /// </summary>
        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics)
        {
            Configuration.Locale = config.Locale;
            Configuration.FontScale = config.FontScale;
        }

        public partial class Theme : Java.Lang.Object
        {
        }

        public partial class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    public partial class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        public Configuration(Configuration other)
        {
            Locale = other.Locale;
            FontScale = other.FontScale;
        }

        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
        public float FontScale { get; set; } = 1f;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
        public void SetLocale(Java.Util.Locale locale) => Locale = locale;
        /// <summary>
        /// Empty here, whereas Android sets the layout direction from the locale.
        /// </summary>
        public void SetLayoutDirection(Java.Util.Locale locale)
        {
        }
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15,
    }

    public partial class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color;
        }

        public Android.Graphics.Color DefaultColor { get; }
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
    }
}

namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed metrics of one screen, whatever the device.
        /// </summary>
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
        public int WidthPixels { get; set; } = 720;
        public int HeightPixels { get; set; } = 1440;
        public int DensityDpi { get; set; } = 320;
        public float Xdpi { get; set; } = 320f;
        public float Ydpi { get; set; } = 320f;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public static partial class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => value,
        };
    }
}
