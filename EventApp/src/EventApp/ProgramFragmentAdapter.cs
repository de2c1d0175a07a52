/*
 * Supplies a fragment pager with one ProgramFragment per entry in the item list. The page count is
 * the list length. Each page gets its entry's Id plus the same app, token, event and participant
 * values, which are handed once to the constructor and shared by every page.
 */
using System.Collections.Generic;
using AndroidX.Fragment.App;
using RenleDex.Standard.Model;

namespace EventApp
{
    public class ProgramFragmentAdapter : FragmentPagerAdapter
    {
        private List<ProgramItems> itemDetail;
        private string _globleActivityType;
        private string _authToken;
        private int _appId;
        private int _eventId;
        private AllEvents _currentEventInfo;
        private Participant participantInfo;
        private string _participantGroups;

        public ProgramFragmentAdapter(FragmentManager fm, List<ProgramItems> itemDetail, string globleActivityType, int _appId, string _authToken, AllEvents _currentEventInfo, int _eventId, Participant participantInfo, string _participantGroups) : base(fm)
        {
            this.itemDetail = itemDetail;
            this._globleActivityType = globleActivityType;
            this._appId = _appId;
            this._authToken = _authToken;
            this._currentEventInfo = _currentEventInfo;
            this._eventId = _eventId;
            this.participantInfo = participantInfo;
            this._participantGroups = _participantGroups;
        }

        /// <summary>
        /// Count is read from the list on each call, so the page count follows the list's current
        /// length.
        /// </summary>
        public override int Count => itemDetail.Count;

        public override Fragment GetItem(int position)
        {
            // Position indexes itemDetail directly, so it must be between 0 and Count minus one;
            // with three items, positions 0 to 2 map to items 0 to 2.
            return new ProgramFragment(itemDetail[position].Id, _globleActivityType, _appId, _authToken, _currentEventInfo, _eventId, participantInfo, _participantGroups);
        }
    }
}
