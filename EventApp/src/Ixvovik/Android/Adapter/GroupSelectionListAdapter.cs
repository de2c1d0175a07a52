/*
 * Lists a group selection question's answer options and animates list changes with DiffUtil.
 * updateList diffs the current options against the new list, swaps in the new list, and dispatches
 * the computed inserts, removals, moves and changes. GroupSelectionOptionsDiff treats two options
 * as the same item when their Ids match and as unchanged when their JSON serializations are equal.
 */
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using RenleDex.Standard.Model;
using ViewGroup = Android.Views.ViewGroup;

namespace Ixvovik.Android.Adapter
{
    public class GroupSelectionListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        public List<GroupSelectionOptions> _groupSelectionOptionList;

        public GroupSelectionListAdapter()
        {
            _groupSelectionOptionList = [];
        }

        public override int ItemCount => _groupSelectionOptionList.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as GroupSelectionHolder).BindText(_groupSelectionOptionList[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder receives the list reference current at creation, along with OnClick for
            // taps.
            return new GroupSelectionHolder(global::Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.edit_group_selection_option, parent, false), _groupSelectionOptionList, OnClick);
        }

        private void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        public void updateList(List<GroupSelectionOptions> newList)
        {
            // CalculateDiff reads both lists right away, so the result is already fixed before the
            // old list is cleared.
            DiffUtil.DiffResult diffResult = DiffUtil.CalculateDiff(new GroupSelectionOptionsDiff(_groupSelectionOptionList, newList));
            _groupSelectionOptionList.Clear();
            _groupSelectionOptionList = newList;
            // Dispatched after the swap so that ItemCount already reports the new size while the
            // updates are applied.
            diffResult.DispatchUpdatesTo(this);
        }
    }

    public class GroupSelectionOptionsDiff : DiffUtil.Callback
    {
        private List<GroupSelectionOptions> list;
        private List<GroupSelectionOptions> newList;

        public GroupSelectionOptionsDiff(List<GroupSelectionOptions> list, List<GroupSelectionOptions> newList)
        {
            this.list = list;
            this.newList = newList;
        }

        public override int OldListSize => list.Count;

        public override int NewListSize => newList.Count;

        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            // Any serialized property difference counts as changed and triggers a rebind of that
            // row.
            return Newtonsoft.Json.JsonConvert.SerializeObject(list[oldItemPosition]).Equals(Newtonsoft.Json.JsonConvert.SerializeObject(newList[newItemPosition]));
        }

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            // An option with the same Id but edited fields counts as the same item, so it is
            // rebound in place rather than removed and inserted.
            return list[oldItemPosition].Id == newList[newItemPosition].Id;
        }
    }
}
