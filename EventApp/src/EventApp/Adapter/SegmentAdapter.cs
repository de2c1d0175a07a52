/*
 * Shows a list of Segment items in a RecyclerView and refreshes it with DiffUtil. SegmentAdapter
 * inflates item_view_segment_list rows into SegmentHolder instances. Each holder shares the
 * adapter's items list, the SegmentResponse list and its OnClick callback, so a click in a row
 * surfaces as the adapter's ItemClick event. updateList asks SegmentDiff to match old and new
 * items by Id and compare their contents as JSON. It then swaps the contents of the shared list in
 * place and dispatches the row changes.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using RenleDex.Standard.Model;
using Newtonsoft.Json;
using Java.Lang;

using Color = Android.Graphics.Color;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;
using LayoutInflater = Android.Views.LayoutInflater;

namespace EventApp.Adapter
{
    public class SegmentAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Holds the constructor's list by reference, so updateList also changes the caller's list,
        /// and every holder reads this same instance.
        /// </summary>
        private List<Segment> items = new List<Segment>();
        private List<SegmentResponse> segmentResponses;

        public event EventHandler<SegmentResponse> ItemClick;

        public SegmentAdapter(List<Segment> tableItems, List<SegmentResponse> segmentResponses)
        {
            this.items = tableItems;
            this.segmentResponses = segmentResponses;
        }

        /// <summary>
        /// Passed to each SegmentHolder; the null-conditional raise means a click with no
        /// subscriber does nothing.
        /// </summary>
        private void OnClick(SegmentResponse obj)
        {
            ItemClick?.Invoke(this, obj);
        }


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.item_view_segment_list, parent, false);
            var viewHolder = new SegmentHolder(itemView, items, OnClick, segmentResponses);
            return viewHolder;

        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
           (holder as SegmentHolder).BindText(position);
        }

        public override int ItemCount => items.Count;

        public void updateList(List<Segment> newList)
        {
            // The diff is computed before items is cleared, since SegmentDiff reads the old list
            // by reference.
            var diffResult = DiffUtil.CalculateDiff(new SegmentDiff(items, newList));
            // Copying first keeps a newList that is the same object as items from being emptied by
            // Clear. Items is refilled rather than replaced so holders keep seeing it.
            var updated = new List<Segment>(newList);
            items.Clear();
            items.AddRange(updated);
            diffResult.DispatchUpdatesTo(this);
        }

        public override long GetItemId(int position)
        {
            return position;
        }
    }


    public class SegmentDiff : DiffUtil.Callback
    {
        private List<Segment> list;
        private List<Segment> newList;

        public SegmentDiff(List<Segment> list, List<Segment> newList)
        {
            this.list = list;
            this.newList = newList;
        }
        public override int OldListSize => list.Count;
        public override int NewListSize => newList.Count;
        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            var itemOldPost = JsonConvert.SerializeObject(list[oldItemPosition]);
            var itemNewPost = JsonConvert.SerializeObject(newList[newItemPosition]);
            return itemOldPost.Equals(itemNewPost); // datamodel check internally
        }
        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            return list[oldItemPosition].Id == newList[newItemPosition].Id;
        }
    }
}
