/*
 * Shows information folders in a RecyclerView and raises ItemClick with the int that each row's
 * holder reports. Every holder receives the event id, participant groups and click callback when
 * it is created, and binding passes the branding. updateList replaces the contents and lets
 * DiffUtil dispatch only the changed rows, with CategoryFolderDiff matching folders by Id and
 * comparing their contents as JSON.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using RenleDex.Standard.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EventApp
{
    public class InformationFolderAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        private List<RenleDex.Standard.Model.CategoryFolder> listItems;
        public CustomBranding customBranding;

        public int _eventId;
        public string _participantGroups;
        public InformationFolderAdapter(int _eventId, string _participantGroups,CustomBranding customBranding)
        {
            listItems = new List<RenleDex.Standard.Model.CategoryFolder>();
            this.customBranding = customBranding;
            this._eventId = _eventId;
            this._participantGroups = _participantGroups;
        }

        public override int ItemCount => listItems.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as InformationFolderItemViewHolder).BindText(listItems[position], customBranding);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new InformationFolderItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.information_info_folder_item, parent, false),_eventId, _participantGroups, OnClick);
        }

        private void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        public void updateList(List<RenleDex.Standard.Model.CategoryFolder> newList)
        {
            // The diff must be computed before Clear, because CategoryFolderDiff holds this same
            // listItems list, not a copy. Clearing first would make every old folder look removed.
            // The new entries are copied in, so later changes to newList do not affect the
            // adapter.
            var diff = AndroidX.RecyclerView.Widget.DiffUtil.CalculateDiff(new CategoryFolderDiff(listItems, newList));
            listItems.Clear();
            listItems.AddRange(newList);
            diff.DispatchUpdatesTo(this);
        }

        /// <summary>
        /// Only holders created after this call receive the new value. Existing rows keep the value
        /// they were built with, and no rebind is triggered.
        /// </summary>
        public void updateParticipanttgroup(string participantGroups)
        {
            
            _participantGroups = participantGroups;
        }
    }
    public class CategoryFolderDiff : AndroidX.RecyclerView.Widget.DiffUtil.Callback
    {
        private List<RenleDex.Standard.Model.CategoryFolder> list;
        private List<RenleDex.Standard.Model.CategoryFolder> newList;

        public CategoryFolderDiff(List<RenleDex.Standard.Model.CategoryFolder> list, List<RenleDex.Standard.Model.CategoryFolder> newList)
        {
            this.list = list;
            this.newList = newList;
        }

        public override int OldListSize => list.Count;

        public override int NewListSize => newList.Count;

        /// <summary>
        /// Serializes both folders to JSON and compares the strings, so a change in any serialized
        /// property counts as changed content.
        /// </summary>
        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            return JsonConvert.SerializeObject(list[oldItemPosition]).Equals(JsonConvert.SerializeObject(newList[newItemPosition]));
        }

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            return list[oldItemPosition].Id == newList[newItemPosition].Id;
        }
    }
}
