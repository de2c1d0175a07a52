// Plain stand-in of the Android platform for the image gallery, video, live streams and virtual meetings:
// the video view and media player (the device's player: it shows what it plays, its kind and its state; nothing is
// decoded), the media controller, gesture detection (no touches reach this device, it taps by id), picture-in-picture
// (the player leaves the screen for a small window the device names; `pip` brings it back, `pip close` closes it),
// the app-ops check (picture-in-picture is allowed), receivers registered at run time (a broadcast reaches those whose
// filter names its action), and the platform dialog fragment.
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidStub;

namespace Android.Media
{
    /// <summary>The player behind a video view: it is prepared when given an address, then started, paused or stopped.</summary>
    public partial class MediaPlayer : Java.Lang.Object
    {
        internal Android.Widget.VideoView View;

        /// <summary>No frame is decoded here, so the size stays unknown (0).</summary>
        public int VideoWidth => 0;
        public int VideoHeight => 0;
        public bool IsPlaying => View?.IsPlaying == true;

        public void Start() => View?.Start();
        public void Pause() => View?.Pause();
        public void Stop() => View?.StopPlayback();
        /// <summary>The size stays unknown here, so the listener is never called.</summary>
        public void SetOnVideoSizeChangedListener(IOnVideoSizeChangedListener listener) { }

        public interface IOnPreparedListener
        {
            void OnPrepared(MediaPlayer mp);
        }

        public interface IOnCompletionListener
        {
            void OnCompletion(MediaPlayer mp);
        }

        public interface IOnVideoSizeChangedListener
        {
            void OnVideoSizeChanged(MediaPlayer mp, int width, int height);
        }
    }

    /// <summary>No frame is decoded here: a video has no thumbnail.</summary>
    public static partial class ThumbnailUtils
    {
        public static Android.Graphics.Bitmap CreateVideoThumbnail(string filePath, Android.Provider.ThumbnailKind kind) => null;
    }
}

namespace Android.Provider
{
    public enum ThumbnailKind
    {
        MiniKind = 1,
        FullScreenKind = 2,
        MicroKind = 3,
    }
}

namespace Android.Widget
{
    /// <summary>
    /// The device's video player: given an address it prepares (the prepared listener hears it on the next turn of
    /// the UI thread) and then plays what it was told to; the screen shows its state, kind and address.
    /// </summary>
    public partial class VideoView : SurfaceView, MediaController.IMediaPlayerControl
    {
        public VideoView(Context context) : base(context)
        {
        }

        public VideoView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        Android.Media.MediaPlayer.IOnPreparedListener prepared;
        Android.Media.MediaPlayer.IOnCompletionListener completion;
        MediaController controller;
        int version;

        /// <summary>What the player has: stopped (nothing or stopped), preparing, playing or paused.</summary>
        public string State { get; private set; } = "stopped";
        public Android.Net.Uri VideoUri { get; private set; }
        public bool IsPlaying => State == "playing";
        public event EventHandler Prepared;

        public void SetOnPreparedListener(Android.Media.MediaPlayer.IOnPreparedListener listener) => prepared = listener;
        public void SetOnCompletionListener(Android.Media.MediaPlayer.IOnCompletionListener listener) => completion = listener;
        public void SetMediaController(MediaController controller) => this.controller = controller;

        public void SetZOrderOnTop(bool onTop)
        {
        }

        public void SetVideoURI(Android.Net.Uri uri)
        {
            VideoUri = uri;
            if (uri == null)
            {
                State = "stopped";
                return;
            }
            State = "preparing";
            int mine = ++version;
            Host.Post(() =>
            {
                if (mine != version || State != "preparing")
                {
                    return;
                }
                State = "prepared";
                var mp = new Android.Media.MediaPlayer { View = this };
                prepared?.OnPrepared(mp);
                Prepared?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Start()
        {
            if (VideoUri != null)
            {
                State = "playing";
            }
        }

        public void Pause()
        {
            if (State == "playing")
            {
                State = "paused";
            }
        }

        /// <summary>The video is opened again from its address: prepared anew (the prepared listener hears it).</summary>
        public void Resume()
        {
            if (VideoUri != null)
            {
                SetVideoURI(VideoUri);
            }
        }

        public void StopPlayback()
        {
            version++;
            State = "stopped";
        }

        public bool CanPause() => State == "playing" || State == "paused";

        /// <summary>The kind of what it plays, told by its address: an HLS live stream (.m3u8) or a video.</summary>
        public string Kind => VideoUri?.ToString().Contains(".m3u8", StringComparison.OrdinalIgnoreCase) == true ? "HLS stream" : "video";

        /// <summary>What the device shows for the player.</summary>
        public string ScreenText => VideoUri == null ? "(no video)" : State + " " + Kind + " " + VideoUri;
    }

    /// <summary>The player's controls; they are not drawn here.</summary>
    public partial class MediaController : FrameLayout
    {
        public MediaController(Context context) : base(context)
        {
        }

        public MediaController(Context context, bool useFastForward) : base(context)
        {
        }

        public bool IsShowing { get; private set; }

        public virtual void Show() => IsShowing = true;
        public virtual void Hide() => IsShowing = false;

        public void SetMediaPlayer(IMediaPlayerControl player)
        {
        }

        public void SetAnchorView(View view)
        {
        }

        public interface IMediaPlayerControl
        {
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        public virtual bool DispatchKeyEvent(KeyEvent e) => false;
        public void SetFitsSystemWindows(bool fitSystemWindows)
        {
        }
    }

    /// <summary>Reads gestures from touches; no touch reaches this device (it taps by id), so none is read.</summary>
    public partial class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener listener;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
        }

        public bool OnTouchEvent(MotionEvent e) => false;

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            bool OnSingleTapUp(MotionEvent e);
        }

        public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
        }
    }
}

namespace Android.Views
{
    public partial class WindowManagerLayoutParams
    {
        public int WindowAnimations { get; set; }
    }
}

namespace Android.Util
{
    public partial class Rational : Java.Lang.Object
    {
        public Rational(int numerator, int denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public int Numerator { get; }
        public int Denominator { get; }
    }
}

namespace Android.OS
{
    public static partial class Process
    {
        public static int MyUid() => 10001;
    }
}

namespace Android.App
{
    public enum DialogFragmentStyle
    {
        Normal = 0,
        NoTitle = 1,
        NoFrame = 2,
        NoInput = 3,
    }

    public partial class PictureInPictureParams : Java.Lang.Object
    {
        public Android.Util.Rational AspectRatio { get; private set; }

        public partial class Builder : Java.Lang.Object
        {
            Android.Util.Rational ratio;

            public Builder SetAspectRatio(Android.Util.Rational aspectRatio)
            {
                ratio = aspectRatio;
                return this;
            }

            public PictureInPictureParams Build() => new PictureInPictureParams { AspectRatio = ratio };
        }
    }

    public enum AppOpsManagerMode
    {
        Allowed = 0,
        Ignored = 1,
        Errored = 2,
        Default = 3,
    }

    /// <summary>The user's per-app switches: picture-in-picture is allowed on this device.</summary>
    public partial class AppOpsManager : Java.Lang.Object
    {
        public const string OpstrPictureInPicture = "android:picture_in_picture";

        public AppOpsManagerMode CheckOpNoThrow(string op, int uid, string packageName) => AppOpsManagerMode.Allowed;
    }

    public partial class Activity
    {
        public bool IsInPictureInPictureMode { get; private set; }

        public virtual void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Configuration newConfig)
        {
        }

        /// <summary>The activity leaves the screen for a small window of its own; the one beneath comes back.</summary>
        public bool EnterPictureInPictureMode(PictureInPictureParams @params)
        {
            if (IsInPictureInPictureMode || IsFinishing)
            {
                return false;
            }
            IsInPictureInPictureMode = true;
            Host.EnterPictureInPicture(this);
            OnPictureInPictureModeChanged(true, Resources.Configuration);
            return true;
        }

        /// <summary>The small window is tapped open: full screen again.</summary>
        internal void LeavePictureInPicture()
        {
            IsInPictureInPictureMode = false;
            OnPictureInPictureModeChanged(false, Resources.Configuration);
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ReceiverFlags
    {
        Exported = 2,
        NotExported = 4,
    }

    public partial class Context
    {
        public const string AppOpsService = "appops";

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => RegisterReceiver(receiver, filter, ReceiverFlags.Exported);

        /// <summary>The receiver hears the broadcasts whose action its filter names, with this context, until unregistered.</summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags)
        {
            Host.Receivers.Add((receiver, filter, this));
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (Host.Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
            {
                throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Actions.Add(action);
        }

        public List<string> Actions { get; } = new List<string>();
    }
}

namespace AndroidStub
{
    public static partial class Host
    {
        /// <summary>The receivers registered at run time, with the context each was registered with.</summary>
        public static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> Receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();

        /// <summary>The activity shown in the small picture-in-picture window, if any.</summary>
        public static Android.App.Activity PictureInPicture;

        /// <summary>
        /// The app's broadcast reaches, on the next turn of the UI thread, each receiver registered at run time whose
        /// filter names its action, and the manifest's receivers for it.
        /// </summary>
        public static void SendBroadcast(Intent intent)
        {
            Broadcast(intent);
            var copy = new Intent(intent);
            foreach (var r in Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList())
            {
                Post(() => r.Receiver.OnReceive(r.Context, copy));
            }
        }

        internal static void EnterPictureInPicture(Android.App.Activity activity)
        {
            if (PictureInPicture != null && PictureInPicture != activity)
            {
                // One small window at a time: the one there before closes.
                var old = PictureInPicture;
                PictureInPicture = null;
                old.PerformStop();
                old.PerformDestroy();
            }
            Activities.Remove(activity);
            PictureInPicture = activity;
            activity.PerformPause();
            Post(ResumeTop);
        }

        /// <summary>The device's tap on the small window: the player comes back full screen, on top.</summary>
        public static void ExpandPictureInPicture()
        {
            var activity = PictureInPicture;
            if (activity == null)
            {
                return;
            }
            PictureInPicture = null;
            Top?.PerformPause();
            Activities.Add(activity);
            activity.LeavePictureInPicture();
            activity.PerformResume();
        }

        /// <summary>The small window's close button: the player finishes.</summary>
        public static void ClosePictureInPicture() => PictureInPicture?.Finish();
    }
}

namespace AndroidStub.App
{
    /// <summary>A platform dialog fragment (android.app.DialogFragment); the app names it only to build.</summary>
    public partial class DialogFragment : Fragment
    {
        public Android.App.Dialog Dialog { get; private set; }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public void SetStyle(Android.App.DialogFragmentStyle style, int theme)
        {
        }

        public virtual void Dismiss() => Dialog?.Dismiss();
    }
}

namespace Android.Graphics.Drawables
{
    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Graphics.Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Android.Graphics.Bitmap Bitmap { get; }
    }
}

namespace AndroidX.Core.View
{
    public static partial class ViewCompat
    {
        public static void SetFitsSystemWindows(Android.Views.View view, bool fitSystemWindows)
        {
        }
    }
}

namespace Android.Webkit
{
    public partial class WebSettings
    {
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
    }

    public partial class WebView
    {
        public void LoadData(string data, string mimeType, string encoding) => ShowData("data:" + mimeType, data);

        const string AssetPrefix = "file:///android_asset/";

        /// <summary>A page of the app's own assets (its Assets folder beside the app), its query left to the page's script.</summary>
        static Page Asset(string url)
        {
            var name = url.Substring(AssetPrefix.Length).Split('?', '#')[0];
            var file = Path.Combine(Path.GetDirectoryName(Host.AppAssembly?.Location ?? AppContext.BaseDirectory), "Assets", name);
            return File.Exists(file) ? Page.FromHtml(File.ReadAllText(file), url) : new Page { Text = "(the app has no asset " + name + ")" };
        }

        /// <summary>No script runs in the pages shown here.</summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
        }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class Fragment
    {
        public virtual void OnViewStateRestored(Bundle savedInstanceState)
        {
        }
    }
}
