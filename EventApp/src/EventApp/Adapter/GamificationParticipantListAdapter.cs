/*
 * Binds the leaderboard's ranked participants to a RecyclerView, one row per participant. The
 * event info is passed with each participant when a row is bound. Each view holder receives a
 * callback that raises ItemClick with the position it reports.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using RenleDex.Standard.Model;

namespace EventApp.Adapter
{
    /// <summary>
    /// The leaderboard: one ranked participant a row; a tap reports the row's position.
    /// </summary>
    public class GamificationParticipantListAdapter : RecyclerView.Adapter
    {
        private readonly List<LeaderboardParticipant> _participants;
        private readonly AllEvents _eventInfo;

        /// <summary>
        /// The int argument is the position of the tapped row.
        /// </summary>
        public event EventHandler<int> ItemClick;

        public GamificationParticipantListAdapter(List<LeaderboardParticipant> participants, AllEvents eventInfo)
        {
            // A null list becomes empty, so ItemCount is 0.
            _participants = participants ?? new List<LeaderboardParticipant>();
            _eventInfo = eventInfo;
        }

        public override int ItemCount => _participants.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_eventapp_leaderboard_participant, parent, false);
            // The callback reads ItemClick when the tap happens, so handlers added after the
            // holder was made still run. With no handler, a tap does nothing.
            return new GamificationViewHolder(view, position => ItemClick?.Invoke(this, position));
        }

        /// <summary>
        /// Every holder here comes from OnCreateViewHolder, so the cast always yields a
        /// GamificationViewHolder.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as GamificationViewHolder).BindText(_participants[position], _eventInfo);
        }
    }
}
