/*
 * Feeds a pager one InformationFragment per category item. Each fragment gets the item's Id
 * together with the app, event, participant and token values, which are stored once at
 * construction and shared by every page.
 */
using System.Collections.Generic;
using AndroidX.Fragment.App;
using RenleDex.Standard.Model;

namespace EventApp
{
    public class InformationFragmentAdapter : FragmentPagerAdapter
    {
        List<CustomCategoryItem> itemDetail;
        int appId;
        int eventId;
        AllEvents eventInfo;
        private string participantGroups;
        string _authToken;
        Participant participantInfo;
        List<Participant> participants;
        public InformationFragmentAdapter(FragmentManager fm, List<CustomCategoryItem> itemDetail, int appId, int eventId, AllEvents eventInfo, string participantGroups, Participant participantInfo, string _authToken, List<Participant> participants) : base(fm)
        {
            this.itemDetail = itemDetail;
            this.appId = appId;
            this.eventId = eventId;
            this.eventInfo = eventInfo;
            this.participantGroups = participantGroups;
            this.participantInfo = participantInfo;
            this._authToken = _authToken;
            this.participants = participants;
        }
        public override int Count
        {
            get
            {
                // The page count tracks itemDetail's length, so an empty list yields a pager with
                // no pages.
                return itemDetail.Count;
            }
        }
        public override Fragment GetItem(int position)
        {
            // position indexes itemDetail directly, so it stays valid only while the list still
            // holds at least Count entries; every call constructs a fresh fragment.
            return new InformationFragment(itemDetail[position].Id, appId, eventId, eventInfo, participantGroups, participantInfo, _authToken, participants);
        }
    }
}
