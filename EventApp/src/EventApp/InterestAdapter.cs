/*
 * Binds InterestBaseClass items to InterestHolder rows in a RecyclerView and reports taps as
 * positions. Each holder is handed OnClick when it is created, so a tap goes from the holder to
 * OnClick and on to ItemClick's subscribers.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;

namespace EventApp
{
    /// <summary>
    /// Lists the event's interests as check boxes; a tap on a row reports its position.
    /// </summary>
    public class InterestAdapter : RecyclerView.Adapter
    {
        readonly List<InterestBaseClass> items;

        public event EventHandler<int> ItemClick;

        public InterestAdapter(List<InterestBaseClass> items)
        {
            this.items = items;
        }

        public override int ItemCount => items.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new InterestHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_interest_item, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as InterestHolder).BindText(items[position]);
        }

        private void OnClick(int position)
        {
            // When nobody has subscribed, the tap is dropped.
            ItemClick?.Invoke(this, position);
        }
    }
}
