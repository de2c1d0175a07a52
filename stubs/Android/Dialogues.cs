// Stand-in for the parts of the Android platform and its libraries that the dialogue screens use:
// seek bars, radio groups, touch and accessibility listeners, animators (which finish
// at once), RecyclerView's ItemTouchHelper (rows reordered by the device's drag command), Material's
// bottom sheet, AppCompat's alert dialog and the web view client's callbacks.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using AndroidStub;

namespace Android.Widget
{
    /// <summary>A slider: its value is set by the device's slide command, as a user's drag would.</summary>
    public partial class SeekBar : ProgressBar
    {
        IOnSeekBarChangeListener listener;

        public SeekBar(Context context) : base(context)
        {
            Indeterminate = false;
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Indeterminate = false;
            if (int.TryParse((attrs as XmlAttributes)?["max"], out int max))
            {
                Max = max;
            }
        }

        public int Min { get; set; }
        public Android.Content.Res.ColorStateList ThumbTintList { get; set; }
        public Drawable ProgressDrawable { get; set; }
        public Drawable Thumb { get; set; }
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => listener = l;

        /// <summary>A user's drag to the value given (kept within Min..Max): touch, change, release.</summary>
        public void Slide(int value)
        {
            listener?.OnStartTrackingTouch(this);
            Progress = Math.Max(Min, Math.Min(Max, value));
            listener?.OnProgressChanged(this, Progress, true);
            listener?.OnStopTrackingTouch(this);
        }

        public interface IOnSeekBarChangeListener
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
    }

    /// <summary>Radio buttons of which one at most is checked; checking one unchecks the others.</summary>
    public partial class RadioGroup : LinearLayout
    {
        bool settling;

        public RadioGroup(Context context) : base(context)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int CheckedRadioButtonId { get; private set; } = -1;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            if (child is RadioButton button)
            {
                if (button.Checked)
                {
                    CheckedRadioButtonId = button.Id;
                }
                button.CheckedChange += (s, e) =>
                {
                    if (e.IsChecked && !settling)
                    {
                        Select(button);
                    }
                };
            }
        }

        public void Check(int id)
        {
            if (FindViewById(id) is RadioButton button)
            {
                if (button.Checked)
                {
                    Select(button);
                }
                else
                {
                    button.Checked = true;
                }
            }
        }

        public void ClearCheck()
        {
            settling = true;
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton b)
                {
                    b.Checked = false;
                }
            }
            settling = false;
            CheckedRadioButtonId = -1;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(-1));
        }

        void Select(RadioButton button)
        {
            settling = true;
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton b && b != button)
                {
                    b.Checked = false;
                }
            }
            settling = false;
            CheckedRadioButtonId = button.Id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }
}

namespace Android.Views
{
    public partial class MotionEvent
    {
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        /// <summary>
        /// Coordinates are always 0 here, while Android reports where the touch happened.
        /// </summary>
        public float GetX() => 0;
        public float GetY() => 0;
        public float RawX => 0;
        public float RawY => 0;
    }

    public partial class View
    {
        IOnTouchListener touchListener;
        AccessibilityDelegate accessibilityDelegate;

        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;
        public void SetAccessibilityDelegate(AccessibilityDelegate d) => accessibilityDelegate = d;

        public void SendAccessibilityEvent(EventTypes eventType)
        {
            accessibilityDelegate?.OnInitializeAccessibilityEvent(this, new AccessibilityEvent { EventType = eventType });
        }

        /// <summary>A touch reaches the view's touch listener first; a tap (Up) not consumed there clicks it.</summary>
        public bool DispatchTouch(MotionEventActions action)
        {
            var handled = touchListener?.OnTouch(this, new MotionEvent { Action = action }) == true;
            if (!handled && action == MotionEventActions.Up)
            {
                return PerformClick();
            }
            return handled;
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public partial class AccessibilityDelegate : Java.Lang.Object
        {
            public virtual void OnInitializeAccessibilityEvent(View host, AccessibilityEvent e)
            {
            }
        }
    }

    public sealed partial class ViewTreeObserver
    {
        /// <summary>
        /// Pre-draw, draw and scroll listeners are dropped and never called here; Android calls
        /// them during layout, drawing and scrolling.
        /// </summary>
        public void AddOnPreDrawListener(IOnPreDrawListener listener)
        {
        }

        public void RemoveOnPreDrawListener(IOnPreDrawListener listener)
        {
        }

        public void AddOnDrawListener(IOnDrawListener listener)
        {
        }

        public void RemoveOnDrawListener(IOnDrawListener listener)
        {
        }

        public void AddOnScrollChangedListener(IOnScrollChangedListener listener)
        {
        }

        public void RemoveOnScrollChangedListener(IOnScrollChangedListener listener)
        {
        }

        public interface IOnPreDrawListener
        {
            bool OnPreDraw();
        }

        public interface IOnDrawListener
        {
            void OnDraw();
        }

        public interface IOnScrollChangedListener
        {
            void OnScrollChanged();
        }
    }
}

namespace Android.Animation
{
    /// <summary>An animation; it ends at once (nothing is drawn), leaving its target as it was.</summary>
    public partial class Animator : Java.Lang.Object
    {
        public Java.Lang.Object Target { get; private set; }
        public virtual void SetTarget(Java.Lang.Object target) => Target = target;
        public virtual Animator SetDuration(long duration) => this;
        public virtual void Start()
        {
        }
    }

    public partial class AnimatorSet : Animator
    {
    }

    public partial class ValueAnimator : Animator
    {
        public void SetInterpolator(ITimeInterpolator value)
        {
        }
    }

    public interface ITimeInterpolator
    {
    }

    public partial class ObjectAnimator : ValueAnimator
    {
        /// <summary>
        /// The property name and values are ignored, so nothing about the target changes; Android
        /// animates the named property through the values.
        /// </summary>
        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
        {
            var animator = new ObjectAnimator();
            animator.SetTarget(target);
            return animator;
        }

        public new ObjectAnimator SetDuration(long duration) => this;
    }

    public static partial class AnimatorInflater
    {
        /// <summary>
        /// The id is ignored and an empty set comes back, while Android inflates the animator
        /// resource.
        /// </summary>
        public static Animator LoadAnimator(Context context, int id) => new AnimatorSet();
    }
}

namespace Android.Views.Animations
{
    public partial class AccelerateDecelerateInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator
    {
    }
}

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>
    /// Drag to reorder: attached to a list, it takes the device's drag command (a row moved from one
    /// place to another) and tells its callback as a user's long press and drag would.
    /// </summary>
    public partial class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int ActionStateIdle = 0;
        public const int ActionStateSwipe = 1;
        public const int ActionStateDrag = 2;
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;

        readonly Callback callback;

        public ItemTouchHelper(Callback callback)
        {
            this.callback = callback;
        }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (Attached != null)
            {
                Attached.TouchHelper = null;
            }
            Attached = recyclerView;
            if (recyclerView != null)
            {
                recyclerView.TouchHelper = this;
            }
        }

        internal RecyclerView Attached { get; private set; }

        /// <summary>
        /// Nothing happens here; Android starts a drag of the row. Drags come only through Drag.
        /// </summary>
        public void StartDrag(RecyclerView.ViewHolder viewHolder)
        {
        }

        /// <summary>The row at from is dragged over its neighbours to to; false if the rows can't be dragged.</summary>
        public bool Drag(int from, int to)
        {
            var list = Attached;
            var holder = list.HolderAt(from);
            if (holder == null || list.HolderAt(to) == null || !callback.IsLongPressDragEnabled
                || (callback.GetMovementFlags(list, holder) >> 16 & (Up | Down)) == 0)
            {
                return false;
            }
            callback.OnSelectedChanged(holder, ActionStateDrag);
            int step = to > from ? 1 : -1;
            for (int i = from; i != to; i += step)
            {
                var target = list.HolderAt(i + step);
                if (!callback.OnMove(list, list.HolderAt(i), target))
                {
                    break;
                }
            }
            var dropped = list.HolderAt(to);
            callback.OnSelectedChanged(null, ActionStateIdle);
            callback.ClearView(list, dropped);
            return true;
        }

        public abstract partial class Callback : Java.Lang.Object
        {
            public virtual bool IsLongPressDragEnabled => true;
            public virtual bool IsItemViewSwipeEnabled => true;
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
            {
            }

            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
            }

            /// <summary>Drag directions in the second byte pair, swipe directions in the first.</summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => dragFlags << 16 | swipeFlags;
        }
    }

    public partial class RecyclerView
    {
        internal ItemTouchHelper TouchHelper { get; set; }

        /// <summary>The device's drag: the row at from dragged to the place of the row at to, if the list takes drags.</summary>
        public bool DragRow(int from, int to) => TouchHelper?.Drag(from, to) == true;

        internal ViewHolder HolderAt(int position) => position >= 0 && position < holders.Count ? holders[position] : null;
    }
}

namespace Google.Android.Material.BottomSheet
{
    /// <summary>A sheet from the bottom of the screen, shown as a dialog.</summary>
    public partial class BottomSheetDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
    }
}

namespace AndroidX.Fragment.App
{
    public partial class DialogFragment
    {
        /// <summary>The theme of the fragment's dialog (no style is applied here).</summary>
        public virtual int Theme => 0;
    }
}

namespace Android.Webkit
{
    public partial class WebViewClient
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }
}

namespace Android.App
{
    public partial class Activity
    {
        /// <summary>A released key; Back calls OnBackPressed.</summary>
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }
    }
}

namespace Android.Text
{
    /// <summary>The base of SpannableString as the platform's binding names it.</summary>
    public abstract partial class SpannableStringInternal : Java.Lang.Object
    {
        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) => ((SpannableString)this).GetSpans(start, end, type);
        public int Length() => ((SpannableString)this).Length();
        public int GetSpanStart(Java.Lang.Object what) => ((SpannableString)this).GetSpanStart(what);
        public int GetSpanEnd(Java.Lang.Object what) => ((SpannableString)this).GetSpanEnd(what);
    }

    public partial class SpannableString
    {
        public SpannableString(Java.Lang.ICharSequence source) : this(source?.ToString())
        {
            if (source is SpannableString s)
            {
                Spans.AddRange(s.Spans);
            }
        }
    }

    public static partial class TextUtils
    {
        public enum TruncateAt
        {
            Start,
            Middle,
            End,
            Marquee,
        }
    }

    /// <summary>A text's lines; a text is laid out as one line per line break here.</summary>
    public partial class Layout : Java.Lang.Object
    {
        readonly string text;

        internal Layout(string text)
        {
            this.text = text ?? "";
        }

        public int LineCount => text.Split('\n').Length;

        public int GetLineEnd(int line)
        {
            var lines = text.Split('\n');
            int end = 0;
            for (int i = 0; i <= line && i < lines.Length; i++)
            {
                end += lines[i].Length + (i < lines.Length - 1 ? 1 : 0);
            }
            return Math.Min(end, text.Length);
        }
    }
}

namespace Android.Text.Format
{
    public static partial class DateFormat
    {
        /// <summary>
        /// Always true here, while Android follows the user's 12- or 24-hour setting.
        /// </summary>
        public static bool Is24HourFormat(Context context) => true;
    }
}

namespace Android.Widget
{
    public partial class TextView : ViewTreeObserver.IOnPreDrawListener
    {
        public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public Android.Text.Layout Layout => new Android.Text.Layout(Text);
        public int LineCount => Layout.LineCount;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;
        public virtual bool OnPreDraw() => true;
    }

    public partial class EditText
    {
        public bool FocusableInTouchMode { get; set; } = true;
    }

    public partial class ImageView
    {
        public ScaleType Scale { get; private set; }
        public void SetScaleType(ScaleType scaleType) => Scale = scaleType;

        public sealed partial class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType FitCenter = new ScaleType(), CenterCrop = new ScaleType(), FitXy = new ScaleType(), Center = new ScaleType(), CenterInside = new ScaleType();
        }
    }

    public partial class LinearLayout
    {
        public new partial class LayoutParams
        {
            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        public bool HorizontalScrollBarEnabled { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public float CameraDistance { get; private set; }
        public void SetCameraDistance(float distance) => CameraDistance = distance;
    }
}

namespace Android.Views.Accessibility
{
    public partial class AccessibilityEvent
    {
        public string ContentDescription { get; set; }
    }
}

namespace Android.Webkit
{
    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2,
    }

    public partial class WebSettings
    {
        public bool BuiltInZoomControls { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        /// <summary>
        /// The setting is ignored here and not kept anywhere.
        /// </summary>
        public void SetSupportZoom(bool support)
        {
        }
    }

    public partial class WebChromeClient : Java.Lang.Object
    {
    }

    public partial class WebView
    {
        public WebChromeClient ChromeClient { get; private set; }
        public IDictionary<string, string> Headers { get; private set; }

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            Headers = additionalHttpHeaders;
            LoadUrl(url);
        }

        public void SetWebChromeClient(WebChromeClient client) => ChromeClient = client;
    }
}

namespace AndroidX.Core.Widget
{
    public partial class NestedScrollView
    {
        public int ScrollY { get; set; }
        /// <summary>
        /// Always false here, so the view never reports room to scroll, whereas Android checks the
        /// content's height against the view's.
        /// </summary>
        public bool CanScrollVertically(int direction) => false;
        /// <summary>
        /// ScrollY is left unchanged even though the call reports success; Android scrolls to the
        /// top or bottom and returns whether it moved.
        /// </summary>
        public bool FullScroll(int direction) => true;
    }

    public static partial class TextViewCompat
    {
        public const int AutoSizeTextTypeNone = 0;
        public const int AutoSizeTextTypeUniform = 1;

        /// <summary>
        /// Both auto-size calls are ignored, so the text size never changes here, unlike on
        /// Android.
        /// </summary>
        public static void SetAutoSizeTextTypeWithDefaults(Android.Widget.TextView textView, int autoSizeTextType)
        {
        }

        public static void SetAutoSizeTextTypeUniformWithConfiguration(Android.Widget.TextView textView, int autoSizeMinTextSize, int autoSizeMaxTextSize, int autoSizeStepGranularity, int unit)
        {
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public bool HasFixedSize { get; set; }
        public void SetItemViewCacheSize(int size)
        {
        }

        /// <summary>
        /// The list jumps straight to the position instead of scrolling smoothly as on Android.
        /// </summary>
        public void SmoothScrollToPosition(int position) => firstShown = position;

        public abstract partial class Adapter
        {
            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed?.Invoke();
        }
    }
}

namespace Bumptech.Glide.Request
{
    public partial class RequestOptions
    {
        /// <summary>
        /// The transformation is ignored and plain options are returned, whereas Glide applies the
        /// transformation to the loaded bitmap.
        /// </summary>
        public static RequestOptions BitmapTransform(Bumptech.Glide.Load.Resource.Bitmap.BitmapTransformation transformation) => new RequestOptions();
    }
}

namespace Bumptech.Glide.Load.Resource.Bitmap
{
    public abstract partial class BitmapTransformation : Java.Lang.Object
    {
    }

    public partial class RoundedCorners : BitmapTransformation
    {
        /// <summary>
        /// The radius is ignored and no rounding is ever applied here.
        /// </summary>
        public RoundedCorners(int roundingRadius)
        {
        }
    }
}

namespace Java.Lang
{
    public sealed partial class Class
    {
        public Reflect.Field GetDeclaredField(string name) => new Reflect.Field(Type, name);
    }
}

namespace Java.Lang.Reflect
{
    /// <summary>A field of a class, looked up by name among its .NET fields.</summary>
    public sealed partial class Field : Java.Lang.Object
    {
        readonly System.Reflection.FieldInfo field;

        internal Field(Type type, string name)
        {
            // Only instance fields are found, including public ones inherited from base types,
            // while Java's getDeclaredField also returns static fields but only those the class
            // itself declares.
            field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                ?? throw new NoSuchFieldException(name);
        }

        /// <summary>
        /// The flag is stored but never checked; Java throws IllegalAccessException for a private
        /// field that is not made accessible.
        /// </summary>
        public bool Accessible { get; set; }
        public Java.Lang.Object Get(Java.Lang.Object obj) => field.GetValue(obj) as Java.Lang.Object;
        public void Set(Java.Lang.Object obj, Java.Lang.Object value) => field.SetValue(obj, value);
    }

    public partial class NoSuchFieldException : Java.Lang.Exception
    {
        public NoSuchFieldException(string message) : base(message)
        {
        }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class Fragment
    {
        /// <summary>The fragment whose child this one is (a page of a fragment's pager), else null.</summary>
        public Fragment ParentFragment { get; internal set; }
    }
}

namespace AndroidX.ViewPager2.Adapter
{
    public abstract partial class FragmentStateAdapter
    {
        readonly AndroidX.Fragment.App.Fragment parent;

        /// <summary>Pages that are the child fragments of a fragment.</summary>
        protected FragmentStateAdapter(AndroidX.Fragment.App.Fragment fragment) : this(fragment.Activity)
        {
            parent = fragment;
        }
    }
}
