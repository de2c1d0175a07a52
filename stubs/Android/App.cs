// Plain stand-in of the Android platform: Android.App - activities with their lifecycle, the application, dialogs and notifications.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidStub;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public partial class Application : ContextWrapper
    {
        static Application instance;

        public Application() : base(null)
        {
        }

        public static Context Context => instance ??= ForApp();
    }

    public partial class Activity : ContextThemeWrapper
    {
        Window window;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        bool created, started, resumed;

        public Activity() : base(null)
        {
        }

        public Intent Intent { get; set; }
        public Window Window => window ??= new Window(this);
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public Application Application => (Application)Application.Context;
        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public string LocalClassName => GetType().FullName;
        public string Title { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public View CurrentFocus => null;

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        protected internal virtual void OnRestart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        protected internal virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected internal virtual void OnUserLeaveHint()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public virtual View FindViewById(int id) => Window.FindViewById<View>(id);
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public void RunOnUiThread(Action action) => Host.RunOnUi(action);
        public void RunOnUiThread(Java.Lang.IRunnable action) => Host.RunOnUi(action.Run);
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public override void StartActivity(Intent intent) => Host.StartActivity(intent, this);
        public void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(intent, this, requestCode);
        public void StartActivityForResult(Type type, int requestCode) => StartActivityForResult(new Intent(this, type), requestCode);
        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                Host.Finish(this);
            }
        }

        /// <summary>Finishes this activity and the ones below it in the task.</summary>
        public void FinishAffinity()
        {
            Host.RunOnUi(() =>
            {
                foreach (var a in Host.Activities.ToArray())
                {
                    a.Finish();
                }
            });
        }

        /// <summary>Every permission is granted on this device; the answer comes back like the system dialog's.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));

        // ---- driven by the activity manager (AndroidStub.Host) ----

        internal void PerformCreate()
        {
            AttachBaseContext(Application.Context);
            created = true;
            OnCreate(null);
            if (!IsFinishing)
            {
                PerformStart();
                OnPostCreate(null);
                PerformResume();
            }
        }

        void PerformStart()
        {
            if (!started && created && !IsDestroyed)
            {
                started = true;
                OnStart();
            }
        }

        internal void PerformResume()
        {
            if (resumed || IsDestroyed || !created)
            {
                return;
            }
            if (!started)
            {
                OnRestart();
                PerformStart();
            }
            resumed = true;
            OnResume();
        }

        internal void PerformPause()
        {
            if (resumed)
            {
                resumed = false;
                OnPause();
            }
        }

        internal void PerformStop()
        {
            PerformPause();
            if (started)
            {
                started = false;
                OnStop();
            }
        }

        internal void PerformDestroy()
        {
            if (!IsDestroyed)
            {
                IsFinishing = true;
                IsDestroyed = true;
                OnDestroy();
            }
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>A window shown over the activity; the device prints it and takes taps on it.</summary>
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window window;
        bool created;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnKeyListener keyListener;

        public Dialog(Context context)
        {
            Context = context;
            var c = context;
            while (c is ContextWrapper w && c is not Activity)
            {
                c = w.BaseContext;
            }
            Owner = c as Activity;
        }

        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        public Context Context { get; }
        internal Activity Owner { get; }
        public Window Window => window ??= new Window(Context);
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public string Title { get; private set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void Show()
        {
            Host.RunOnUi(() =>
            {
                if (!created)
                {
                    created = true;
                    OnCreate(null);
                }
                if (!Host.Dialogs.Contains(this))
                {
                    Host.Dialogs.Add(this);
                }
                IsShowing = true;
                ShowEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        public virtual void Dismiss()
        {
            Host.RunOnUi(() =>
            {
                if (Host.Dialogs.Remove(this) || IsShowing)
                {
                    IsShowing = false;
                    DismissEvent?.Invoke(this, EventArgs.Empty);
                    dismissListener?.OnDismiss(this);
                }
            });
        }

        public virtual void Cancel()
        {
            Host.RunOnUi(() =>
            {
                CancelEvent?.Invoke(this, EventArgs.Empty);
                Dismiss();
            });
        }

        public void Hide() => Host.RunOnUi(() => Host.Dialogs.Remove(this));
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void SetTitle(string title) => Title = title;
        public void SetTitle(int titleId) => Title = Context.GetString(titleId);
        public bool RequestWindowFeature(int featureId) => true;
        public void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public void SetContentView(View view) => Window.SetContentView(view);
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;
        public void SetOnKeyListener(IDialogInterfaceOnKeyListener listener) => keyListener = listener;

        /// <summary>Back on the device: the key listener may take it, else a cancelable dialog is cancelled.</summary>
        internal void OnBack()
        {
            if (keyListener?.OnKey(this, Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back)) == true)
            {
                return;
            }
            if (Cancelable)
            {
                Cancel();
            }
        }
    }

    public partial class AlertDialog : Dialog
    {
        internal readonly Dictionary<int, Button> Buttons = new Dictionary<int, Button>();
        internal string[] Items;
        internal EventHandler<DialogClickEventArgs> ItemClick;

        public AlertDialog(Context context) : base(context)
        {
        }

        public string Message { get; private set; }
        public void SetMessage(string message) => Message = message;
        public void SetView(View view) => Window.SetContentView(view);
        public Button GetButton(int whichButton) => Buttons.TryGetValue(whichButton, out var b) ? b : null;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(whichButton));
                Dismiss();
            };
            Buttons[whichButton] = button;
        }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Positive, text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Negative, text, handler);
        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Neutral, text, handler);

        /// <summary>A tap on row <paramref name="which"/> of the dialog's list.</summary>
        internal void ClickItem(int which)
        {
            ItemClick?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();
            IDialogInterfaceOnDismissListener dismissListener;
            bool cancelable = true;

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder(Context context, int themeResId) : this(context)
            {
            }

            Builder Step(Action<AlertDialog> step)
            {
                steps.Add(step);
                return this;
            }

            public Builder SetTitle(string title) => Step(d => d.SetTitle(title));
            public Builder SetTitle(int titleId) => SetTitle(context.GetString(titleId));
            public Builder SetCustomTitle(View view) => Step(d => d.SetTitle(Texts(view)));
            public Builder SetMessage(string message) => Step(d => d.SetMessage(message));
            public Builder SetMessage(int messageId) => SetMessage(context.GetString(messageId));
            public Builder SetView(View view) => Step(d => d.SetView(view));
            public Builder SetView(int layoutResId) => Step(d => d.SetView(LayoutInflater.From(context).Inflate(layoutResId, null)));
            public Builder SetCancelable(bool flag)
            {
                cancelable = flag;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton((int)DialogButtonType.Positive, text, handler));
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton((int)DialogButtonType.Negative, text, handler));
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(context.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton((int)DialogButtonType.Neutral, text, handler));
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(context.GetString(textId), handler);
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => Step(d =>
            {
                d.Items = items;
                d.ItemClick = handler;
            });

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
            {
                dismissListener = listener;
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                steps.ForEach(s => s(dialog));
                dialog.SetCancelable(cancelable);
                dialog.SetOnDismissListener(dismissListener);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            static string Texts(View view) => string.Join(" ", AndroidStub.ViewText.Texts(view));
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        NoCreate = 536870912,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
    }

    /// <summary>An intent to be sent later (by an alarm or a notification tap).</summary>
    public sealed partial class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent, int requestCode, bool broadcast)
        {
            Intent = new Intent(intent);
            RequestCode = requestCode;
            Broadcast = broadcast;
        }

        internal Intent Intent { get; }
        internal int RequestCode { get; }
        internal bool Broadcast { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, requestCode, true);
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, requestCode, false);

        internal bool Same(PendingIntent other) => other.RequestCode == RequestCode && other.Broadcast == Broadcast && other.Intent.FilterEquals(Intent);

        /// <summary>Sends the intent: a broadcast reaches the receiver class it names, else an activity starts.</summary>
        public void Send()
        {
            if (!Broadcast)
            {
                Host.StartActivity(Intent);
            }
            else if (Intent.ComponentType != null && typeof(BroadcastReceiver).IsAssignableFrom(Intent.ComponentType))
            {
                Host.Post(() => ((BroadcastReceiver)Activator.CreateInstance(Intent.ComponentType)).OnReceive(Application.Context, new Intent(Intent)));
            }
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3,
    }

    /// <summary>
    /// Alarms of this run: each fires its pending intent at its time (epoch milliseconds), unless cancelled. The device
    /// keeps them all (one due later than a timer can wait has none) and can fire one as if its time had come.
    /// </summary>
    public partial class AlarmManager : Java.Lang.Object
    {
        public const string ActionScheduleExactAlarmPermissionStateChanged = "android.app.action.SCHEDULE_EXACT_ALARM_PERMISSION_STATE_CHANGED";
        internal static readonly List<(PendingIntent Operation, Timer Timer, long At)> alarms = new List<(PendingIntent, Timer, long)>();

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Cancel(operation);
            long now = type is AlarmType.Rtc or AlarmType.RtcWakeup ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() : global::System.Environment.TickCount64;
            long due = Math.Max(0, triggerAtMillis - now);
            lock (alarms)
            {
                Timer timer = null;
                if (due <= int.MaxValue)
                {
                    timer = new Timer(_ => Fire(timer), null, due, Timeout.Infinite);
                }
                alarms.Add((operation, timer, now + due));
            }
        }

        public void Cancel(PendingIntent operation)
        {
            lock (alarms)
            {
                foreach (var alarm in alarms.Where(a => a.Operation.Same(operation)).ToList())
                {
                    alarm.Timer?.Dispose();
                    alarms.Remove(alarm);
                }
            }
        }

        static void Fire(Timer timer)
        {
            PendingIntent operation;
            lock (alarms)
            {
                operation = alarms.FirstOrDefault(a => a.Timer == timer).Operation;
                alarms.RemoveAll(a => a.Timer == timer);
            }
            operation?.Send();
        }

        /// <summary>The set alarms by time, as the device lists them.</summary>
        internal static List<(PendingIntent Operation, Timer Timer, long At)> Set() 
        {
            lock (alarms)
            {
                return alarms.OrderBy(a => a.At).ToList();
            }
        }

        /// <summary>Fires the n-th alarm (by time) now, as if its time had come; false when there is none.</summary>
        internal static bool FireNow(int n)
        {
            var list = Set();
            if (n < 0 || n >= list.Count)
            {
                return false;
            }
            lock (alarms)
            {
                list[n].Timer?.Dispose();
                alarms.Remove(list[n]);
            }
            list[n].Operation.Send();
            return true;
        }
    }

    public enum DownloadVisibility
    {
        Visible = 0,
        VisibleNotifyCompleted = 1,
        Hidden = 2,
    }

    /// <summary>Downloads go to the device's shared storage folder ({data}/sdcard/{directory}).</summary>
    public partial class DownloadManager : Java.Lang.Object
    {
        static long nextId;

        public long Enqueue(Request request)
        {
            long id = Interlocked.Increment(ref nextId);
            var target = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(request.Directory ?? Android.OS.Environment.DirectoryDownloads).Path, request.SubPath ?? request.Uri.LastPathSegment ?? "download");
            Task.Run(async () =>
            {
                try
                {
                    using var http = new HttpClient();
                    var bytes = await http.GetByteArrayAsync(request.Uri.ToString());
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    await File.WriteAllBytesAsync(target, bytes);
                    Host.Notice("download complete: " + (request.Title ?? Path.GetFileName(target)));
                }
                catch (Exception e)
                {
                    Host.Notice("download failed: " + (request.Title ?? Path.GetFileName(target)) + " (" + e.Message + ")");
                }
            });
            return id;
        }

        public partial class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            internal Android.Net.Uri Uri { get; }
            internal string Title { get; private set; }
            internal string Directory { get; private set; }
            internal string SubPath { get; private set; }

            public Request SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Request SetDescription(string description) => this;
            public Request SetMimeType(string mimeType) => this;
            public Request AddRequestHeader(string header, string value) => this;
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public void AllowScanningByMediaScanner()
            {
            }

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                Directory = dirType;
                SubPath = subPath;
                return this;
            }
        }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }
    }
}

namespace Android.Content
{
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnKeyListener
    {
        bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e);
    }
}
