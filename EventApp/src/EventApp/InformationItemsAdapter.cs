/*
 * Shows custom category items in a RecyclerView and raises ItemClick with the int that each row's
 * holder reports. The branding and click callback go to each holder when it is created. updateList
 * replaces the contents and dispatches only the changed rows, with CustomCategoryDiff matching
 * items by Id and comparing their contents as JSON.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using Java.Lang;
using RenleDex.Standard.Model;
using Newtonsoft.Json;

namespace EventApp
{
    public class InformationItemsAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        private List<CustomCategoryItem> listItems;
        public CustomBranding customBranding;

        public InformationItemsAdapter(CustomBranding customBranding)
        {
            listItems = new List<CustomCategoryItem>();
            this.customBranding = customBranding;
        }

        public override int ItemCount => listItems.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as InformationItemViewHolder).BindText(listItems[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new InformationItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.information_info_item, parent, false), customBranding, OnClick);
        }

        private void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        public void updateList(List<CustomCategoryItem> newList)
        {
            // The diff is calculated before Clear because CustomCategoryDiff reads this same
            // listItems list; the new entries are then copied in rather than aliased.
            var diff = AndroidX.RecyclerView.Widget.DiffUtil.CalculateDiff(new CustomCategoryDiff(listItems, newList));
            listItems.Clear();
            listItems.AddRange(newList);
            diff.DispatchUpdatesTo(this);
        }
    }

    public class CustomCategoryDiff : AndroidX.RecyclerView.Widget.DiffUtil.Callback
    {
        private List<CustomCategoryItem> list;
        private List<CustomCategoryItem> newList;

        public CustomCategoryDiff(List<CustomCategoryItem> list, List<CustomCategoryItem> newList)
        {
            this.list = list;
            this.newList = newList;
        }

        public override int OldListSize => list.Count;

        public override int NewListSize => newList.Count;

        /// <summary>
        /// Any difference in the serialized JSON of two items with the same Id makes DiffUtil
        /// rebind that row.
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
