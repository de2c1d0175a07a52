// Plain stand-in of the Android platform: Android.Widget - widgets keep their text, state, image source and listeners; toasts go to the device screen.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using AndroidStub;
using Java.Lang;

namespace Android.Widget
{
    public partial class TextView : View
    {
        ICharSequence text = new Java.Lang.String("");
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributes x)
            {
                text = new Java.Lang.String(x.Text("text") ?? "");
                Hint = x.Text("hint");
            }
        }

        /// <summary>
        /// defStyleAttr is ignored in this stub, whereas Android applies that default style to the
        /// view.
        /// </summary>
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public string Text
        {
            get => text.ToString();
            set => TextFormatted = new Java.Lang.String(value);
        }

        public ICharSequence TextFormatted
        {
            get => text;
            set
            {
                var old = text;
                var now = value ?? new Java.Lang.String("");
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length(), now.Length()));
                watchers.ToList().ForEach(w => w.BeforeTextChanged(old, 0, old.Length(), now.Length()));
                text = now;
                TextChanged?.Invoke(this, new TextChangedEventArgs(now, 0, old.Length(), now.Length()));
                watchers.ToList().ForEach(w => w.OnTextChanged(now, 0, old.Length(), now.Length()));
                var editable = new SpannableStringBuilder(now.ToString());
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
                watchers.ToList().ForEach(w => w.AfterTextChanged(editable));
            }
        }

        public string Hint { get; set; }
        public bool LinksClickable { get; set; } = true;
        public string Error { get; set; }
        public IMovementMethod MovementMethod { get; set; }
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; } = 14f;
        public ColorStateList TextColors { get; private set; }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public void SetText(string value) => Text = value;
        public void SetText(ICharSequence value, BufferType type) => TextFormatted = value;

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);
        public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);
        public void SetTextColor(ColorStateList colors) => TextColors = colors;
        /// <summary>
        /// This stub keeps no highlight colour, whereas Android uses it to draw selected text.
        /// </summary>
        public void SetHighlightColor(Color color)
        {
        }

        /// <summary>
        /// The style argument is dropped here. Android applies it, and gives a bold or italic face
        /// even when the typeface lacks one.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Background = new Drawable();
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Background ??= new Drawable();
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        /// <summary>
        /// The cursor never moves in this stub and no index is rejected. Android moves the
        /// selection and throws for an index outside the text.
        /// </summary>
        public void SetSelection(int index)
        {
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Background = new Drawable();
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Background ??= new Drawable();
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }
    }

    public abstract partial class CompoundButton : Button
    {
        bool isChecked;
        IOnCheckedChangeListener listener;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            isChecked = (attrs as XmlAttributes)?["checked"] == "true";
        }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    listener?.OnCheckedChanged(this, value);
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public ColorStateList ButtonTintList { get; set; }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;
        public virtual void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the state, then the click listeners run.</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        public interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>A radio button is only checked by a tap, never unchecked.</summary>
        public override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }
    }

    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributes x)
            {
                ImageSource = x["src"] ?? x["srcCompat"];
            }
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        /// <summary>What the image shows: "@drawable/name", a URL or file the app loaded, or null.</summary>
        public string ImageSource { get; internal set; }

        public void SetImageResource(int resId) => ImageSource = "@" + (ResourceTable.Find(resId) is { } r ? r.Type.ToLowerInvariant() + "/" + r.Name : resId.ToString());
        public void SetImageDrawable(Drawable drawable) => ImageSource = drawable?.Source;
        public void SetImageBitmap(Bitmap bitmap) => ImageSource = bitmap?.Source;
        public void SetImageURI(Android.Net.Uri uri) => ImageSource = uri?.ToString();
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public bool Indeterminate { get; set; } = true;
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
    }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Orientation Orientation { get; set; }
        /// <summary>
        /// Children are not repositioned here, whereas Android uses this gravity to place the
        /// layout's children.
        /// </summary>
        public void SetGravity(GravityFlags gravity)
        {
        }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
            public float Weight { get; set; }
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// This does nothing in the stub, whereas Android uses this gravity to place the layout's
        /// children.
        /// </summary>
        public void SetGravity(GravityFlags gravity)
        {
        }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Nothing scrolls in this stub and the result is always true. Android scrolls to the top
        /// or bottom edge and returns whether it acted.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) => true;
    }

    public enum FocusSearchDirection
    {
        Up = 33,
        Down = 130,
    }

    public partial interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event EventHandler Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    /// <summary>A list whose rows are the adapter's views; the device shows them and taps them with 'item'.</summary>
    public abstract partial class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public abstract IAdapter RawAdapter { get; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public int Count => RawAdapter?.Count ?? 0;

        /// <summary>
        /// The row views, asked from the adapter; a list (not a spinner's drop-down) keeps them as its children for the
        /// screen it shows, so that taps reach the views in its rows.
        /// </summary>
        public IList<View> Rows()
        {
            var rows = Enumerable.Range(0, Count).Select(i => RawAdapter.GetView(i, null, this)).ToList();
            if (this is AbsListView)
            {
                RemoveAllViews();
                rows.ForEach(AddView);
            }
            return rows;
        }

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual T Adapter { get; set; }
        public override IAdapter RawAdapter => Adapter;
    }

    public abstract partial class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public partial class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public partial class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public partial class Toast : Java.Lang.Object
    {
        string text;

        public Toast(Context context)
        {
        }

        public View View { get; set; }
        public ToastLength Duration { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { text = text, Duration = duration };
        public static Toast MakeText(Context context, ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);
        public void SetText(string s) => text = s;
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        /// <summary>
        /// No toast window appears. The text is reported through Host.Notice, or, when there is no
        /// text, the texts of the custom View are reported. Duration plays no part.
        /// </summary>
        public void Show() => Host.Notice("toast: " + (text ?? string.Join(" ", ViewText.Texts(View))));
        /// <summary>
        /// This does nothing here, whereas Android hides a toast that is showing or not yet shown.
        /// </summary>
        public void Cancel()
        {
        }
    }
}

namespace Android.Webkit
{
    public partial class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
    }

    public partial class WebViewClient : Java.Lang.Object
    {
    }

    /// <summary>A web view shows the address or data it was given; no page is rendered.</summary>
    public partial class WebView : Android.Widget.FrameLayout
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        WebViewClient client;

        public string Url { get; private set; }
        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>
        /// The page is "loaded" on the next turn of the UI thread, as a real load ends later: the client set by then
        /// (also one set just after this call) hears that it started and finished. A "javascript:" address runs in
        /// the page shown and loads nothing; an address that is a download goes to the download listener.
        /// </summary>
        public void LoadUrl(string url)
        {
            // A javascript: address is dropped here without running anything. Android runs the
            // script in the current page.
            if (url != null && url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (!Open(url))
            {
                return;
            }
            Url = url;
            Went(url);
            Host.Post(() =>
            {
                client?.OnPageStarted(this, url, null);
                client?.OnPageFinished(this, url);
            });
        }

        partial void Went(string url);

        /// <summary>
        /// Here encoding and historyUrl are ignored, and the client hears of no page load. Android
        /// loads the data as a page and calls the client as it does for any load.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => ShowData(baseUrl ?? "data:" + mimeType, data);
        public void SetWebViewClient(WebViewClient client) => this.client = client;
    }
}

namespace AndroidStub
{
    /// <summary>The texts a view tree shows, in order (for dialogs, toasts and list rows).</summary>
    public static partial class ViewText
    {
        public static IEnumerable<string> Texts(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            if (view is Android.Widget.TextView t && t.Text.Length > 0)
            {
                yield return t.Text;
            }
            if (view is ViewGroup g)
            {
                for (int i = 0; i < g.ChildCount; i++)
                {
                    foreach (var s in Texts(g.GetChildAt(i)))
                    {
                        yield return s;
                    }
                }
            }
        }
    }
}
