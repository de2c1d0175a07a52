/*
 * Drives drag-to-reorder for RankingDialogueAdapter through ItemTouchHelper. Only option rows can
 * be dragged, not the header at position 0, and only up or down; swiping is off. During a drag,
 * OnMove swaps entries in MasterListItems, whose indices are adapter positions minus one for the
 * header. When the drag ends, ClearView resets the row's look and refreshes the whole list.
 */
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.Common
{
    public class ItemMoveCallback : ItemTouchHelper.Callback
    {
        public RankingDialogueAdapter Adapter;
        public List<NotificationOption> MasterListItems;
        /// <summary>
        /// DragFrom and DragTo hold -1 when no move is pending; OnMove resets both to -1 after each
        /// swap.
        /// </summary>
        public int DragFrom = -1;
        public int DragTo = -1;
        public ItemMoveCallback(RankingDialogueAdapter adapter, List<NotificationOption> masterlistItems)
        {
            this.Adapter = adapter;
            this.MasterListItems = masterlistItems;
        }
        public override bool IsLongPressDragEnabled => true;
        public override bool IsItemViewSwipeEnabled => false;
        public override int GetMovementFlags(RecyclerView p0, RecyclerView.ViewHolder viewHolder)
        {
            if (viewHolder.ItemViewType == RankingDialogueAdapter.DIALOG_HEADER)
            {
                return MakeMovementFlags(0, 0);
            }
            else
            {
                return MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, 0);
            }
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // Refusing moves across view types keeps option rows from being dropped onto the
            // header.
            if (viewHolder.ItemViewType != target.ItemViewType) return false;

            var fromPos = viewHolder.AdapterPosition;
            var toPos = target.AdapterPosition;

            if (DragFrom == -1)
                DragFrom = fromPos;

            DragTo = toPos;

            // Example: a move from position 2 to 3 sets DragFrom to 2 and DragTo to 3, swaps
            // MasterListItems[1] and [2], then resets both to -1, so each OnMove call does its own
            // swap.
            if (DragFrom != -1 && DragTo != -1 && DragFrom != DragTo)
            {
                Swap(DragFrom, DragTo);
                DragFrom = DragTo = -1;
            }


            // Reports the move to the adapter using the holders' current positions, which animates
            // the row; the data was already swapped above.
            Adapter.NotifyItemMoved(viewHolder.AdapterPosition, target.AdapterPosition);

            return true;
        }

        public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            base.OnSelectedChanged(viewHolder, actionState);
            if (actionState != ItemTouchHelper.ActionStateIdle)
                if (viewHolder is RankingDialogListingHolder)
                {
                    var myViewHolder = viewHolder as RankingDialogListingHolder;
                    Adapter.onRowSelected(myViewHolder);
                }
        }

        public void Swap(int indexA, int indexB)
        {
            // Position 0 is the header and has no entry in MasterListItems, so a swap that
            // involves it does nothing.
            if (indexA == 0 || indexB == 0)
                return;


            var itemA = MasterListItems[indexA - 1];
            MasterListItems[indexA - 1] = MasterListItems[indexB - 1];
            MasterListItems[indexB - 1] = itemA;
        }


        public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            base.ClearView(recyclerView, viewHolder);
            if (viewHolder.ItemViewType == RankingDialogueAdapter.DIALOG_VIEW)
                if (viewHolder is RankingDialogListingHolder)
                {
                    var myViewHolder = viewHolder as RankingDialogListingHolder;
                    Adapter.onRowClear(myViewHolder);
                }
            // Rebinding every row after the drop refreshes position-based content, such as the
            // index the adapter passes to each holder.
            Adapter.NotifyDataSetChanged();
        }

        public override void OnSwiped(RecyclerView.ViewHolder p0, int p1)
        {

        }

        public interface ItemTouchHelperContract
        {
            void onRowSelected(RankingDialogListingHolder myViewHolder);
            void onRowClear(RankingDialogListingHolder myViewHolder);
        }
    }
}
