/*
 * Filters participants by name for a search box and shows the matches. _allItems keeps the full
 * list unchanged, while MatchItems is replaced by each search or by ResetSearch. NameFilter builds
 * the match list and wraps it in a Java object so it can pass through Android's filter results. It
 * then swaps it in, refreshes the list, and toggles the activity's emptyList view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using EventApp.Adapter.ViewHolder;
using Java.Lang;
using RenleDex.Standard.Model;

namespace EventApp.Adapter
{
    /// <summary>
    /// The participants whose name holds the search text. With no match the screen's empty-list
    /// text shows in place of the list.
    /// </summary>
    public class ParticipantListSearchAdapter : BaseAdapter, IFilterable
    {
        private readonly Activity _context;
        private readonly int _layoutId;
        /// <summary>
        /// Never changed after construction, so filtering can read it without a lock.
        /// </summary>
        private readonly ParticipantBaseClass[] _allItems;
        private readonly CustomBranding _customBranding;

        public ParticipantListSearchAdapter(Activity context, int layoutId, ParticipantBaseClass[] items, CustomBranding customBranding)
        {
            _context = context;
            _layoutId = layoutId;
            // A null array becomes empty, so every search returns no matches.
            _allItems = items ?? new ParticipantBaseClass[0];
            _customBranding = customBranding;
            // The adapter starts by showing everyone.
            MatchItems = _allItems.ToList();
            Filter = new NameFilter(this);
        }

        /// <summary>The rows shown: the matches of the last search, or everyone.</summary>
        public List<ParticipantBaseClass> MatchItems { get; private set; }

        public Filter Filter { get; }

        public override int Count => MatchItems.Count;

        /// <summary>
        /// Returns the participant id, boxed as a Java object, rather than the participant.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => MatchItems[position].ParticipantId;

        public override long GetItemId(int position) => MatchItems[position].ParticipantId;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _context.LayoutInflater.Inflate(_layoutId, parent, false);
            // The holder is cached in the view's Tag and reused when the row is recycled.
            var holder = view.Tag as ParticipantSearchHolder ?? new ParticipantSearchHolder(view);
            view.Tag = holder;
            holder.BindText(MatchItems[position], _customBranding);
            return view;
        }

        /// <summary>
        /// Restores the full list without running the filter; the emptyList view is not touched.
        /// </summary>
        public void ResetSearch()
        {
            MatchItems = _allItems.ToList();
            NotifyDataSetChanged();
        }

        private class NameFilter : Filter
        {
            private readonly ParticipantListSearchAdapter _adapter;

            public NameFilter(ParticipantListSearchAdapter adapter)
            {
                _adapter = adapter;
            }

            /// <summary>
            /// Android runs this away from the main thread, so it only reads _allItems and leaves
            /// MatchItems alone until PublishResults.
            /// </summary>
            protected override FilterResults PerformFiltering(ICharSequence constraint)
            {
                // A null constraint becomes empty text, and every name contains empty text, so
                // everyone matches.
                var text = constraint?.ToString() ?? string.Empty;
                // The first and last names are joined with a space and matched ignoring case. For
                // example, "a l" finds "Anna Lee", and "ann" finds both "Joanna Smith" and "Ann
                // Lee". A null first name joins as empty, giving " Lee".
                var matches = _adapter._allItems.Where(x => (x.FirstName + " " + x.LastName).Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
                // FilterResults carries Java objects, so the list travels inside a MatchList.
                return new FilterResults { Values = new MatchList(matches), Count = matches.Count };
            }

            protected override void PublishResults(ICharSequence constraint, FilterResults results)
            {
                // Runs on the main thread; results without a MatchList leave the list empty.
                _adapter.MatchItems = (results.Values as MatchList)?.Items ?? new List<ParticipantBaseClass>();
                _adapter.NotifyDataSetChanged();
                // The empty-list view is looked up in the hosting activity. If that layout has no
                // emptyList view, only the list changes.
                var emptyList = _adapter._context.FindViewById<TextView>(Resource.Id.emptyList);
                if (emptyList != null)
                {
                    // Shown only when nothing matched, and hidden again as soon as a search finds
                    // anyone.
                    emptyList.Visibility = _adapter.MatchItems.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        private class MatchList : Java.Lang.Object
        {
            public MatchList(List<ParticipantBaseClass> items)
            {
                Items = items;
            }

            public List<ParticipantBaseClass> Items { get; }
        }
    }
}
