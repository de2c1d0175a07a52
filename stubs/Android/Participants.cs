// Plain stand-in of the Android platform and libraries for the participants job: scroll listeners and
// measure specs (a nested list), list filtering, StickyListHeaders' list, the contacts provider's names (an insert
// goes to the contacts app; the device shows what it hands over), shape drawables inflated as GradientDrawable, and
// children of a LinearLayout getting its layout parameters, as inflation gives them.
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidStub;
using Java.Lang;

namespace Android.Views
{
    public enum ImportantForAccessibility
    {
        Auto = 0,
        Yes = 1,
        No = 2,
        NoHideDescendants = 4,
    }

    public partial class View
    {
        public ImportantForAccessibility ImportantForAccessibility { get; set; }
    }

    public partial class ViewGroup
    {
        /// <summary>The layout parameters a child inflated into this group gets (those of the group's kind).</summary>
        internal virtual LayoutParams ChildParams(LayoutParams p) => p;
    }
}

namespace Android.Widget
{
    public partial class LinearLayout
    {
        internal override ViewGroup.LayoutParams ChildParams(ViewGroup.LayoutParams p)
        {
            if (p == null || p is LayoutParams)
            {
                return p;
            }
            var lp = new LayoutParams(p.Width, p.Height);
            if (p is ViewGroup.MarginLayoutParams m)
            {
                lp.SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            return lp;
        }
    }

    public interface IFilterable
    {
        Filter Filter { get; }
    }

    /// <summary>Filters as Android's does: the filtering on a worker, the results published on the UI thread.</summary>
    public abstract partial class Filter : Java.Lang.Object
    {
        protected abstract FilterResults PerformFiltering(ICharSequence constraint);
        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

        public void InvokeFilter(string constraint)
        {
            var text = new Java.Lang.String(constraint ?? "");
            var results = PerformFiltering(text);
            Host.Post(() => PublishResults(text, results));
        }

        public partial class FilterResults : Java.Lang.Object
        {
            public Java.Lang.Object Values { get; set; }
            public int Count { get; set; }
        }
    }
}

namespace StickyListHeaders
{
    /// <summary>An adapter whose rows fall under headers (StickyListHeaders).</summary>
    public interface IStickyListHeadersAdapter : IListAdapter
    {
        View GetHeaderView(int position, View convertView, ViewGroup parent);
        long GetHeaderId(int position);
    }

    /// <summary>StickyListHeaders' list: a list whose rows are the adapter's rows (the headers are not drawn).</summary>
    public partial class StickyListHeadersListView : ListView
    {
        public StickyListHeadersListView(Context context) : base(context)
        {
        }

        public StickyListHeadersListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>The scroll position; here always the top.</summary>
        public IParcelable OnSaveInstanceState() => null;

        public void OnRestoreInstanceState(IParcelable state)
        {
        }
    }
}

namespace Android.Provider
{
    /// <summary>The contacts provider's names; an insert intent goes to the contacts app (another app).</summary>
    public static partial class ContactsContract
    {
        public static partial class Contacts
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/contacts");
            public const string ContentType = "vnd.android.cursor.dir/contact";
        }

        public static partial class Intents
        {
            public static partial class Insert
            {
                public const string Name = "name";
                public const string Phone = "phone";
                public const string Email = "email";
                public const string Notes = "notes";
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public partial class Drawable
    {
        /// <summary>The drawable a reference names: a &lt;shape&gt; file inflates to a GradientDrawable, as on Android.</summary>
        public static Drawable FromReference(string reference)
        {
            var name = reference.StartsWith("@drawable/") ? reference.Substring("@drawable/".Length) : null;
            var file = name == null ? null : Path.Combine(Host.ResourcesDir, "drawable", name + ".xml");
            bool shape = file != null && File.Exists(file) && System.Xml.Linq.XDocument.Load(file).Root?.Name.LocalName == "shape";
            return shape ? new GradientDrawable { Source = reference } : new Drawable { Source = reference };
        }
    }
}

namespace Android.Graphics.Drawables
{
    public partial class Drawable
    {
        public bool IsVisible { get; private set; } = true;

        public bool SetVisible(bool visible, bool restart)
        {
            bool changed = IsVisible != visible;
            IsVisible = visible;
            return changed;
        }
    }
}

namespace AndroidStub
{
    public static partial class Host
    {
        /// <summary>What an intent for another app hands over in its extras (a new contact's name, phone ...).</summary>
        static string HandedOver(Intent intent)
        {
            var extras = intent.Extras;
            if (extras == null || extras.IsEmpty)
            {
                return "";
            }
            return " with " + string.Join(", ", extras.KeySet().OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + extras.Get(k)));
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter
    {
        public virtual ICharSequence GetPageTitleFormatted(int position) => null;
    }
}
