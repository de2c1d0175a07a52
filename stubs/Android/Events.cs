// Plain stand-in of the Android platform and libraries for the event choice screens: RecyclerView's
// decorations and positions, SwipeRefreshLayout, ViewPager2 with FragmentStateAdapter (the current page is shown, pages are
// made when first shown), PopupWindow, GradientDrawable, Glide's options and Google Maps (the map keeps its markers and
// shows them as text; nothing is drawn).
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStub;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        /// <summary>
        /// Decorations are not kept or drawn in this stub, and RemoveItemDecoration likewise does
        /// nothing; the real RecyclerView draws each added decoration.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor)
        {
        }

        public void RemoveItemDecoration(ItemDecoration decor)
        {
        }

        /// <summary>
        /// The list does not move in this stub, unlike the real RecyclerView, which scrolls to the
        /// position.
        /// </summary>
        public void ScrollToPosition(int position)
        {
        }

        public partial class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public partial class State : Java.Lang.Object
        {
        }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    /// <summary>Pull to refresh: Refreshing shows the spinner; the device's refresh pulls it.</summary>
    public partial class SwipeRefreshLayout : Android.Widget.FrameLayout
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler Refresh;
        public bool Refreshing { get; set; }

        /// <summary>A finger pulls the list down: the spinner shows and the listeners are told.</summary>
        public void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace AndroidX.ViewPager2.Adapter
{
    /// <summary>Pages that are fragments: a page is a frame into which the page's fragment is added when it is bound.</summary>
    public abstract partial class FragmentStateAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        readonly AndroidX.Fragment.App.FragmentActivity activity;

        protected FragmentStateAdapter(AndroidX.Fragment.App.FragmentActivity fragmentActivity)
        {
            activity = fragmentActivity;
        }

        public abstract AndroidX.Fragment.App.Fragment CreateFragment(int position);

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
            new FragmentViewHolder(new FrameLayout(parent.Context));

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var page = CreateFragment(position);
            page.ParentFragment = parent;
            activity.SupportFragmentManager.AddNow((ViewGroup)holder.ItemView, page);
        }
    }

    public partial class FragmentViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public FragmentViewHolder(View itemView) : base(itemView)
        {
        }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    /// <summary>Shows one page of its adapter at a time; a page is made when it is first shown (after the caller's work, as at layout).</summary>
    public partial class ViewPager2 : ViewGroup
    {
        readonly Dictionary<int, AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder> pages = new Dictionary<int, AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder>();
        AndroidX.RecyclerView.Widget.RecyclerView.Adapter adapter;

        public ViewPager2(Context context) : base(context)
        {
        }

        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool UserInputEnabled { get; set; } = true;
        public int CurrentItem { get; private set; }

        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                pages.Clear();
                RemoveAllViews();
                CurrentItem = 0;
                Host.Post(ShowCurrent);
            }
        }

        /// <summary>
        /// smoothScroll is ignored and the page is switched without animation. Pages once made stay
        /// in the pager, hidden rather than recycled.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            CurrentItem = Math.Max(0, Math.Min(item, (adapter?.ItemCount ?? 1) - 1));
            Host.Post(ShowCurrent);
        }

        void ShowCurrent()
        {
            if (adapter == null || adapter.ItemCount == 0)
            {
                return;
            }
            if (!pages.ContainsKey(CurrentItem))
            {
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(CurrentItem));
                holder.Position = CurrentItem;
                pages[CurrentItem] = holder;
                AddView(holder.ItemView);
                adapter.OnBindViewHolder(holder, CurrentItem);
            }
            foreach (var page in pages)
            {
                page.Value.ItemView.Visibility = page.Key == CurrentItem ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class Fragment
    {
        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }
    }

    public partial class FragmentManager
    {
        /// <summary>Adds a fragment into a view that is not found by id (a pager's page) at once.</summary>
        internal void AddNow(ViewGroup container, Fragment fragment)
        {
            if (added.Contains(fragment))
            {
                return;
            }
            added.Add(fragment);
            fragment.Activity = activity;
            fragment.Create(container);
            if (!activity.IsFinishing)
            {
                fragment.IsResumed = true;
                fragment.OnResume();
            }
        }
    }

    public partial class FragmentContainerView : FrameLayout
    {
        public FragmentContainerView(Context context) : base(context)
        {
        }

        public FragmentContainerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static partial class DrawableCompat
    {
        /// <summary>
        /// A null drawable is ignored here, unlike AndroidX, which throws.
        /// </summary>
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable?.SetTint(tint);
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets, by name; nothing is read from them here.</summary>
    public partial class AssetManager : Java.Lang.Object
    {
    }
}

namespace Android.Content
{
    public partial class Context
    {
        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();

        /// <summary>The broadcast reaches the receivers registered for its action (RegisterReceiver).</summary>
        public void SendBroadcast(Intent intent) => Host.SendBroadcast(intent);
    }
}

namespace Android.Graphics
{
    public partial class Canvas : Java.Lang.Object
    {
    }

    public partial class Typeface
    {
        /// <summary>The font file the typeface was made from.</summary>
        public string Source { get; private set; }
        /// <summary>
        /// Only the path is kept; the real call reads the font asset and throws when it is missing.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface { Source = path };
    }

    public partial class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcIn = 5,
            SrcAtop = 9,
        }
    }

    public partial class ColorFilter : Java.Lang.Object
    {
    }

    public partial class PorterDuffColorFilter : ColorFilter
    {
        /// <summary>
        /// The mode is ignored, so only the colour is kept.
        /// </summary>
        public PorterDuffColorFilter(int color, PorterDuff.Mode mode)
        {
            Color = new Color(color);
        }

        public Color Color { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
    }

    public partial class Drawable
    {
        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }
    }

    /// <summary>A shape filled with a colour; its colour stands for it.</summary>
    public partial class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public float CornerRadius { get; private set; }
        public void SetShape(ShapeType shape) => Shape = shape;
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetColor(int argb) => Source = new Color(argb).ToString();

        /// <summary>
        /// Strokes are not kept or drawn in this stub; the real GradientDrawable draws the border.
        /// </summary>
        public void SetStroke(int width, int color)
        {
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        public bool Selected { get; set; }
        public bool Activated { get; set; }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
    }
}

namespace Android.Widget
{
    public partial class ImageView
    {
        public ColorFilter ColorFilter { get; private set; }
        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;

        /// <summary>What the image shows, as a drawable.</summary>
        public Drawable Drawable => ImageSource == null ? null : new Drawable { Source = ImageSource };
    }

    public partial class TextView
    {
        /// <summary>The keyboard's action key; the device has no keyboard, so it is not pressed.</summary>
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>
        /// The drawables are dropped in this stub; the real TextView shows them beside the text.
        /// </summary>
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
        }

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public partial class ProgressBar
    {
        public Android.Content.Res.ColorStateList ProgressTintList { get; set; }
        public Android.Content.Res.ColorStateList IndeterminateTintList { get; set; }
        /// <summary>
        /// animate is ignored and the value is set at once.
        /// </summary>
        public void SetProgress(int progress, bool animate) => Progress = progress;
    }

    /// <summary>A view shown beside another; it is kept, not drawn.</summary>
    public partial class PopupWindow : Java.Lang.Object
    {
        public PopupWindow(View contentView, int width, int height, bool focusable)
        {
            ContentView = contentView;
            Focusable = focusable;
        }

        public View ContentView { get; }
        public bool Focusable { get; set; }
        public bool OutsideTouchable { get; set; }
        public bool IsShowing { get; private set; }
        /// <summary>
        /// The anchor and offsets are ignored, as are the width and height given to the
        /// constructor.
        /// </summary>
        public void ShowAsDropDown(View anchor, int xoff, int yoff) => Show();
        public void Dismiss() => Hide();
    }
}

namespace Android.App
{
    public partial class ActionBar : Java.Lang.Object
    {
        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}

namespace Android.Views
{
    public static partial class ViewParentExtensions
    {
        /// <summary>Touches are not intercepted here; nothing to do.</summary>
        public static void RequestDisallowInterceptTouchEvent(this IViewParent parent, bool disallowIntercept)
        {
        }
    }
}

namespace Bumptech.Glide
{
    public partial class RequestBuilder
    {
        /// <summary>
        /// Options, cache skipping and disk strategy are all ignored here; Glide would apply them
        /// to the load.
        /// </summary>
        public RequestBuilder Apply(Bumptech.Glide.Request.RequestOptions options) => this;
        public RequestBuilder SkipMemoryCache(bool skip) => this;
        public RequestBuilder SetDiskCacheStrategy(Bumptech.Glide.Load.Engine.DiskCacheStrategy strategy) => this;
    }
}

namespace Bumptech.Glide.Request
{
    public partial class RequestOptions : Java.Lang.Object
    {
        /// <summary>
        /// Gives plain options with no circle crop, unlike Glide.
        /// </summary>
        public static RequestOptions CircleCropTransform() => new RequestOptions();
    }
}

namespace Bumptech.Glide.Load.Engine
{
    public partial class DiskCacheStrategy : Java.Lang.Object
    {
        public static DiskCacheStrategy All { get; } = new DiskCacheStrategy();
    }
}

namespace Android.Gms.Maps.Model
{
    public partial class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => string.Create(System.Globalization.CultureInfo.InvariantCulture, $"{Latitude}, {Longitude}");
    }

    public partial class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }
    }

    public partial class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions options)
        {
            Position = options.Position;
            Title = options.Title;
        }

        public LatLng Position { get; }
        public string Title { get; }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public interface IOnMapsSdkInitializedCallback
    {
        void OnMapsSdkInitialized(MapsInitializer.Renderer renderer);
    }

    public static partial class MapsInitializer
    {
        public enum Renderer
        {
            Legacy = 0,
            Latest = 1,
        }

        /// <summary>
        /// The callback runs before Initialize returns and is handed the preferred renderer
        /// unchanged; the real SDK reports the renderer it actually uses.
        /// </summary>
        public static int Initialize(Context context, Renderer preferredRenderer, IOnMapsSdkInitializedCallback callback)
        {
            callback?.OnMapsSdkInitialized(preferredRenderer);
            return 0;
        }
    }

    public partial class GoogleMapOptions : Java.Lang.Object
    {
        /// <summary>
        /// All three options are ignored and the map looks the same whatever is passed.
        /// </summary>
        public GoogleMapOptions InvokeMapType(int mapType) => this;
        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) => this;
        public GoogleMapOptions InvokeCompassEnabled(bool enabled) => this;
    }

    public partial class CameraUpdate : Java.Lang.Object
    {
        internal LatLng Target;
    }

    public static partial class CameraUpdateFactory
    {
        /// <summary>
        /// The zoom is dropped in this stub; only the target is kept.
        /// </summary>
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Target = latLng };
    }

    /// <summary>The map: its markers and camera, shown as a line of text in the map's view.</summary>
    public partial class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;
        readonly TextView view;
        readonly List<Marker> markers = new List<Marker>();
        LatLng camera;
        IOnCameraIdleListener idle;

        internal GoogleMap(TextView view)
        {
            this.view = view;
        }

        public interface IOnCameraMoveListener
        {
            void OnCameraMove();
        }

        public interface IOnCameraIdleListener
        {
            void OnCameraIdle();
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options);
            markers.Add(marker);
            Show();
            return marker;
        }

        /// <summary>
        /// The listener is not stored, so camera moves are never reported, unlike the real map.
        /// </summary>
        public void SetOnCameraMoveListener(IOnCameraMoveListener listener)
        {
        }

        public void SetOnCameraIdleListener(IOnCameraIdleListener listener) => idle = listener;

        /// <summary>
        /// The idle listener is called at once, inside MoveCamera, rather than after the camera
        /// settles as on a real map.
        /// </summary>
        public void MoveCamera(CameraUpdate update)
        {
            camera = update.Target;
            Show();
            idle?.OnCameraIdle();
        }

        void Show() => view.Text = "map at " + camera + string.Concat(markers.Select(m => "; marker " + m.Title + " (" + m.Position + ")"));
    }

    /// <summary>A map fragment; the map is handed to the callback once its view exists.</summary>
    public partial class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        readonly List<IOnMapReadyCallback> callbacks = new List<IOnMapReadyCallback>();
        GoogleMap map;

        /// <summary>
        /// The options are ignored in this stub.
        /// </summary>
        public static SupportMapFragment NewInstance(GoogleMapOptions options) => new SupportMapFragment();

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
            var text = new TextView(Activity);
            map = new GoogleMap(text);
            foreach (var callback in callbacks)
            {
                Host.Post(() => callback.OnMapReady(map));
            }
            callbacks.Clear();
            return text;
        }
    }
}
