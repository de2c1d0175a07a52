/*
 * Shows full-text search results in a list with sticky headers. Consecutive rows of the same item
 * type share one header, whose text comes from that type's string resource. Rows are drawn
 * straight from the given list by position. The list is never re-sorted here, so its order decides
 * both the row order and where headers fall.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using EventApp.Adapter.ViewHolder;
using EventApp.Core.VirtualTableModels;
using RenleDex.Standard.Model;
using StickyListHeaders;

namespace EventApp.Adapter
{
    /// <summary>
    /// The full-text search's rows under a header for each kind of item (sessions, information,
    /// people, dialogues ...): a row shows its title, or a person's name, its description and its
    /// icon when it has one.
    /// </summary>
    public class FullTextSearchListAdapter : BaseAdapter, IStickyListHeadersAdapter
    {
        private readonly Activity _activity;
        private readonly List<ProgramVT> _items;
        private readonly AllEvents _eventInfo;

        public FullTextSearchListAdapter(Activity activity, List<ProgramVT> items, AllEvents eventInfo)
        {
            _activity = activity;
            // A null list is replaced by an empty one, so Count is 0 instead of throwing.
            _items = items ?? new List<ProgramVT>();
            _eventInfo = eventInfo;
        }

        public override int Count => _items.Count;

        /// <summary>
        /// Always null, so callers read the row's item from their own list by position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => null;

        /// <summary>
        /// The item's rowid serves as the stable row id.
        /// </summary>
        public override long GetItemId(int position) => _items[position].rowid;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as it is, so every field below is set again on each bind.
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.full_text_search_list_item, parent, false);
            var item = _items[position];
            view.FindViewById<TextView>(Resource.Id.searchItemTitle).Text =
                item.type == VTType.FAMILY ? item.FirstName + " " + item.LastName : item.Title;
            view.FindViewById<TextView>(Resource.Id.searchItemDescription).Text = item.Description;
            var icon = view.FindViewById<ImageView>(Resource.Id.searchItemIcon);
            // The icon is hidden when there is no URL. A recycled row therefore never shows an
            // image left from the row it last displayed.
            icon.Visibility = string.IsNullOrEmpty(item.IconUrl) ? ViewStates.Gone : ViewStates.Visible;
            if (!string.IsNullOrEmpty(item.IconUrl))
            {
                Glide.With(_activity).Load(item.IconUrl).Into(icon);
            }
            return view;
        }

        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.full_text_search_header, parent, false);
            // A new HeaderViewHolder wraps the view on every call; nothing is cached in the view's
            // Tag.
            new HeaderViewHolder(view).BindText(_activity.GetString(HeaderTitle(_items[position].type)));
            return view;
        }

        /// <summary>
        /// The header id is the type's enum value, so only adjacent rows of one type merge under a
        /// header. If types are interleaved, the same header appears again each time the type
        /// returns.
        /// </summary>
        public long GetHeaderId(int position) => (long)_items[position].type;

        /// <summary>
        /// Maps each type to its header string. Any other type, FAMILY among them, falls to
        /// search_questions_answers.
        /// </summary>
        private static int HeaderTitle(VTType type)
        {
            switch (type)
            {
                case VTType.Program:
                    return Resource.String.Program;
                case VTType.Information:
                    return Resource.String.Information;
                case VTType.Participant:
                    return Resource.String.participants;
                case VTType.Dialogue:
                    return Resource.String.Polls;
                case VTType.MyInformation:
                    return Resource.String.myinformation;
                default:
                    return Resource.String.search_questions_answers;
            }
        }
    }
}
