// Stand-in for the AndroidX RecyclerView scroll listener, and the other platform members the
// activity feed's screens use (issue 16).
namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        /// <summary>AndroidX's RecyclerView.OnScrollListener: told of scroll state changes and scrolls.</summary>
        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }

            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }
        }

        readonly System.Collections.Generic.List<OnScrollListener> feedScrollListeners = new System.Collections.Generic.List<OnScrollListener>();

        public void AddOnScrollListener(OnScrollListener listener) => feedScrollListeners.Add(listener);
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public abstract partial class Adapter
        {
            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
        }
    }

    public partial class LinearLayoutManager
    {
        /// <summary>Nothing is laid out on a screen here: no row counts as completely visible.</summary>
        public int FindLastCompletelyVisibleItemPosition() => -1;
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public partial class ConstraintLayout
    {
        public new partial class LayoutParams
        {
            public int MarginEnd { get; set; }
            public int CircleRadius { get; set; }
        }
    }
}

namespace AndroidX.Lifecycle
{
    /// <summary>Stand-in for AndroidX's Lifecycle: only its states.</summary>
    public abstract class Lifecycle : Java.Lang.Object
    {
        public sealed class State : Java.Lang.Object
        {
            public static readonly State Resumed = new State();
        }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class FragmentTransaction
    {
        /// <summary>The fragment's highest lifecycle state; added fragments are resumed anyway here.</summary>
        public FragmentTransaction SetMaxLifecycle(Fragment fragment, AndroidX.Lifecycle.Lifecycle.State state) => this;
    }

    public partial class Fragment
    {
        /// <summary>The fragment told of this one's result through its OnActivityResult, with the code given.</summary>
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        /// <summary>Kept across configuration changes; there are none here.</summary>
        public bool RetainInstance { get; set; }
    }
}

namespace Android.Graphics
{
    public partial class Bitmap
    {
        /// <summary>The same picture at the size asked for.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
            => new Bitmap { Source = src.Source, Width = dstWidth, Height = dstHeight };
    }
}

namespace Android.App
{
    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
        RedeliverIntent = 3
    }

    [System.Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    /// <summary>Android's Service: the app's background work, started by the system.</summary>
    public abstract partial class Service : Content.ContextWrapper
    {
        protected Service() : base(Application.Context)
        {
        }

        public virtual StartCommandResult OnStartCommand(Content.Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.NotSticky;

        public virtual void OnDestroy()
        {
        }
    }
}

namespace AndroidX.Core.App
{
    /// <summary>
    /// AndroidX's JobIntentService: work enqueued for a service runs on a background thread, in a
    /// new instance of the service, one piece after the other.
    /// </summary>
    public abstract partial class JobIntentService : Android.App.Service
    {
        static readonly object queue = new object();

        protected abstract void OnHandleWork(Android.Content.Intent work);

        public static void EnqueueWork(Android.Content.Context context, Java.Lang.Class cls, int jobId, Android.Content.Intent work)
        {
            var type = cls.Type;
            System.Threading.Tasks.Task.Run(() =>
            {
                lock (queue)
                {
                    var service = (JobIntentService)System.Activator.CreateInstance(type, true);
                    service.OnHandleWork(work);
                }
            });
        }
    }
}

namespace Android.App
{
    public enum Importance
    {
        Foreground = 100,
        Visible = 200,
        Service = 300,
        Cached = 400
    }

    /// <summary>
    /// Android's ActivityManager: the running services, processes and tasks. The stand-in runs
    /// no service in the background, so the services list is empty, as are the others.
    /// </summary>
    public partial class ActivityManager : Java.Lang.Object
    {
        public class RunningServiceInfo : Java.Lang.Object
        {
            public Content.ComponentName Service { get; set; }
        }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
            public string[] PkgList { get; set; } = new string[0];
        }

        public class RunningTaskInfo : Java.Lang.Object
        {
            public Content.ComponentName TopActivity { get; set; }
        }

        public System.Collections.Generic.IList<RunningServiceInfo> GetRunningServices(int maxNum) => new System.Collections.Generic.List<RunningServiceInfo>();
        public System.Collections.Generic.IList<RunningAppProcessInfo> RunningAppProcesses => new System.Collections.Generic.List<RunningAppProcessInfo>();
        public System.Collections.Generic.IList<RunningTaskInfo> GetRunningTasks(int maxNum) => new System.Collections.Generic.List<RunningTaskInfo>();
    }
}

namespace Android.App
{
    /// <summary>The manifest's application entry: the app's Application class, made when the app's process starts.</summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : System.Attribute
    {
    }

    public partial class Application
    {
        public virtual void OnCreate()
        {
        }

        /// <summary>
        /// As the process starts: the app's class marked [Application], once per process, becomes the
        /// application context and is told OnCreate.
        /// </summary>
        public static void StartProcess(System.Reflection.Assembly app)
        {
            var type = System.Linq.Enumerable.FirstOrDefault(app.GetTypes(), t => typeof(Application).IsAssignableFrom(t) && System.Reflection.CustomAttributeExtensions.GetCustomAttribute<ApplicationAttribute>(t) != null);
            if (type == null || instance?.GetType() == type)
            {
                return;
            }
            var application = (Application)System.Activator.CreateInstance(type, true);
            instance = application;
            AndroidStub.Host.RunOnUi(application.OnCreate);
        }
    }
}
