/*
 * Shows RecentActivityNewModel entries in a RecyclerView with RecentActivityFeedHolder rows. All
 * holders share the app id and ApplicationInformation. Each holder reports clicks as an int, which
 * the adapter re-raises through ItemClick with itself as the sender.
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
    public class RecentActivityFeedAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        public int AppId { get; }
        public ApplicationInformation ApplicationInfo { get; }

        /// <summary>
        /// The constructor replaces this empty list with the caller's own, which is shared and not
        /// copied, so outside edits reach the rows once the adapter is notified.
        /// </summary>
        public List<RecentActivityNewModel> RecentActivityItemModelList = new List<RecentActivityNewModel>();

        public RecentActivityFeedAdapter(List<RecentActivityNewModel> recentList, int appId, ApplicationInformation applicationInfo)
        {
            AppId = appId;
            ApplicationInfo = applicationInfo;
            RecentActivityItemModelList = recentList;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.RecentActivityItemChild, parent, false);
            return new RecentActivityFeedHolder(itemView, AppId, ApplicationInfo, _ => OnClick(_));
        }

        void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        /// <summary>
        /// Indexes the list directly, so position must be below the list's current count.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as RecentActivityFeedHolder).BindText(RecentActivityItemModelList[position]);
        }

        public override int ItemCount => RecentActivityItemModelList.Count;
    }
}
