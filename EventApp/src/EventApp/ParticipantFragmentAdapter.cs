/*
 * A fragment pager that shows one ParticipantFragment per participant of an event. The constructor
 * loads the participant IDs once from the local participant store, then optionally narrows them to
 * a single participant depending on where the user came from. Count, GetItem and the page titles
 * all index into that same ID list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Java.Lang;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Util = EventApp.Util;

namespace EventApp
{
    public class ParticipantFragmentAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Participant IDs as strings, one per page; a page position indexes straight into this
        /// list.
        /// </summary>
        private List<string> _itemDetail = new List<string>();
        int appId = 0;
        int eventId = 0;
        int _participantId;
        AllEvents eventInfo;
        private string _authToken;
        public ApplicationInformation _applicationInfo;
        public ParticipantFragmentAdapter(AndroidX.Fragment.App.FragmentManager fm, string comeFrom, int appId, int eventId, AllEvents eventInfo, int _participantId, ApplicationInformation _applicationInfo, string _authToken) : base(fm)
        {

            this.appId = appId;
            this.eventId = eventId;
            this.eventInfo = eventInfo;
            this._participantId = _participantId;
            this._authToken = _authToken;
            this._applicationInfo = _applicationInfo; 
            // Blocks on .Result to load the event's participants synchronously, passing
            // ParticipantActivity.isFavouritesOpen to the query, and keeps only their IDs.
            _itemDetail = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(eventId, ParticipantActivity.isFavouritesOpen).Result.Select(x => x.Id.ToString()).ToList();
            if (ExtensionHelper.IsValidString(comeFrom))
            {
                // Both entry points narrow the pages to the participant whose ID matches. Example:
                // IDs ["12","7","30"] with _participantId 7 leave ["7"] and Count 1; no match
                // leaves an empty pager. Matching is ordinal and case-sensitive.
                if (comeFrom.Equals("Feedclick"))
                {
                    _itemDetail = _itemDetail.Where(x => x.Equals(_participantId.ToString())).ToList();
                }
                else if(comeFrom.Equals("LinkedParticipantClick")){
                    _itemDetail = _itemDetail.Where(x => x.Equals(_participantId.ToString())).ToList();
                }
            }
        }

        public override int Count { get { return _itemDetail.Count; } }

        public override Fragment GetItem(int position)
        {
            // Each call builds a new fragment for the ID at that position; the stored
            // _participantId is not passed on.
            return new ParticipantFragment(_itemDetail[position], appId, eventId, eventInfo,_applicationInfo, _authToken);
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // The page title is the raw participant ID string.
            return new Java.Lang.String(_itemDetail[position]);
        }
    }
}
