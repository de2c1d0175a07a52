// Plain stand-in of the Android platform for the launcher screens: the untyped array
// adapter over a list of any items, and the filter every array adapter offers (IFilterable), which
// counts the rows whose text starts with the typed text; a view's tags kept by key; the views' text
// alignment values; a pop-up window shown over its activity (the device draws it and its views take
// taps) until it is dismissed or Back closes it.
using Android.Content;
using Java.Lang;

namespace Android.Widget
{
    public partial class ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, System.Collections.Generic.IEnumerable<object> objects)
            : base(context, resource, objects.Select(o => o?.ToString()).ToList())
        {
        }
    }

    public partial class ArrayAdapter<T> : IFilterable
    {
        ArrayFilter filter;

        public virtual Filter Filter => filter ??= new ArrayFilter(this);

        /// <summary>Counts the items whose text starts with the constraint, as Android's array filter matches them.</summary>
        class ArrayFilter : Filter
        {
            readonly ArrayAdapter<T> adapter;

            public ArrayFilter(ArrayAdapter<T> adapter)
            {
                this.adapter = adapter;
            }

            protected override FilterResults PerformFiltering(ICharSequence constraint)
            {
                string prefix = constraint?.ToString() ?? "";
                int count = adapter.objects.Count(o => (o?.ToString() ?? "").StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase));
                return new FilterResults { Count = count };
            }

            protected override void PublishResults(ICharSequence constraint, FilterResults results)
            {
                adapter.NotifyDataSetChanged();
            }
        }
    }
}

namespace Android.Widget
{
    public partial class PopupWindow
    {
        /// <summary>The activity the pop-up shows over.</summary>
        public Android.App.Activity Owner { get; private set; }

        void Show()
        {
            IsShowing = true;
            Owner = AndroidStub.Host.Top;
            AndroidStub.Host.Popups.Remove(this);
            AndroidStub.Host.Popups.Add(this);
        }

        void Hide()
        {
            IsShowing = false;
            AndroidStub.Host.Popups.Remove(this);
        }
    }
}

namespace AndroidStub
{
    public static partial class Host
    {
        public static readonly List<Android.Widget.PopupWindow> Popups = new List<Android.Widget.PopupWindow>();

        /// <summary>The pop-up windows on screen: those over the top activity.</summary>
        public static IEnumerable<Android.Widget.PopupWindow> ShownPopups => Popups.Where(p => p.Owner == Top).ToList();
    }
}

namespace Android.Views
{
    public partial class View
    {
        readonly System.Collections.Generic.Dictionary<int, Java.Lang.Object> keyedTags = new();

        public void SetTag(int key, Java.Lang.Object tag) => keyedTags[key] = tag;

        public Java.Lang.Object GetTag(int key) => keyedTags.TryGetValue(key, out var tag) ? tag : null;
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6
    }
}
