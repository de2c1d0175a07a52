/*
 * Feeds a RecyclerView with activity feed cards, each inflated into an ActivityFeedHolder. Every
 * holder gets seven private callbacks, and each one re-raises the int the holder reports as a
 * matching public event for the host to handle. The app id and event info are fixed at
 * construction and handed to every holder the adapter creates. The displayed list is meant to
 * change through updateList, which computes a DiffUtil result against the current contents before
 * swapping them, so rows update individually.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.Common;
using EventApp.Adapter.ViewHolder;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using AllEvents = RenleDex.Standard.Model.AllEvents;
using Newtonsoft.Json;

namespace EventApp.Adapter.Common
{
    public class ActivityFeedAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> IconClick;
        public event EventHandler<int> UserDetailClick;
        public event EventHandler<int> ItemClick;
        public event EventHandler<int> CommentsIconClick;
        public event EventHandler<int> LikesIconClick;
        public event EventHandler<int> LikesClick;
        public event EventHandler<int> PostClick;
        /// <summary>
        /// Backing list read directly by ItemCount and OnBindViewHolder; changing it without an
        /// adapter notification leaves the RecyclerView showing old rows.
        /// </summary>
        public List<ActivityFeedNewModel> ActivityFeedItemModelList;
        public int AppId { get; }
        public ApplicationInformation ApplicationInfo { get; }
        public AllEvents _eventInfo;
        public int _eventId;
        /// <summary>
        /// The list starts empty, so ItemCount is 0 and nothing is drawn until updateList supplies
        /// items.
        /// </summary>
        public ActivityFeedAdapter(int appId, ApplicationInformation applicationInfo, AllEvents _currentEventInfo, int _eventId)
        {
            this.AppId = appId;
            this.ActivityFeedItemModelList = new List<ActivityFeedNewModel>();
            this.ApplicationInfo = applicationInfo;
            this._eventInfo = _currentEventInfo;
            this._eventId = _eventId;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The holder's arguments are matched by position, so the order of the callbacks alone
            // decides which public event a given click inside the card raises.
            return new ActivityFeedHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.activity_feed_recycler_card, parent, false), AppId, _eventInfo, OnClick, OnCommentsClick, OnLikesClick, OnPostClick, OnIconClick, OnUserDetailClick, OnLikesIconClick);
        }

        /// <summary>
        /// The holder's int is forwarded unchanged; the null-conditional invoke turns a click into
        /// a no-op when nobody has subscribed.
        /// </summary>
        private void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        private void OnUserDetailClick(int obj)
        {
            UserDetailClick?.Invoke(this, obj);
        }

        private void OnIconClick(int obj)
        {
            IconClick?.Invoke(this, obj);
        }
        private void OnCommentsClick(int obj)
        {
            CommentsIconClick?.Invoke(this, obj);
        }
        private void OnLikesIconClick(int obj)
        {
            LikesIconClick?.Invoke(this, obj);
        }
        private void OnLikesClick(int obj)
        {
            LikesClick?.Invoke(this, obj);
        }
        private void OnPostClick(int obj)
        {
            PostClick?.Invoke(this, obj);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as ActivityFeedHolder).BindText(ActivityFeedItemModelList[position]);
        }

        public override int ItemCount { get { return ActivityFeedItemModelList.Count; } }

        /// <summary>
        /// The diff must be computed before Clear because the callback holds this same list object;
        /// clearing first would make every old row look removed. The new items are copied into the
        /// existing list, so the caller's list is not aliased. Dispatching after the swap makes the
        /// notifications match the new contents: old [A,B] and new [B,C] by FirebaseId yield one
        /// removal and one insertion.
        /// </summary>
        public void updateList(List<ActivityFeedNewModel> newList)
        {
            var diff = DiffUtil.CalculateDiff(new ActivityFeedCommentDiff(ActivityFeedItemModelList, newList));
            ActivityFeedItemModelList.Clear();
            ActivityFeedItemModelList.AddRange(newList);
            diff.DispatchUpdatesTo(this);
        }

    }
}
