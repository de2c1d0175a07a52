// Plain stand-in of the Android platform and AndroidX RecyclerView for the sign-up screens: RecyclerView keeps one
// bound holder per row as its children (no recycling), Spinner selects a row of its adapter, ArrayAdapter inflates a text row.
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>A list whose rows are its adapter's bound holders, kept as its children and bound again when the data changes.</summary>
    public partial class RecyclerView : ViewGroup
    {
        Adapter adapter;
        readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context)
        {
        }

        /// <summary>From a layout: with the layout manager it names (app:layoutManager, a class's full name), as AndroidX's.</summary>
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var name = (attrs as AndroidStub.XmlAttributes)?["layoutManager"];
            if (name != null)
            {
                // Unlike AndroidX, which loads the named class through the app's class loader and
                // calls its (Context, AttributeSet, int, int) or no-argument constructor, this
                // stub looks the type up only in its own assembly, ignoring case, and calls a
                // (Context) constructor; an unknown name throws.
                SetLayoutManager((LayoutManager)Activator.CreateInstance(typeof(RecyclerView).Assembly.GetType(name, true, true), context));
            }
        }

        public LayoutManager GetLayoutManager() => layoutManager;
        LayoutManager layoutManager;
        public void SetLayoutManager(LayoutManager layout)
        {
            layoutManager = layout;
            if (layout != null)
            {
                layout.Owner = this;
            }
        }

        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null)
            {
                this.adapter.Changed -= Bind;
            }
            this.adapter = adapter;
            RemoveAllViews();
            holders.Clear();
            if (adapter != null)
            {
                adapter.Changed += Bind;
                adapter.OnAttachedToRecyclerView(this);
            }
            Bind();
        }

        /// <summary>Binds every row: a holder of the row's view type is reused, else created.</summary>
        void Bind()
        {
            int count = adapter?.ItemCount ?? 0;
            for (int i = 0; i < count; i++)
            {
                int type = adapter.GetItemViewType(i);
                if (i >= holders.Count || holders[i].ItemViewType != type)
                {
                    var holder = adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                    if (i < holders.Count)
                    {
                        RemoveView(holders[i].ItemView);
                        holders[i] = holder;
                    }
                    else
                    {
                        holders.Add(holder);
                    }
                    AddView(holder.ItemView, i);
                }
                holders[i].Position = i;
                adapter.OnBindViewHolder(holders[i], i);
            }
            while (holders.Count > count)
            {
                RemoveView(holders[count].ItemView);
                holders.RemoveAt(count);
            }
        }

        public abstract partial class Adapter : Java.Lang.Object
        {
            internal event Action Changed;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public void NotifyDataSetChanged() => Changed?.Invoke();
            /// <summary>
            /// NotifyItemChanged and NotifyItemRangeChanged bind every row again here, as
            /// NotifyDataSetChanged does; AndroidX rebinds only the rows named.
            /// </summary>
            public void NotifyItemChanged(int position) => Changed?.Invoke();
            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => Changed?.Invoke();
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }
            public int ItemViewType { get; internal set; }
            public int Position { get; internal set; } = -1;
            public int AdapterPosition => Position;
            public int LayoutPosition => Position;
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
        }
    }

    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
        {
        }

        /// <summary>
        /// reverseLayout is ignored in this stub; AndroidX keeps it and lays the rows out from the
        /// end.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
        }

        public int Orientation { get; set; } = Vertical;
    }

    /// <summary>The list differences; the adapter is told its whole data changed, which binds every row again.</summary>
    public partial class DiffUtil : Java.Lang.Object
    {
        /// <summary>
        /// No comparison runs here, because the callback's methods are never called; AndroidX calls
        /// them to work out inserts, removals, moves and changes.
        /// </summary>
        public static DiffResult CalculateDiff(Callback cb) => new DiffResult { callback = cb };

        public abstract partial class Callback : Java.Lang.Object
        {
            public abstract int OldListSize { get; }
            public abstract int NewListSize { get; }
            public abstract bool AreItemsTheSame(int oldItemPosition, int newItemPosition);
            public abstract bool AreContentsTheSame(int oldItemPosition, int newItemPosition);
        }

        public partial class DiffResult : Java.Lang.Object
        {
            internal Callback callback;

            public void DispatchUpdatesTo(RecyclerView.Adapter adapter) => adapter.NotifyDataSetChanged();

            /// <summary>The callback is told that every row of the new list changed.</summary>
            public void DispatchUpdatesTo(IListUpdateCallback updateCallback) => updateCallback.OnChanged(0, callback.NewListSize, null);
        }
    }

    public interface IListUpdateCallback
    {
        void OnInserted(int position, int count);
        void OnRemoved(int position, int count);
        void OnMoved(int fromPosition, int toPosition);
        void OnChanged(int position, int count, Java.Lang.Object payload);
    }
}

namespace Android.Views
{
    public partial class View
    {
        /// <summary>Kept for the keys the device would send; the device types whole texts, so no key reaches it.</summary>
        public void SetOnKeyListener(IOnKeyListener l) => keyListener = l;
        IOnKeyListener keyListener;

        public interface IOnKeyListener
        {
            bool OnKey(View v, Keycode keyCode, KeyEvent e);
        }
    }
}

namespace Android.Widget
{
    public partial class AdapterView
    {
        public partial class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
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

    public interface ISpinnerAdapter : IAdapter
    {
    }

    /// <summary>A drop-down of its adapter's rows; the device's 'item' on it selects a row. A new adapter selects its first row.</summary>
    public partial class Spinner : AdapterView<ISpinnerAdapter>
    {
        int selected = -1;

        public Spinner(Context context) : base(context)
        {
            ItemClick += (s, e) => SetSelection(e.Position);
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ItemClick += (s, e) => SetSelection(e.Position);
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                base.Adapter = value;
                selected = -1;
                SetSelection(0);
            }
        }

        public int SelectedItemPosition => selected;
        public long SelectedItemId => selected >= 0 ? Adapter.GetItemId(selected) : long.MinValue;
        public Java.Lang.Object SelectedItem => selected >= 0 ? Adapter.GetItem(selected) : null;

        /// <summary>Selects a row and, when the selection changes, tells ItemSelected.</summary>
        public void SetSelection(int position)
        {
            if (position < 0 || position >= Count || position == selected)
            {
                return;
            }
            selected = position;
            // The view passed with the event is always null here; on Android it is the selected
            // row's view.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, SelectedItemId));
        }
    }

    /// <summary>Rows of the items' texts in a text row layout.</summary>
    public partial class ArrayAdapter<T> : BaseAdapter, ISpinnerAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly IList<T> objects;

        public ArrayAdapter(Context context, int resource, IList<T> objects)
        {
            this.context = context;
            this.resource = resource;
            this.objects = objects;
        }

        /// <summary>
        /// The body is empty here, so the drop-down rows use the same layout as the row itself;
        /// Android keeps this layout for the drop-down rows.
        /// </summary>
        public void SetDropDownViewResource(int resource)
        {
        }

        public override int Count => objects.Count;
        public override Java.Lang.Object GetItem(int position) => objects[position] as Java.Lang.Object ?? objects[position]?.ToString();
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            // With no field id, Android requires the row to be a TextView and throws
            // IllegalStateException otherwise; this stub also tries a child with the id Text1, and
            // if there is none it returns the row unchanged.
            if ((view as TextView ?? view.FindViewById(Android.Resource.Id.Text1) as TextView) is TextView text)
            {
                text.Text = objects[position]?.ToString();
            }
            return view;
        }
    }
}

namespace Android.Text.Style
{
    public partial class StyleSpan : CharacterStyle
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style)
        {
            Style = style;
        }

        public Android.Graphics.TypefaceStyle Style { get; }
    }
}

namespace Microsoft.Identity.Client
{
    /// <summary>MSAL's Android hand-over of a sign-in activity's result; no MSAL sign-in activity runs here, so none is taken.</summary>
    public static class AuthenticationContinuationHelper
    {
        public static bool SetAuthenticationContinuationEventArgs(int requestCode, Android.App.Result resultCode, Android.Content.Intent data) => false;
    }
}
