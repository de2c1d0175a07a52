/*
 * Shows a ranking dialogue. Position 0 is a header bound to the DialogueItemModel, and each later
 * position shows NotificationOptionsList[position - 1]. ItemMoveCallback lets the user drag option
 * rows to reorder them and calls onRowSelected and onRowClear to change a row's background.
 * updateList diffs the option lists and shifts every reported position by one for the header.
 * Header image clicks are raised as ImageClick with a null sender.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using EventApp.Core;
using EventApp.Models;
using RenleDex.Standard.Model;
using Newtonsoft.Json;

namespace EventApp.Adapter.Common
{
    public class RankingDialogueAdapter : RecyclerView.Adapter, ItemMoveCallback.ItemTouchHelperContract
    {
        public event EventHandler ImageClick;
        /// <summary>
        /// Public and held by reference, not copied. updateList empties this instance before
        /// replacing it, so whoever passed it in sees it cleared.
        /// </summary>
        public List<NotificationOption> NotificationOptionsList;
        public bool IsCardEnabled;
        public bool IsFront = true;
        private DialogueItemModel Dialogueitem;

        public RankingDialogueAdapter(List<NotificationOption> _list, DialogueItemModel Dialogueitem)
        {
            NotificationOptionsList = _list;
            this.Dialogueitem = Dialogueitem;
        }

        /// <summary>
        /// The diff runs before Clear empties the old list. The new list is then held by reference.
        /// The diff callback sees option indices without the header offset, which
        /// HeaderOffsetUpdateCallback adds when the updates are dispatched.
        /// </summary>
        public void updateList(List<NotificationOption> newList)
        {
            var notifications1 = DiffUtil.CalculateDiff(new RankingDialogueDiff(NotificationOptionsList, newList));
            // The count is read before Clear, which would otherwise make it zero.
            int oldCount = NotificationOptionsList.Count;
            NotificationOptionsList.Clear();
            NotificationOptionsList = newList;
            // When either list is empty, the header appears or disappears as well, because
            // ItemCount is 0 with no options, so the whole list is refreshed. Example: 0 old
            // options and 3 new ones take ItemCount from 0 to 4.
            if (oldCount == 0 || newList.Count == 0)
            {
                NotifyDataSetChanged();
            }
            else
            {
                notifications1.DispatchUpdatesTo(new HeaderOffsetUpdateCallback(this));
            }
        }

        /// <summary>
        /// Forwards DiffUtil's option-index updates to the adapter with each position shifted past
        /// the header. For example, an insert at option index 2 becomes NotifyItemRangeInserted(3,
        /// count).
        /// </summary>
        private class HeaderOffsetUpdateCallback : Java.Lang.Object, IListUpdateCallback
        {
            private readonly RecyclerView.Adapter adapter;

            public HeaderOffsetUpdateCallback(RecyclerView.Adapter adapter)
            {
                this.adapter = adapter;
            }

            public void OnInserted(int position, int count) => adapter.NotifyItemRangeInserted(position + 1, count);

            public void OnRemoved(int position, int count) => adapter.NotifyItemRangeRemoved(position + 1, count);

            public void OnMoved(int fromPosition, int toPosition) => adapter.NotifyItemMoved(fromPosition + 1, toPosition + 1);

            public void OnChanged(int position, int count, Java.Lang.Object payload) => adapter.NotifyItemRangeChanged(position + 1, count, payload);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == DIALOG_HEADER)
            {
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.common_listingdialogueranking_header, parent, false);
                return new RankingDialogHeaderHolder(itemView, () => OnClick());
            }
            View itemView1 = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.common_listingdialogueranking, parent, false);
            return new RankingDialogListingHolder(itemView1);
        }

        private void OnClick()
        {
            ImageClick?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// ItemMoveCallback compares holder view types with these two values, and GetItemViewType
        /// returns them.
        /// </summary>
        public static int DIALOG_HEADER = 0;
        public static int DIALOG_VIEW = 1;

        public void setIsCardEnabled(bool isCardEnabled, bool isFront)
        {
            IsCardEnabled = isCardEnabled;
            IsFront = isFront;
        }
        /// <summary>
        /// Option rows bind NotificationOptionsList[position - 1] with its zero-based index, so
        /// position 3 shows the third option with index 2.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder.ItemViewType == DIALOG_HEADER)
            {
                var HeaderHolder = holder as RankingDialogHeaderHolder;
                // The header text is rebound only while Utils.ShowMoreBind is set, but the focus
                // call below runs on every header bind.
                if (Utils.ShowMoreBind)
                {
                    HeaderHolder.BindText(Dialogueitem, IsFront);
                }
                HeaderHolder.setWCAGFocus();
            }
            else
            {
                (holder as RankingDialogListingHolder).BindText(NotificationOptionsList[position - 1], IsCardEnabled, (position - 1));
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return DIALOG_HEADER;
            }
            else
            {
                return DIALOG_VIEW;
            }
        }

        /// <summary>
        /// Diff callback over the bare option lists, without the header offset. Options match by Id
        /// and count as unchanged only when their JSON serializations are equal.
        /// </summary>
        public class RankingDialogueDiff : DiffUtil.Callback
        {
            private List<RenleDex.Standard.Model.NotificationOption> list;
            private List<RenleDex.Standard.Model.NotificationOption> newList;

            public RankingDialogueDiff(List<RenleDex.Standard.Model.NotificationOption> list, List<RenleDex.Standard.Model.NotificationOption> newList)
            {
                this.list = list;
                this.newList = newList;
            }

            public override int OldListSize => list.Count;

            public override int NewListSize => newList.Count;

            public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
            {
                return (JsonConvert.SerializeObject(list[oldItemPosition])).Equals(JsonConvert.SerializeObject(newList[newItemPosition]));
            }

            public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
            {
                return list[oldItemPosition].Id == newList[newItemPosition].Id;
            }
        }

        /// <summary>
        /// Called by ItemMoveCallback when a row is picked up, to tint its card; onRowClear sets a
        /// different colour when the drag ends.
        /// </summary>
        public void onRowSelected(RankingDialogListingHolder viewHolder)
        {
            viewHolder.ConstraintLayoutCardView.SetBackgroundResource(Resource.Color.colorInput);
        }

        public void onRowClear(RankingDialogListingHolder viewHolder)
        {
            viewHolder.ConstraintLayoutCardView.SetBackgroundResource(Resource.Color.cast_expanded_controller_background_color);
        }

        /// <summary>
        /// With no options there is no header either, so an empty list shows nothing; otherwise the
        /// count includes the header, so 4 options give 5.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (NotificationOptionsList.Count != 0)
                {
                    return NotificationOptionsList.Count + 1;
                }
                return 0;
            }
        }
    }
}
