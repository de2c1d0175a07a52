// Plain stand-in of the AndroidX and Material libraries (AppCompat, Fragment, Core, ConstraintLayout, CardView, TextInputLayout): fragments are added to the activity's views or shown as dialogs, with a back stack.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStub;

namespace AndroidX.Fragment.App
{
    public partial class FragmentActivity : Android.App.Activity
    {
        FragmentManager fragments;

        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this);

        protected internal override void OnResume()
        {
            base.OnResume();
            fragments?.Resume();
        }

        protected internal override void OnPause()
        {
            fragments?.Pause();
            base.OnPause();
        }

        /// <summary>Back first pops the fragment back stack.</summary>
        public override void OnBackPressed()
        {
            if (fragments?.BackStackEntryCount > 0)
            {
                fragments.PopBackStack();
                return;
            }
            base.OnBackPressed();
        }
    }

    public partial class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public Resources Resources => Activity.Resources;
        public View View { get; internal set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public bool IsAdded => Activity != null;
        public bool IsResumed { get; internal set; }
        public bool IsVisible => IsAdded && View?.IsShown != false;
        public FragmentManager FragmentManager => Activity?.SupportFragmentManager;
        public FragmentManager ParentFragmentManager => FragmentManager;
        public FragmentManager ChildFragmentManager => FragmentManager;
        public LayoutInflater LayoutInflater => LayoutInflater.From(Activity);
        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment not attached to an activity.");
        public Context RequireContext() => RequireActivity();
        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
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

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityForResult(intent, requestCode);

        internal virtual void Create(ViewGroup container)
        {
            OnAttach(Activity);
            OnCreate(Arguments);
            View = OnCreateView(LayoutInflater, container, null);
            if (View != null)
            {
                container?.AddView(View);
                OnViewCreated(View, null);
            }
            OnActivityCreated(null);
            OnStart();
        }

        internal virtual void Destroy()
        {
            if (IsResumed)
            {
                IsResumed = false;
                OnPause();
            }
            OnStop();
            if (View?.Parent is ViewGroup parent)
            {
                parent.RemoveView(View);
            }
            OnDestroyView();
            OnDestroy();
            OnDetach();
            View = null;
            Activity = null;
        }
    }

    public partial class DialogFragment : Fragment, IDialogInterface
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;

        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;

        public void SetStyle(int style, int theme)
        {
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public virtual void OnDismiss(IDialogInterface dialog)
        {
        }

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
        public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();
        public virtual void Dismiss() => FragmentManager?.BeginTransaction().Remove(this).Commit();
        public void DismissAllowingStateLoss() => Dismiss();
        void IDialogInterface.Cancel() => Dialog?.Cancel();

        internal override void Create(ViewGroup container)
        {
            OnAttach(Activity);
            OnCreate(Arguments);
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            View = OnCreateView(LayoutInflater, null, null);
            if (View != null)
            {
                Dialog.SetContentView(View);
                OnViewCreated(View, null);
            }
            Dialog.CancelEvent += (s, e) => OnCancel(Dialog);
            Dialog.DismissEvent += (s, e) =>
            {
                OnDismiss(Dialog);
                if (IsAdded)
                {
                    Dismiss();
                }
            };
            OnActivityCreated(null);
            OnStart();
        }

        /// <summary>Shows the dialog, as DialogFragment.onStart does; what an override shows after base.OnStart() lies above it.</summary>
        public override void OnStart()
        {
            base.OnStart();
            Dialog?.Show();
        }

        internal override void Destroy()
        {
            var dialog = Dialog;
            base.Destroy();
            dialog?.Dismiss();
        }
    }

    /// <summary>The activity's fragments; transactions run on the UI thread after the caller's work, like commit().</summary>
    public partial class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity activity;
        readonly List<Fragment> added = new List<Fragment>();
        readonly Stack<List<(bool Add, int Container, Fragment Fragment)>> backStack = new Stack<List<(bool, int, Fragment)>>();

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public IList<Fragment> Fragments => added.ToList();
        public int BackStackEntryCount => backStack.Count;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag);
        public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.Id == id);
        public bool ExecutePendingTransactions() => true;

        public void PopBackStack() => Host.RunOnUi(() =>
        {
            if (backStack.Count > 0)
            {
                foreach (var (add, container, fragment) in backStack.Pop().AsEnumerable().Reverse())
                {
                    Apply(!add, container, fragment);
                }
            }
        });

        internal void Run(List<(bool Add, int Container, Fragment Fragment)> ops, bool addToBackStack)
        {
            Host.Post(() =>
            {
                foreach (var (add, container, fragment) in ops)
                {
                    Apply(add, container, fragment);
                }
                if (addToBackStack)
                {
                    backStack.Push(ops);
                }
            });
        }

        void Apply(bool add, int container, Fragment fragment)
        {
            if (add && !added.Contains(fragment))
            {
                added.Add(fragment);
                fragment.Activity = activity;
                fragment.Id = container;
                fragment.Create(container == 0 ? null : activity.FindViewById<ViewGroup>(container));
                if (!activity.IsFinishing)
                {
                    fragment.IsResumed = true;
                    fragment.OnResume();
                }
            }
            else if (!add && added.Remove(fragment))
            {
                fragment.Destroy();
            }
        }

        internal void Resume()
        {
            foreach (var f in added.Where(f => !f.IsResumed).ToList())
            {
                f.IsResumed = true;
                f.OnResume();
            }
        }

        internal void Pause()
        {
            foreach (var f in added.Where(f => f.IsResumed).ToList())
            {
                f.IsResumed = false;
                f.OnPause();
            }
        }

        internal IEnumerable<Fragment> InContainer(int container) => added.Where(f => f.Id == container && container != 0);
    }

    public partial class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<(bool Add, int Container, Fragment Fragment)> ops = new List<(bool, int, Fragment)>();
        bool backStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            fragment.Tag = tag ?? fragment.Tag;
            ops.Add((true, containerViewId, fragment));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            foreach (var old in manager.InContainer(containerViewId))
            {
                ops.Add((false, containerViewId, old));
            }
            return Add(containerViewId, fragment, tag);
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            ops.Add((false, fragment.Id, fragment));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            backStack = true;
            return this;
        }

        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public int Commit()
        {
            manager.Run(ops.ToList(), backStack);
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();
    }
}

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public partial class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public const int ParentId = 0;

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public int TopToTop { get; set; } = -1;
            public int BottomToBottom { get; set; } = -1;
            public int StartToStart { get; set; } = -1;
            public int EndToEnd { get; set; } = -1;
        }
    }
}

namespace AndroidX.Core.Widget
{
    public partial class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    public static partial class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
        public static ColorStateList GetColorStateList(Context context, int id) => ColorStateList.ValueOf(context.Resources.GetColor(id));
        public static Drawable GetDrawable(Context context, int id) => Drawable.FromReference("@drawable/" + ResourceTable.Name(id));
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.App
{
    public static partial class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;
        public static void FinishAffinity(Android.App.Activity activity) => activity.FinishAffinity();
    }
}

namespace AndroidX.Core.View
{
    public static partial class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }
}

namespace AndroidX.CardView.Widget
{
    public partial class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Google.Android.Material.TextField
{
    public partial class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context)
        {
        }

        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Hint = (attrs as XmlAttributes)?.Text("hint");
        }

        public string Hint { get; set; }
        public string Error { get; set; }
    }

    public partial class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context)
        {
        }

        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
