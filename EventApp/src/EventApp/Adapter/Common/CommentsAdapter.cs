/*
 * Backs a RecyclerView of comment rows, each a LikeCommentNewModel bound by a CommentsHolder that
 * also receives the owning ActivityFeedActivity and the current event's record. Clicks from any
 * holder arrive in OnClick and are re-raised as ItemClick with the holder's int. The list is
 * replaced through updateList, which diffs the current contents against the new ones with
 * CommonListingCommentDiff before swapping them.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using RenleDex.Standard.DB;

namespace EventApp.Adapter.Common
{
    public class CommentsAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public List<LikeCommentNewModel> ActivityFeedItemModelList;
        public int AppId { get; }
        public ApplicationInformation ApplicationInfo { get; }
        private ActivityFeedActivity ctx;
        public CommentsAdapter(ActivityFeedActivity ctx, int appId, ApplicationInformation applicationInfo)
        {
            this.AppId = appId;
            this.ApplicationInfo = applicationInfo;
            this.ctx = ctx;
            this.ActivityFeedItemModelList = new List<LikeCommentNewModel>();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The event id and the event record are fetched by blocking on .Result each time a
            // holder is created, not on each bind. Each holder therefore carries the event that
            // was stored when it was inflated.
            int eventId = SecureStorageWrapper.GetEventId(AppId).Result;
            var _eventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
            return new ViewHolder.CommentsHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.comments_activity_listing_card, parent, false), AppId, _eventInfo, OnClick, ctx);
        }

        private void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as ViewHolder.CommentsHolder).BindText(ActivityFeedItemModelList[position]);
        }

        public override int ItemCount { get { return ActivityFeedItemModelList.Count; } }

        /// <summary>
        /// The diff runs before Clear because the callback reads the same list object that is about
        /// to be emptied. Notifications are dispatched only after the new items have been copied
        /// in.
        /// </summary>
        public void updateList(List<LikeCommentNewModel> newList)
        {
            var diff = DiffUtil.CalculateDiff(new CommonListingCommentDiff(ActivityFeedItemModelList, newList));
            ActivityFeedItemModelList.Clear();
            ActivityFeedItemModelList.AddRange(newList);
            diff.DispatchUpdatesTo(this);
        }

    }
}
