// Plain stand-in of the Android platform parts the own-profile job calls: a support-library dialog shown
// through the activity's platform fragment manager, the web view's navigation request, Java's date format, the media
// store (a folder of the device's data folder; a picture is the bytes of its file), content queries and MSAL's
// browser-tab activity.
using Android.App;
using Android.Content;
using Android.Views;
using AndroidStub;

namespace AndroidStub.App
{
    public partial class FragmentManager
    {
        internal Activity Owner => activity;
    }
}

namespace AndroidX.Fragment.App
{
    public partial class DialogFragment
    {
        /// <summary>Shown by the activity whose platform fragment manager is given, as a support-library dialog.</summary>
        public void Show(AndroidStub.App.FragmentManager manager, string tag) => Show(((FragmentActivity)manager.Owner).SupportFragmentManager, tag);
    }
}


namespace Microsoft.Identity.Client
{
    /// <summary>MSAL's Android activity that receives the browser's redirect.</summary>
    public partial class BrowserTabActivity : Android.App.Activity
    {
    }
}


namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int GetColumnIndexOrThrow(string columnName);
        bool MoveToFirst();
        string GetString(int columnIndex);
    }
}

namespace Android.Content
{
    public partial class Intent
    {
        public Intent PutExtra(string name, Android.Net.Uri value) => Put(name, value);

        /// <summary>An address handed over in the extras (the file a camera or crop app writes to).</summary>
        public Android.Net.Uri GetUriExtra(string name) => extras?.Get<Android.Net.Uri>(name);

    }

    public partial class Context
    {
        /// <summary>The app's cache folder on shared storage: a folder of the device's data folder.</summary>
        public Java.IO.File ExternalCacheDir
        {
            get
            {
                var dir = System.IO.Path.Combine(Host.DataDir, "external", "cache");
                System.IO.Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }

        public void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags)
        {
        }
    }

    /// <summary>Column values of a new media record.</summary>
    public partial class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void Put(string key, string value) => Values[key] = value;
    }

    /// <summary>The media store is a folder of the device's data folder; its records are files.</summary>
    public partial class ContentResolver
    {
        public Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            values.Values.TryGetValue(Android.Provider.MediaStore.MediaColumns.RelativePath, out var folder);
            values.Values.TryGetValue(Android.Provider.MediaStore.MediaColumns.DisplayName, out var name);
            var dir = System.IO.Path.Combine(Host.DataDir, "sdcard", folder ?? "");
            System.IO.Directory.CreateDirectory(dir);
            return Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.Combine(dir, (name ?? "image") + ".jpg")));
        }

        public System.IO.Stream OpenOutputStream(Android.Net.Uri uri) => System.IO.File.Create(uri.Path);
    }
}

namespace Android.Content.PM
{
    public partial class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }

    public partial class ResolveInfo
    {
        public ActivityInfo ActivityInfo { get; set; } = new ActivityInfo();
    }
}

namespace Android.App
{
    public partial class Activity
    {
        /// <summary>A query of the media store; its records have no columns here, so no cursor is given.</summary>
        public Android.Database.ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
    }
}



namespace Android.Provider
{
    public static partial class MediaStore
    {
        public static partial class MediaColumns
        {
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string RelativePath = "relative_path";
        }

        public static partial class Images
        {
            public static partial class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");

                public static Android.Graphics.Bitmap GetBitmap(Android.Content.ContentResolver resolver, Android.Net.Uri uri) =>
                    Android.Graphics.BitmapFactory.DecodeFile(uri.Path);

                /// <summary>Saves the picture in the device's Pictures folder and returns its address.</summary>
                public static string InsertImage(Android.Content.ContentResolver resolver, Android.Graphics.Bitmap source, string title, string description)
                {
                    var values = new Android.Content.ContentValues();
                    values.Put(MediaColumns.DisplayName, title);
                    values.Put(MediaColumns.RelativePath, Android.OS.Environment.DirectoryPictures);
                    var uri = resolver.Insert(ExternalContentUri, values);
                    using (var stream = resolver.OpenOutputStream(uri))
                    {
                        source.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, stream);
                    }
                    return uri.ToString();
                }
            }
        }
    }
}

namespace Android.Graphics
{
    /// <summary>A picture is the bytes of its file; decoding and encoding keep them as they are.</summary>
    public partial class Bitmap
    {
        public byte[] Bytes { get; set; } = System.Array.Empty<byte>();

        public bool Compress(CompressFormat format, int quality, System.IO.Stream stream)
        {
            stream.Write(Bytes, 0, Bytes.Length);
            return true;
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter) =>
            new Bitmap { Bytes = source.Bytes, Source = source.Source, Width = width, Height = height };
    }

    public static partial class BitmapFactory
    {
        public static Bitmap DecodeStream(System.IO.Stream stream)
        {
            using var copy = new System.IO.MemoryStream();
            stream.CopyTo(copy);
            return new Bitmap { Bytes = copy.ToArray(), Source = (stream as System.IO.FileStream)?.Name };
        }

        public static Bitmap DecodeFile(string pathName) =>
            System.IO.File.Exists(pathName) ? new Bitmap { Bytes = System.IO.File.ReadAllBytes(pathName), Source = pathName } : null;
    }

    public partial class Matrix : Java.Lang.Object
    {
        public bool PostRotate(float degrees) => true;
    }

    /// <summary>Decodes a picture from a file address.</summary>
    public sealed partial class ImageDecoder
    {
        sealed class FileSource : Source
        {
            internal string Path;
        }

        public static Source CreateSource(Android.Content.ContentResolver cr, Android.Net.Uri uri) => new FileSource { Path = uri.Path };

        public static Bitmap DecodeBitmap(Source src, IOnHeaderDecodedListener listener)
        {
            listener?.OnHeaderDecoded(new ImageDecoder(), new ImageInfo(), src);
            var path = (src as FileSource)?.Path;
            return BitmapFactory.DecodeFile(path) ?? throw new System.IO.IOException("Unable to decode " + path);
        }
    }
}

namespace AndroidX.ExifInterface.Media
{
    /// <summary>No picture here carries an orientation tag: each reads as the default.</summary>
    public partial class ExifInterface
    {
        public ExifInterface(System.IO.Stream inputStream)
        {
        }

        public ExifInterface(string filename)
        {
        }

        public int GetAttributeInt(string tag, int defaultValue) => defaultValue;
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        TextFlagCapSentences = 16384,
        TextFlagMultiLine = 131072,
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        public Android.Text.InputTypes InputType { get; set; }
    }

    public enum SpinnerMode
    {
        Dialog = 0,
        Dropdown = 1,
    }

    public partial class Spinner
    {
        public Spinner(Context context, SpinnerMode mode) : this(context)
        {
        }

        public void SetGravity(GravityFlags gravity)
        {
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        public int MinimumHeight { get; private set; }

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static partial class ResourcesCompat
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) =>
            new Android.Graphics.Drawables.Drawable { Source = "@drawable/" + AndroidStub.ResourceTable.Name(id) };
    }
}

namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Layout
        {
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}

namespace Java.IO
{
    public partial class File
    {
        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child))
        {
        }
    }
}

namespace Bumptech.Glide
{
    public partial class RequestManager
    {
        public RequestBuilder Load(Android.Graphics.Bitmap bitmap) => new RequestBuilder().Load(bitmap?.Source ?? "(picture)");
    }
}

namespace AndroidStub
{
    /// <summary>An intent started for a result that another app (camera, gallery, crop) took; the device answers it.</summary>
    public sealed record PendingResult(Intent Intent, Android.App.Activity Caller, int RequestCode);

    public static partial class Host
    {
        public static PendingResult Pending;

        /// <summary>The other app closes with this result: it goes to the screen that started it.</summary>
        public static void Answer(Android.App.Result result, Intent data)
        {
            var pending = Pending;
            Pending = null;
            if (pending != null && Activities.Contains(pending.Caller))
            {
                pending.Caller.PerformActivityResult(pending.RequestCode, result, data);
                Post(ResumeTop);
            }
        }
    }
}

namespace AndroidStub
{
    /// <summary>A browser sign-in (WebAuthenticator) waiting for the device: its page, and what to do with the address the
    /// sign-in service sends the browser to at the end (null: the browser was closed).</summary>
    public sealed record PendingSignIn(string Url, Action<string> Complete);

    public static partial class Host
    {
        public static PendingSignIn SignIn;
    }
}

namespace Android.Webkit
{
    public partial class WebView
    {
        sealed class NavigationRequest : Java.Lang.Object, IWebResourceRequest
        {
            public NavigationRequest(string url)
            {
                Url = Android.Net.Uri.Parse(url);
            }

            public Android.Net.Uri Url { get; }
            public bool IsForMainFrame => true;
        }

        /// <summary>The page goes to another address (a link or a redirect): the client may take it over, else the view
        /// loads it.</summary>
        public void Navigate(string url)
        {
            if (client?.ShouldOverrideUrlLoading(this, new NavigationRequest(url)) != true && client?.ShouldOverrideUrlLoading(this, url) != true)
            {
                LoadUrl(url);
            }
        }
    }
}
