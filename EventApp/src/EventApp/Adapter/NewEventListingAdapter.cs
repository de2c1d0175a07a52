/*
 * Shows AllEvents entries in a RecyclerView, binding each through EventListingViewHolder together
 * with the color profile and custom branding given at construction. A click that a holder reports
 * as an int is raised again through ItemClick. updateList swaps in a new list and lets DiffUtil
 * work out the row changes. AllEventDiff treats two events as the same item when their Ids match,
 * and as unchanged when their JSON serializations are equal.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using Android.Views;
using RenleDex.Standard.Model;
using Newtonsoft.Json;

namespace EventApp.Adapter
{
    public class NewEventListingAdapter : RecyclerView.Adapter
    {
        List<AllEvents> items;
        private ColorProfile colorProfile;
        private CustomBranding CustomBrandingTheme;

        /// <summary>
        /// Raised with the int the view holder passes to OnClick. Nothing is raised when no handler
        /// is attached.
        /// </summary>
        public event EventHandler<int> ItemClick;

        public NewEventListingAdapter(ColorProfile colorProfile, CustomBranding customBranding)
        {
            items = new List<AllEvents>();
            this.colorProfile = colorProfile;
            CustomBrandingTheme = customBranding;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new EventListingViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_eventapp_event_listing, parent, false), OnClick);
        }
        private void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as EventListingViewHolder).BindText(items[position]);
            (holder as EventListingViewHolder).SetApplicationColor(colorProfile, CustomBrandingTheme);
        }

        public override int ItemCount => items.Count;

        public void updateList(List<AllEvents> newList)
        {
            // The diff is computed between the current list and the new one before anything is
            // swapped, so clearing the old list afterwards does not affect the result.
            AllEventDiff message = new AllEventDiff(items, newList);
            var result = DiffUtil.CalculateDiff(message);
            items.Clear();
            // The adapter now holds the caller's list itself. DispatchUpdatesTo runs after the
            // swap, so ItemCount already matches the new size when the RecyclerView applies the
            // changes.
            items = newList;
            result.DispatchUpdatesTo(this);
        }
    }

    public class AllEventDiff : DiffUtil.Callback
    {
        List<AllEvents> list;
        List<AllEvents> newList;
        public AllEventDiff(List<AllEvents> list, List<AllEvents> newList)
        {
            this.list = list;
            this.newList = newList;
        }

        public override int OldListSize => list.Count;

        public override int NewListSize => newList.Count;

        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            // Content equality compares whole JSON strings, so a difference in any serialized
            // property marks the row as changed and it is bound again.
            var oldItem = JsonConvert.SerializeObject(list[oldItemPosition]);
            var newContacts = JsonConvert.SerializeObject(newList[newItemPosition]);
            return oldItem.Equals(newContacts);
        }

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            var oldItem = list[oldItemPosition];
            var newContacts = newList[newItemPosition];
            return oldItem.Id == newContacts.Id;
        }
    }
}
