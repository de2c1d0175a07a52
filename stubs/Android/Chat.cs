// Plain stand-in of the Android platform and libraries for the chat: services (Service, JobIntentService,
// service connections) that the code declares, the SlidingMenuSharp sliding menu of the native chat screens (it keeps
// its flags and shows nothing behind), AndroidX back-press callbacks and activity-result launchers (kept, not fired by
// anything the app starts), layout-change listeners and the NonNull annotation.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidStub;

namespace Android.App
{
    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
        StickyCompatibility = 0,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    /// <summary>An app service: created, started and destroyed by whoever runs it; nothing here runs it on its own.</summary>
    public abstract partial class Service : ContextWrapper
    {
        protected Service() : base(null)
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual IBinder OnBind(Intent intent) => null;

        public virtual void OnDestroy()
        {
        }

        public void StopSelf()
        {
        }
    }
}

namespace Android.Content
{
    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, Android.OS.IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }
}

namespace AndroidX.Core.App
{
    /// <summary>A job service: EnqueueWork runs the work at once on a worker thread, in a new instance of the service.</summary>
    public abstract class JobIntentService : Android.App.Service
    {
        protected abstract void OnHandleWork(Intent p0);

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work)
        {
            var service = (JobIntentService)Activator.CreateInstance(cls.Type);
            System.Threading.Tasks.Task.Run(() => service.OnHandleWork(work));
        }
    }
}

namespace AndroidX.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NonNullAttribute : Attribute
    {
    }
}

namespace SlidingMenuSharp
{
    public enum MenuMode
    {
        Left,
        Right,
        LeftRight,
    }

    /// <summary>The menu behind the content: keeps its flags; whether it shows is a flag too.</summary>
    public partial class SlidingMenu
    {
        public MenuMode Mode { get; set; }
        public bool IsMenuShowing { get; set; }
        public bool IsSlidingEnabled { get; set; } = true;
        public bool Enabled { get; set; } = true;

        public void ShowContent() => IsMenuShowing = false;

        public void ShowMenu() => IsMenuShowing = true;

        public void Toggle() => IsMenuShowing = !IsMenuShowing;
    }
}

namespace SlidingMenuSharp.App
{
    public class SlidingFragmentActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public SlidingMenu SlidingMenu { get; } = new SlidingMenu();

        public void SetBehindContentView(int layoutResId)
        {
        }

        public void Toggle() => SlidingMenu.Toggle();
    }
}

namespace AndroidX.Activity
{
    public abstract class OnBackPressedCallback : Java.Lang.Object
    {
        protected OnBackPressedCallback(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; set; }

        public abstract void HandleOnBackPressed();

        public void Remove()
        {
        }
    }

    /// <summary>Keeps the callbacks added; Back is not routed through it here.</summary>
    public class OnBackPressedDispatcher : Java.Lang.Object
    {
        readonly List<OnBackPressedCallback> callbacks = new List<OnBackPressedCallback>();

        public void AddCallback(Java.Lang.Object owner, OnBackPressedCallback callback) => callbacks.Add(callback);
    }
}

namespace AndroidX.Activity.Result
{
    public interface IActivityResultCallback
    {
        void OnActivityResult(Java.Lang.Object result);
    }

    public class ActivityResult : Java.Lang.Object
    {
        public int ResultCode { get; set; }
        public Intent Data { get; set; }
    }

    /// <summary>Starts the intent as an ordinary activity start from its fragment's activity.</summary>
    public class ActivityResultLauncher : Java.Lang.Object
    {
        internal AndroidX.Fragment.App.Fragment Owner;

        public void Launch(Java.Lang.Object input) => Owner?.Activity?.StartActivity((Intent)input);

        public void Unregister() => Owner = null;
    }
}

namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object
    {
    }

    public static class ActivityResultContracts
    {
        public class StartActivityForResult : ActivityResultContract
        {
        }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class FragmentActivity
    {
        AndroidX.Activity.OnBackPressedDispatcher backDispatcher;

        public AndroidX.Activity.OnBackPressedDispatcher OnBackPressedDispatcher => backDispatcher ??= new AndroidX.Activity.OnBackPressedDispatcher();
    }

    public partial class Fragment
    {
        public AndroidX.Activity.Result.ActivityResultLauncher RegisterForActivityResult(AndroidX.Activity.Result.Contract.ActivityResultContract contract, AndroidX.Activity.Result.IActivityResultCallback callback)
            => new AndroidX.Activity.Result.ActivityResultLauncher { Owner = this };
    }
}

namespace Android.Views
{
    public partial class View
    {
        public interface IOnLayoutChangeListener
        {
            void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
        }

        readonly List<IOnLayoutChangeListener> layoutChangeListeners = new List<IOnLayoutChangeListener>();

        public void AddOnLayoutChangeListener(IOnLayoutChangeListener listener) => layoutChangeListeners.Add(listener);

        public void RemoveOnLayoutChangeListener(IOnLayoutChangeListener listener) => layoutChangeListeners.Remove(listener);
    }
}

namespace Android.App
{
    public enum Importance
    {
        Foreground = 100,
        Visible = 200,
        Service = 300,
        Cached = 400,
        Gone = 1000,
    }

    /// <summary>
    /// The system's view of running processes, tasks and services: this app's process, in the foreground while an
    /// activity is on the screen; its top activity; no services keep running in the background.
    /// </summary>
    public partial class ActivityManager : Java.Lang.Object
    {
        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
            public string[] PkgList { get; set; }
        }

        public class RunningTaskInfo : Java.Lang.Object
        {
            public ComponentName TopActivity { get; set; }
        }

        public class RunningServiceInfo : Java.Lang.Object
        {
            public ComponentName Service { get; set; }
        }

        public IList<RunningAppProcessInfo> RunningAppProcesses => new List<RunningAppProcessInfo>
        {
            new RunningAppProcessInfo { Importance = Host.Top != null ? Importance.Foreground : Importance.Cached, PkgList = new[] { Application.Context.PackageName } },
        };

        public IList<RunningTaskInfo> GetRunningTasks(int maxNum) => Host.Top == null ? new List<RunningTaskInfo>()
            : new List<RunningTaskInfo> { new RunningTaskInfo { TopActivity = new ComponentName(Application.Context.PackageName, Host.Top.GetType().FullName) } };

        public IList<RunningServiceInfo> GetRunningServices(int maxNum) => new List<RunningServiceInfo>();
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public abstract partial class Adapter
        {
            public void NotifyItemInserted(int position) => NotifyDataSetChanged();
        }

        public abstract partial class ViewHolder
        {
            public int BindingAdapterPosition => Position;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public partial class AlertDialog
    {
        public new partial class Builder
        {
            public Builder(Context context, int themeResId) : this(context)
            {
            }
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public partial class Application
    {
        /// <summary>
        /// The app's own application class (marked [Application]) when it has one, created and told OnCreate as the
        /// system does when the app's process starts; else a plain application.
        /// </summary>
        static Application ForApp()
        {
            var type = Host.AppAssembly?.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(ApplicationAttribute), false));
            if (type == null)
            {
                return new Application();
            }
            var app = (Application)Activator.CreateInstance(type);
            instance = app;
            app.OnCreate();
            return app;
        }

        public virtual void OnCreate()
        {
        }
    }
}
