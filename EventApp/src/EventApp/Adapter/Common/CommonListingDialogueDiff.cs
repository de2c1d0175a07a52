/*
 * DiffUtil callback for two NotificationOption lists, used by
 * CommonListingDialogueAdapter.updateList. Options are matched by Id, and a matched pair counts as
 * unchanged only when their JSON serializations are identical strings.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Newtonsoft.Json;

namespace EventApp.Adapter.Common
{
    public class CommonListingDialogueDiff:DiffUtil.Callback
    {
        private List<RenleDex.Standard.Model.NotificationOption> list;
        private List<RenleDex.Standard.Model.NotificationOption> newList;

        public CommonListingDialogueDiff(List<RenleDex.Standard.Model.NotificationOption> list, List<RenleDex.Standard.Model.NotificationOption> newList)
        {
            this.list = list;
            this.newList = newList;
        }

        public override int OldListSize => list.Count;

        public override int NewListSize => newList.Count;

        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
        {
            // A change in any serialized property, including a nested one, makes the pair count as
            // changed, so its row is rebound.
            return (JsonConvert.SerializeObject(list[oldItemPosition])).Equals(JsonConvert.SerializeObject(newList[newItemPosition]));
        }

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
        {
            return list[oldItemPosition].Id == newList[newItemPosition].Id;
        }
    }
}
