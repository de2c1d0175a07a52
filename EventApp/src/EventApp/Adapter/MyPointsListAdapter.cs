/*
 * Shows an event's gamification rules in a RecyclerView, one row per rule, each drawn by a
 * MyPointViewHolder inflated from cell_eventapp_my_points_layout.
 */
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using EventApp.Core;
using Android.Views;
using RenleDex.Standard.Model;

namespace EventApp.Adapter
{
    public class MyPointsListAdapter : RecyclerView.Adapter
    {
        private List<EventGamificationRule> _gamificationRulelist;
        private AllEvents _currentInfo;

        public MyPointsListAdapter(AllEvents _currentEventInfo,  List<EventGamificationRule> gamificationRulelist)
        {
            _currentInfo = _currentEventInfo;
            _gamificationRulelist = gamificationRulelist;
        }

        public override int ItemCount => _gamificationRulelist.Count;

        /// <summary>
        /// Each bind passes the rule at this position and the event's Id. The whole event info goes
        /// to the holder only once, when OnCreateViewHolder creates it, so _currentInfo must be
        /// non-null for both.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as MyPointViewHolder).BindText(_gamificationRulelist[position], _currentInfo.Id);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new MyPointViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_eventapp_my_points_layout, parent, false), _currentInfo);
        }
    }
}
