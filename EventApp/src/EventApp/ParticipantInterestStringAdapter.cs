/*
 * Shows a participant's interests in a ListView, one row per item with only its title. GetItem
 * returns the title rather than the item, ids are the items' Id values, and rows are reused when
 * the list recycles them.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace EventApp
{
    /// <summary>
    /// The interests on a participant's profile, one title a row.
    /// </summary>
    public class ParticipantInterestStringAdapter : BaseAdapter
    {
        private readonly Activity _context;
        private readonly List<ParticipantInterestBaseClass> _items;

        public ParticipantInterestStringAdapter(Activity context, List<ParticipantInterestBaseClass> items)
        {
            _context = context;
            _items = items;
        }

        public override int Count => _items.Count;

        public override Java.Lang.Object GetItem(int position) => _items[position].title;

        public override long GetItemId(int position) => _items[position].Id;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflated against parent without being attached, so the row gets its layout
            // parameters from the list.
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.participant_interest_item, parent, false);
            view.FindViewById<TextView>(Resource.Id.txtInterestTitle).Text = _items[position].title;
            return view;
        }
    }
}
