// Plain stand-in of the Android platform and of Firebase Cloud Messaging for push messages: a service is a
// context the device creates for the message it hands over; the messaging service gets the device's push token once
// (OnNewToken) and each message the device delivers (HandleIntent, the message's data as the intent's extras; the base
// class turns them into a RemoteMessage for OnMessageReceived), and receivers whose filter names the messaging action get
// it as a broadcast, as the manifest registers them; a wake lock keeps nothing awake; a notification's old-style event
// info sets its title, text and tap.
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidStub;
using Firebase.Messaging;

namespace Android.App
{
    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
        All = -1,
    }

    public partial class Notification
    {
        /// <summary>The old way of giving a notification its title, text and tap.</summary>
        public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
        {
            Title = contentTitle;
            Text = contentText;
            ContentIntent = contentIntent;
        }

        public partial class Builder
        {
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetWhen(long when) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetColor(int argb) => this;
        }
    }
}

namespace Android.OS
{
    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
    }

    /// <summary>The power manager: the device never sleeps, so a wake lock only counts its holds.</summary>
    public partial class PowerManager : Java.Lang.Object
    {
        public static PowerManager FromContext(Context context) => new PowerManager();

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public partial class WakeLock : Java.Lang.Object
        {
            internal int Held;

            public void Acquire() => Held++;

            public void Acquire(long timeout) => Held++;
        }
    }
}

namespace Firebase.Messaging
{
    /// <summary>A push message: its data (key, value).</summary>
    public partial class RemoteMessage : Java.Lang.Object
    {
        RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }

        /// <summary>The device delivers data messages only: none has a notification part.</summary>
        public Notification GetNotification() => null;

        public partial class Notification : Java.Lang.Object
        {
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, string> data = new Dictionary<string, string>();

            public Builder(string to)
            {
            }

            public Builder AddData(string key, string value)
            {
                data[key] = value;
                return this;
            }

            public RemoteMessage Build() => new RemoteMessage(new Dictionary<string, string>(data));
        }
    }

    /// <summary>Firebase's messaging service: the app's subclass gets the push token and the messages.</summary>
    public abstract partial class FirebaseMessagingService : Service
    {
        public const string ActionMessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        /// <summary>A message intent: its extras become the message's data.</summary>
        public virtual void HandleIntent(Intent intent)
        {
            var builder = new RemoteMessage.Builder(GetType().Name);
            foreach (var key in intent.Extras?.KeySet() ?? new List<string>())
            {
                builder.AddData(key, intent.GetStringExtra(key));
            }
            OnMessageReceived(builder.Build());
        }
    }
}

namespace AndroidStub
{
    public static partial class Host
    {
        /// <summary>The app's services whose [IntentFilter] names the action, as the manifest registers them.</summary>
        static List<Type> ServicesFor(string action) => AppAssembly?.GetTypes()
            .Where(t => typeof(Service).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => f.Actions.Contains(action)))
            .ToList() ?? new List<Type>();

        /// <summary>
        /// The push service gives the app its token: each messaging service of the app hears it (on its first start on a
        /// device, as Firebase gives a new install its token).
        /// </summary>
        public static void NewPushToken(string token)
        {
            foreach (var type in ServicesFor(FirebaseMessagingService.ActionMessagingEvent).Where(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)))
            {
                Post(() => ((FirebaseMessagingService)Activator.CreateInstance(type)).OnNewToken(token));
            }
        }

        /// <summary>
        /// A push message as the push service delivers it: an intent with the messaging action and the message's data as
        /// extras, handed to each of the app's services and broadcast to each of its receivers that filter for the action.
        /// </summary>
        public static string DeliverPush(IDictionary<string, string> data)
        {
            var intent = new Intent(FirebaseMessagingService.ActionMessagingEvent);
            foreach (var (key, value) in data)
            {
                intent.PutExtra(key, value);
            }
            var services = ServicesFor(intent.Action);
            foreach (var type in services)
            {
                Post(() => ((FirebaseMessagingService)Activator.CreateInstance(type)).HandleIntent(new Intent(intent)));
            }
            var receivers = Broadcast(intent);
            return services.Count == 0 && receivers != null ? "no service takes " + intent.Action : null;
        }
    }
}
