// Plain stand-in of the Android platform: the system side - activity manager, windows (dialogs, toasts) and the hook to the device that runs the UI thread.
using System.Reflection;
using Android.App;
using Android.Content;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Device")]

namespace AndroidStub
{
    /// <summary>What the device (stubs/Device) gives the platform: its single UI thread.</summary>
    public interface IDevice
    {
        void Post(Action action, long delayMillis);
        bool IsUiThread { get; }
    }

    /// <summary>The system state the device shows: the activity back stack, open dialogs, toasts.</summary>
    public static partial class Host
    {
        public static IDevice Device;
        public static Assembly AppAssembly;
        public static bool Online = true;
        public static string ResourcesDir = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string DataDir => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        /// <summary>Transient messages (toasts, intents handed to other apps) since the last screen.</summary>
        public static readonly List<string> Notices = new List<string>();
        public static readonly List<string> Errors = new List<string>();

        public static Activity Top => Activities.Count > 0 ? Activities[Activities.Count - 1] : null;

        /// <summary>The dialogs on screen: those of the top activity (or of no activity).</summary>
        public static IEnumerable<Dialog> ShownDialogs => Dialogs.Where(d => d.Owner == null || d.Owner == Top).ToList();

        public static void Post(Action action, long delayMillis = 0)
        {
            if (Device != null)
            {
                Device.Post(action, delayMillis);
            }
            else
            {
                Task.Delay((int)Math.Max(0, delayMillis)).ContinueWith(_ => action());
            }
        }

        public static void RunOnUi(Action action)
        {
            if (Device == null || Device.IsUiThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        public static void Notice(string text) => RunOnUi(() => Notices.Add(text));

        public static void Error(string text)
        {
            lock (Errors)
            {
                Errors.Add(text);
            }
        }

        // ---- activity manager ----

        /// <summary>Starts an activity as startActivity does: the new screen comes up after the caller's current work.</summary>
        public static void StartActivity(Intent intent, Activity caller = null, int requestCode = -1)
        {
            var copy = new Intent(intent);
            Post(() => Launch(copy, caller, requestCode));
        }

        public static Type FindActivity(Intent intent)
        {
            if (intent.ComponentType != null)
            {
                return intent.ComponentType;
            }
            if (AppAssembly == null)
            {
                return null;
            }
            foreach (var type in AppAssembly.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t)))
            {
                foreach (var filter in type.GetCustomAttributes<IntentFilterAttribute>())
                {
                    if (filter.Actions.Contains(intent.Action)
                        && (filter.DataScheme == null || string.Equals(filter.DataScheme, intent.Data?.Scheme, StringComparison.OrdinalIgnoreCase))
                        && (filter.DataHost == null || string.Equals(filter.DataHost, intent.Data?.Host, StringComparison.OrdinalIgnoreCase)))
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        public static Type MainLauncher(Assembly app) =>
            app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        static void Launch(Intent intent, Activity caller, int requestCode)
        {
            var type = FindActivity(intent);
            if (type == null)
            {
                // No screen of this app handles it: it goes to another app (browser, mail, dialler ...).
                Notices.Add("sent to another app: " + intent + HandedOver(intent));
                if (requestCode >= 0 && caller != null)
                {
                    // Started for a result (camera, gallery, crop): that app has the screen until the device answers it.
                    Pending = new PendingResult(intent, caller, requestCode);
                }
                return;
            }
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            var flags = intent.Flags;
            bool singleTop = flags.HasFlag(ActivityFlags.SingleTop) || attr?.LaunchMode == Android.Content.PM.LaunchMode.SingleTop || attr?.LaunchMode == Android.Content.PM.LaunchMode.SingleTask;
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
            {
                foreach (var a in Activities.ToArray())
                {
                    Destroy(a);
                }
            }
            else if (flags.HasFlag(ActivityFlags.ClearTop) || attr?.LaunchMode == Android.Content.PM.LaunchMode.SingleTask)
            {
                int i = Activities.FindLastIndex(a => a.GetType() == type && !a.IsFinishing);
                if (i >= 0)
                {
                    foreach (var a in Activities.Skip(i + 1).ToArray())
                    {
                        Destroy(a);
                    }
                    if (singleTop)
                    {
                        Deliver(Activities[i], intent);
                        return;
                    }
                    Destroy(Activities[i]);
                }
            }
            else if (singleTop && Top?.GetType() == type && !Top.IsFinishing)
            {
                Deliver(Top, intent);
                return;
            }

            var prev = Top;
            prev?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.ResultTo = requestCode >= 0 ? caller : null;
            activity.RequestCode = requestCode;
            Activities.Add(activity);
            activity.PerformCreate();
            if (prev != null && Activities.Contains(prev))
            {
                prev.PerformStop();
                if (prev.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    Destroy(prev);
                }
            }
        }

        static void Deliver(Activity activity, Intent intent)
        {
            activity.PerformNewIntent(intent);
            ResumeTop();
        }

        /// <summary>Finish: the activity leaves the stack, its result goes to the one that started it.</summary>
        internal static void Finish(Activity activity)
        {
            Post(() =>
            {
                if (!Activities.Contains(activity))
                {
                    if (PictureInPicture == activity)
                    {
                        // The small window's player finishes: the screen beneath stays as it is.
                        PictureInPicture = null;
                        Destroy(activity);
                    }
                    return;
                }
                Destroy(activity);
                if (activity.ResultTo != null && Activities.Contains(activity.ResultTo))
                {
                    activity.ResultTo.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                }
                Post(ResumeTop);
            });
        }

        static void Destroy(Activity activity)
        {
            activity.PerformPause();
            activity.PerformStop();
            Activities.Remove(activity);
            Dialogs.RemoveAll(d => d.Owner == activity);
            activity.PerformDestroy();
        }

        static void ResumeTop() => Top?.PerformResume();

        /// <summary>A layout pass of the shown windows (global-layout listeners run).</summary>
        public static void LayoutPass()
        {
            Top?.Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
            foreach (var dialog in Dialogs.ToArray())
            {
                dialog.Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
            }
        }

        /// <summary>The device's Back key: an open dialog is cancelled first, then a pop-up closed, else the top activity handles it.</summary>
        public static void Back()
        {
            var dialog = ShownDialogs.LastOrDefault();
            if (dialog != null)
            {
                dialog.OnBack();
                return;
            }
            if (ShownPopups.LastOrDefault() is Android.Widget.PopupWindow popup)
            {
                popup.Dismiss();
                return;
            }
            // The key goes to the activity's OnKeyUp, whose default handling calls OnBackPressed.
            Top?.OnKeyUp(Android.Views.Keycode.Back, new Android.Views.KeyEvent(Android.Views.KeyEventActions.Up, Android.Views.Keycode.Back));
        }
    }
}
