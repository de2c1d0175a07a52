/*
 * Shows LikeCommentNewModel entries in a RecyclerView using LikesHolder rows. Every holder gets
 * the same app id, ApplicationInformation and ActivityFeedActivity. Each holder reports clicks as
 * an int, which the adapter forwards through ItemClick.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using EventApp.Core.Model;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.Common
{
    public class LikesAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public int AppId { get; }
        public ApplicationInformation ApplicationInfo { get; }
        /// <summary>
        /// The constructor replaces this empty list with the caller's own list, which is shared and
        /// not copied, so the caller's changes appear once the adapter is notified.
        /// </summary>
        public List<LikeCommentNewModel> ActivityFeedItemModelList = new List<LikeCommentNewModel>();
        private ActivityFeedActivity ctx;

        public LikesAdapter(ActivityFeedActivity ctx, List<LikeCommentNewModel> likeCommentsList, int appId, ApplicationInformation applicationInfo)
        {
            AppId = appId;
            ApplicationInfo = applicationInfo;
            this.ctx = ctx;
            ActivityFeedItemModelList = likeCommentsList;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LikeItemChild, parent, false);
            return new LikesHolder(itemView, AppId, ApplicationInfo, _ => OnClick(_), ctx);
        }

        void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        /// <summary>
        /// Indexes the list directly, so it must still hold at least ItemCount entries when
        /// RecyclerView binds.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as LikesHolder).BindText(ActivityFeedItemModelList[position]);
        }
        public override int ItemCount => ActivityFeedItemModelList.Count;
    }
}
