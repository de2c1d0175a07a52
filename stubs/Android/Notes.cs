// Plain stand-in of the Android platform and Google Play services maps for the about-the-event, map, my information and
// notes screens: the platform's own (non-AndroidX) fragments android.app.Fragment / FragmentManager /
// FragmentTransaction, which an activity adds to its views after the caller's work - kept here in AndroidStub.App, not
// Android.App, since the app's global using of Android.App would make their names clash with AndroidX's in every file
// that imports AndroidX.Fragment.App; the map fragment of that kind, whose map shows as a line of text in a frame; touch
// events, which this device never delivers; the share chooser, handed to another app with the text it carries.
using Android.Content;
using Android.Gms.Maps;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStub;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }
}

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Mask = 255,
    }

    public partial class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; internal set; }
    }

    public partial class View
    {
        /// <summary>A view rebuilt around an existing Java object; this device has none, so it has no context.</summary>
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : this((Context)null)
        {
        }

        /// <summary>Touches are not delivered on this device (it taps by id); nothing handles them.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => false;
    }

    public partial class ViewGroup
    {
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.Widget
{
    public partial class TextView
    {
        public bool IsCursorVisible { get; private set; } = true;

        public void SetCursorVisible(bool visible) => IsCursorVisible = visible;
    }

    public partial class FrameLayout
    {
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace Android.App
{
    public partial class Activity
    {
        AndroidStub.App.FragmentManager platformFragments;

        /// <summary>A long press on the view would open the activity's context menu; this device has no long press.</summary>
        public void RegisterForContextMenu(View view)
        {
        }

        /// <summary>The activity's platform fragments (android.app.Fragment).</summary>
        public AndroidStub.App.FragmentManager FragmentManager => platformFragments ??= new AndroidStub.App.FragmentManager(this);
    }
}

namespace AndroidStub.App
{
    using Android.App;

    /// <summary>A platform fragment: created into its container view when its transaction runs.</summary>
    public partial class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Android.Content.Res.Resources Resources => Activity.Resources;
        public View View { get; internal set; }
        public string Tag { get; internal set; }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    /// <summary>The activity's platform fragments; transactions run on the UI thread after the caller's work, like commit().</summary>
    public partial class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Fragment> added = new List<Fragment>();

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag);

        internal void Add(int container, Fragment fragment)
        {
            if (added.Contains(fragment))
            {
                return;
            }
            added.Add(fragment);
            fragment.Activity = activity;
            var parent = container == 0 ? null : activity.FindViewById<ViewGroup>(container);
            fragment.View = fragment.OnCreateView(LayoutInflater.From(activity), parent, null);
            if (fragment.View != null)
            {
                parent?.AddView(fragment.View);
            }
        }
    }

    public partial class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<(int Container, Fragment Fragment)> ops = new List<(int, Fragment)>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            fragment.Tag = tag ?? fragment.Tag;
            ops.Add((containerViewId, fragment));
            return this;
        }

        public int Commit()
        {
            var run = ops.ToList();
            Host.Post(() => run.ForEach(op => manager.Add(op.Container, op.Fragment)));
            return 0;
        }
    }
}

namespace Android.Gms.Maps
{
    /// <summary>A platform map fragment; its view is a frame holding the map's line of text, and the map goes to each callback once it exists.</summary>
    public partial class MapFragment : AndroidStub.App.Fragment
    {
        readonly List<IOnMapReadyCallback> callbacks = new List<IOnMapReadyCallback>();
        GoogleMap map;

        public static MapFragment NewInstance(GoogleMapOptions options) => new MapFragment();

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (map != null)
            {
                Host.Post(() => callback.OnMapReady(map));
            }
            else
            {
                callbacks.Add(callback);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var frame = new FrameLayout(Activity);
            var text = new TextView(Activity);
            frame.AddView(text);
            map = new GoogleMap(text);
            foreach (var callback in callbacks)
            {
                Host.Post(() => callback.OnMapReady(map));
            }
            callbacks.Clear();
            return frame;
        }
    }
}

namespace Android.Content
{
    public partial class Intent
    {
        public const string ExtraIntent = "android.intent.extra.INTENT";

        /// <summary>
        /// The system's app chooser for the target; this device hands the target on as it is when the chooser is
        /// started (as the platform, which parcels it then: a change made to the target before that goes with it).
        /// </summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Bundle.Put(ExtraIntent, target);
            chooser.Bundle.Put(ExtraTitle, title);
            return chooser;
        }
    }
}
