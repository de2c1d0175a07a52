/*
 * Shows NotificationOption statements in a RecyclerView, each with a seek bar, and every holder
 * gets the shared option list and the scale dimensions list. ScalingDialogueDiff, defined below,
 * lets updateList dispatch only the changes. It matches options by Id and compares contents
 * through their JSON serialization.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using RenleDex.Standard.Model;
using Newtonsoft.Json;

namespace EventApp.Adapter.Common
{
    public class ScalingDialogueAdapter : RecyclerView.Adapter
    {
        private List<NotificationOption> NotificationOptionList;
        public bool IsCardEnabled;
        private List<NotificationDimension> ScaleStatementDimensionsList;

        public ScalingDialogueAdapter(List<NotificationOption> _list, List<NotificationDimension> _scaleStatementDimensionsList)
        {
            // Held by reference, so updateList's Clear and AddRange also change the list the
            // caller passed in.
            NotificationOptionList = _list;
            ScaleStatementDimensionsList = _scaleStatementDimensionsList;
        }

        public void setIsCardEnabled(bool isCardEnabled)
        {
            IsCardEnabled = isCardEnabled;
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.common_listingdialoguescaling, parent, false);
            var dHolder = new ScalingDialogHolder(itemView, NotificationOptionList, ScaleStatementDimensionsList);
            // The holder is registered as its own seek bar listener once, at creation, so a reused
            // holder keeps handling its seek bar's changes.
            dHolder.ScalingSeekBar.SetOnSeekBarChangeListener(dHolder);
            return dHolder;
        }
        /// <summary>
        /// Only IsCardEnabled and the position are passed, so setIsCardEnabled takes effect at the
        /// next bind, not on rows already shown.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as ScalingDialogHolder).BindText(IsCardEnabled, position);
        }

        public override int ItemCount => NotificationOptionList.Count;

        /// <summary>
        /// The diff must be calculated before Clear empties the old list. The new items are then
        /// copied into that same list, which holders created earlier share.
        /// </summary>
        public void updateList(List<NotificationOption> newList)
        {
            var notifications1 = DiffUtil.CalculateDiff(new ScalingDialogueDiff(NotificationOptionList, newList));
            NotificationOptionList.Clear();
            NotificationOptionList.AddRange(newList);
            notifications1.DispatchUpdatesTo(this);
        }
    }

    /// <summary>
    /// DiffUtil callback for option lists: a matching Id means the same option, and identical JSON
    /// strings mean its row does not need rebinding.
    /// </summary>
    public class ScalingDialogueDiff:DiffUtil.Callback
    {
        private List<RenleDex.Standard.Model.NotificationOption> list;
        private List<RenleDex.Standard.Model.NotificationOption> newList;

        public ScalingDialogueDiff(List<RenleDex.Standard.Model.NotificationOption> list, List<RenleDex.Standard.Model.NotificationOption> newList)
        {
            this.list = list;
            this.newList = newList;
        }

        public override int OldListSize => list.Count;

        public override int NewListSize => newList.Count;

        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            // Any difference in a serialized property, even a nested one, makes DiffUtil report
            // the row as changed.
            return (JsonConvert.SerializeObject(list[oldItemPosition])).Equals(JsonConvert.SerializeObject(newList[newItemPosition]));
        }
        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            return list[oldItemPosition].Id == newList[newItemPosition].Id;
        }
    }
}
