/*
 * Tells DiffUtil how two activity feed lists relate. Rows with equal FirebaseId are the same item,
 * and such an item counts as unchanged only when the JSON serializations of both objects are
 * identical strings. The callback keeps references to both lists, so neither may change while the
 * diff is being calculated.
 */
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.Model;
using Newtonsoft.Json;

namespace EventApp.Adapter.Common
{
    public class ActivityFeedCommentDiff : DiffUtil.Callback
    {
        private List<ActivityFeedNewModel> list;
        private List<ActivityFeedNewModel> newList;

        public ActivityFeedCommentDiff(List<ActivityFeedNewModel> list, List<ActivityFeedNewModel> newList)
        {
            this.list = list;
            this.newList = newList;
        }

        public override int OldListSize { get { return list.Count; } }

        public override int NewListSize { get { return newList.Count; } }

        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            return JsonConvert.SerializeObject(list[oldItemPosition]).Equals(JsonConvert.SerializeObject(newList[newItemPosition]));
        }

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            return list[oldItemPosition].FirebaseId == newList[newItemPosition].FirebaseId;
        }
    }
}
