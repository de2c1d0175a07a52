/*
 * Lists the event's participants with sticky headers, each header being the upper-cased first
 * letter of the first name. A participant with no first name goes under "#". Header ids come from
 * that letter, so headers only group correctly when the list is already sorted by first name.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using EventApp.Adapter.ViewHolder;
using RenleDex.Standard.Model;
using StickyListHeaders;

namespace EventApp.Adapter
{
    /// <summary>
    /// The event's participants under the first letter of their first name; each item wraps its
    /// participant in Instance.
    /// </summary>
    public class ParticipantListAdapter : BaseAdapter, IStickyListHeadersAdapter
    {
        private readonly AllEvents _eventInfo;
        private readonly List<Participant> _participants;

        public ParticipantListAdapter(AllEvents eventInfo, List<Participant> participants)
        {
            _eventInfo = eventInfo;
            // A null list becomes empty, so Count is 0.
            _participants = participants ?? new List<Participant>();
        }

        public override int Count => _participants.Count;

        /// <summary>
        /// A new wrapper is made on each call, so two calls for one position return different Java
        /// objects holding the same participant.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => new ParticipantItem(_participants[position]);

        public override long GetItemId(int position) => _participants[position].Id;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(parent.Context).Inflate(Resource.Layout.participant_list_item, parent, false);
            // The holder is stored in the view's Tag, so a recycled row reuses it instead of
            // looking up its views again.
            var holder = view.Tag as ParticipantHolder ?? new ParticipantHolder(view);
            view.Tag = holder;
            // A null event info passes a null branding theme to the holder.
            holder.BindText(_participants[position], _eventInfo?.CustomBrandingTheme);
            return view;
        }

        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            // The header is a bare TextView made in code; a recycled one just gets new text.
            var header = convertView as TextView ?? new TextView(parent.Context);
            header.Text = HeaderLetter(position);
            return header;
        }

        /// <summary>
        /// The id is the letter's character code. For example, "Anna" and "adam" both give "A", id
        /// 65, and share a header, while a blank name gives "#", id 35.
        /// </summary>
        public long GetHeaderId(int position) => HeaderLetter(position).FirstOrDefault();

        private string HeaderLetter(int position)
        {
            var name = _participants[position].FirstName;
            // Upper-casing with the invariant culture makes the letter the same on every device
            // locale.
            return string.IsNullOrEmpty(name) ? "#" : name.Substring(0, 1).ToUpperInvariant();
        }

        /// <summary>A list item: the participant behind it.</summary>
        public class ParticipantItem : Java.Lang.Object
        {
            public ParticipantItem(Participant instance)
            {
                Instance = instance;
            }

            public Participant Instance { get; }
        }
    }
}
