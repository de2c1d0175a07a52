/*
 * Lists group selection questions on the profile screen, one row per question with its chosen
 * answer, and raises ItemClick with the tapped row's position. Updates go through DiffUtil:
 * GroupSelectionDiff matches questions by Id and compares their contents as JSON, and updateList
 * dispatches the result after swapping in the new list.
 */
using AndroidX.RecyclerView.Widget;
using Ixvovik.Android.Adapter.ViewHolder;
using RenleDex.Standard.Model;
using ViewGroup = Android.Views.ViewGroup;

namespace Ixvovik.Android.Adapter
{
    public class GroupSelectionProfileListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        private List<GroupSelections> _groupSelectionQuestionList;

        public GroupSelectionProfileListAdapter()
        {
            _groupSelectionQuestionList = [];
        }

        public override int ItemCount => _groupSelectionQuestionList.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as GroupSelectionProfileListingHolder).BindText(_groupSelectionQuestionList[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each row inflates the profile question layout, and the holder reports taps through
            // OnClick.
            return new GroupSelectionProfileListingHolder(global::Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.profile_group_selection_all_question, parent, false), OnClick);
        }

        private void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        public void updateList(List<GroupSelections> newList)
        {
            // The diff is computed while the old list still holds its items; clearing it
            // afterwards does not change the result.
            DiffUtil.DiffResult diffResult = DiffUtil.CalculateDiff(new GroupSelectionDiff(_groupSelectionQuestionList, newList));
            _groupSelectionQuestionList.Clear();
            _groupSelectionQuestionList = newList;
            diffResult.DispatchUpdatesTo(this);
        }
    }

    internal class GroupSelectionDiff : DiffUtil.Callback
    {
        private List<GroupSelections> list;
        private List<GroupSelections> newList;

        public GroupSelectionDiff(List<GroupSelections> list, List<GroupSelections> newList)
        {
            this.list = list;
            this.newList = newList;
        }

        public override int OldListSize => list.Count;

        public override int NewListSize => newList.Count;

        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            // Any serialized difference, such as a new answered option id, marks the row as
            // changed so it is rebound.
            return Newtonsoft.Json.JsonConvert.SerializeObject(list[oldItemPosition]).Equals(Newtonsoft.Json.JsonConvert.SerializeObject(newList[newItemPosition]));
        }

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            // Questions are matched by Id, so an answered question keeps its row position instead
            // of being reinserted.
            return list[oldItemPosition].Id == newList[newItemPosition].Id;
        }
    }
}
