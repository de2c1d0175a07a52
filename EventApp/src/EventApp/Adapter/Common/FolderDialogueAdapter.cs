/*
 * Shows DialogueItemModel entries as folder rows in a RecyclerView. Every holder gets the same
 * AllEvents object, and row clicks come back as an int through ItemClick. The list starts empty
 * and is filled through updateList, which diffs with DialogueDiff and dispatches only the changes.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using EventApp.Models;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.Common
{
    public class FolderDialogueAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        /// <summary>
        /// The field is public, but updateList keeps the same instance, so outside references to it
        /// stay valid across updates.
        /// </summary>
        public List<DialogueItemModel> DialogueItemModelList;
        AllEvents _eventInfo;

        public FolderDialogueAdapter(AllEvents _eventInfo)
        {
            DialogueItemModelList = new List<DialogueItemModel>();
            this._eventInfo = _eventInfo;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.common_listingdialoguefolder, parent, false);
            return new DialogueFolderHolder(itemView, _ => OnClick(_), _eventInfo);
        }

        void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as DialogueFolderHolder).BindText(DialogueItemModelList[position]);
        }

        public override int ItemCount => DialogueItemModelList.Count;

        public void updateList(List<DialogueItemModel> newList)
        {
            // The diff reads the old list, so it has to run before Clear; in the other order an
            // empty list would be diffed against newList.
            var notifications1 = DiffUtil.CalculateDiff(new DialogueDiff(DialogueItemModelList, newList));
            DialogueItemModelList.Clear();
            DialogueItemModelList.AddRange(newList);
            notifications1.DispatchUpdatesTo(this);
        }
    }
}
