// Plain stand-in of the Android platform: the Java base types (Java.Lang, Java.Util) the bound Android types rest on.
using System.Globalization;

namespace Java.Lang
{
    public partial class Object : IDisposable, Android.Runtime.IJavaObject
    {
        readonly object boxed;

        public Object()
        {
        }

        Object(object value)
        {
            boxed = value;
        }

        /// <summary>The wrapped .NET value of a converted string/number, else the object itself.</summary>
        internal object Value => boxed ?? this;
        /// <summary>
        /// Always zero in this stub, unlike Xamarin.Android, where a live bound object's Handle is
        /// its JNI reference.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose()
        {
        }

        public override string ToString() => boxed != null ? Convert.ToString(boxed, CultureInfo.InvariantCulture) : base.ToString();

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(long value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static implicit operator Object(double value) => new Object(value);
        public static implicit operator Object(float value) => new Object(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => Convert.ToInt32(value.Value, CultureInfo.InvariantCulture);
        public static explicit operator long(Object value) => Convert.ToInt64(value.Value, CultureInfo.InvariantCulture);
        public static explicit operator bool(Object value) => Convert.ToBoolean(value.Value, CultureInfo.InvariantCulture);
        public static explicit operator double(Object value) => Convert.ToDouble(value.Value, CultureInfo.InvariantCulture);
    }

    public partial class Exception : System.Exception
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public partial class IllegalAccessException : Exception
    {
        public IllegalAccessException(string message) : base(message)
        {
        }
    }

    public partial class NoSuchMethodException : Exception
    {
        public NoSuchMethodException(string message) : base(message)
        {
        }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
    }

    public sealed partial class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value ?? "";
        }

        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
        public override string ToString() => value;
    }

    /// <summary>java.lang.Class for a .NET type (Class.FromType(typeof(X))).</summary>
    public sealed partial class Class : Object
    {
        Class(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }
        public static Class FromType(Type type) => new Class(type);

        /// <summary>A public method by its Java (camelCase) or .NET name.</summary>
        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            // This stub matches the name ignoring case and checks only the parameter count, then
            // falls back to a property getter, unlike Java's getMethod, which needs the exact name
            // and the parameter types.
            var m = Type.GetMethods().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase) && x.GetParameters().Length == parameterTypes.Length)
                ?? Type.GetProperty(name.StartsWith("get") ? name.Substring(3) : name)?.GetMethod
                ?? throw new NoSuchMethodException(name);
            return new Reflect.Method(m);
        }
    }

    public interface IRunnable
    {
        void Run();
    }

}

namespace Java.Lang.Reflect
{
    public partial class InvocationTargetException : Java.Lang.Exception
    {
    }

    public sealed partial class Method : Java.Lang.Object
    {
        readonly System.Reflection.MethodInfo method;

        internal Method(System.Reflection.MethodInfo method)
        {
            this.method = method;
        }

        /// <summary>
        /// A throwing target surfaces here as .NET's TargetInvocationException, not as Java's
        /// InvocationTargetException.
        /// </summary>
        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args) => method.Invoke(obj, args.Select(a => a?.Value).ToArray()) switch
        {
            null => null,
            Java.Lang.Object o => o,
            string s => s,
            int i => i,
            long l => l,
            bool b => b,
            double d => d,
            var v => v.ToString(),
        };
    }
}

namespace Java.IO
{
    public partial class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child))
        {
        }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public bool Mkdirs()
        {
            // Always reports true in this stub, unlike Java, where mkdirs returns false when the
            // directory already existed.
            Directory.CreateDirectory(Path);
            return true;
        }

        public bool Delete()
        {
            // Only files are deleted here; Java's delete also removes an empty directory.
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }
            return false;
        }

        public override string ToString() => Path;
    }
}

namespace Java.Util
{
    public partial class Locale : Java.Lang.Object
    {
        static Locale current;

        public Locale(string language, string country = "")
        {
            Language = (language ?? "").ToLowerInvariant();
            Country = (country ?? "").ToUpperInvariant();
        }

        public static Locale Default
        {
            get
            {
                if (current == null)
                {
                    var culture = CultureInfo.CurrentCulture;
                    var lang = culture.TwoLetterISOLanguageName;
                    current = lang == "iv" ? new Locale("en", "US") : new Locale(lang, culture.Name.Contains('-') ? culture.Name.Split('-')[1] : "");
                }
                return current;
            }
            set => current = value;
        }

        public string Language { get; }
        public string Country { get; }
        public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;
    }
}
