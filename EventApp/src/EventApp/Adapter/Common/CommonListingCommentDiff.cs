/*
 * Tells RecyclerView's DiffUtil how two lists of LikeCommentNewModel differ. Items are matched by
 * CommentId, and a matched pair counts as unchanged only when both serialize to the same JSON
 * string.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.Model;
using Newtonsoft.Json;

namespace EventApp.Adapter.Common
{
    public class CommonListingCommentDiff:DiffUtil.Callback
    {
        private List<LikeCommentNewModel> list;
        private List<LikeCommentNewModel> newList;

        public CommonListingCommentDiff(List<LikeCommentNewModel> list, List<LikeCommentNewModel> newList)
        {
            this.list = list;
            this.newList = newList;
        }

        public override int OldListSize => list.Count;

        public override int NewListSize => newList.Count;

        /// <summary>
        /// Compares the full Newtonsoft.Json serialization, so a difference in any serialized
        /// property marks the pair as changed. DiffUtil calls this only for pairs that
        /// AreItemsTheSame accepted.
        /// </summary>
        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            return (JsonConvert.SerializeObject(list[oldItemPosition])).Equals(JsonConvert.SerializeObject(newList[newItemPosition]));
        }

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            return list[oldItemPosition].CommentId == newList[newItemPosition].CommentId;
        }
    }
}
