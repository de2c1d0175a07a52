/*
 * Shows a dialogue item's NotificationOption choices in a RecyclerView. The adapter keeps its own
 * copy of the options and hands that same list, the dialogue item and the feedback UI to every
 * holder it creates. A holder reports a click as an int, which comes back out through ItemClick.
 * setFeedback and setIsCardEnabled only store values, so they reach holders created or bound after
 * the call.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using EventApp.Models;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.Common
{
    public class CommonListingDialogueAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        private List<NotificationOption> NotificationOptionList;
        public bool IsCardEnabled;
        public bool IsAnswered;
        private EventApp.Models.DialogueItemModel Dialogueitem;
        private PickCorrectFeedbackUI Feedback;

        public CommonListingDialogueAdapter(List<NotificationOption> _list, DialogueItemModel Dialogueitem)
        {
            // Copying the caller's list keeps updateList's Clear and AddRange from altering the
            // list the caller passed in.
            NotificationOptionList = new List<NotificationOption>(_list);
            this.Dialogueitem = Dialogueitem;
        }
        public void setFeedback(PickCorrectFeedbackUI feedback)
        {
            Feedback = feedback;
        }

        public void setIsCardEnabled(bool isCardEnabled, bool isAnswered)
        {
            IsCardEnabled = isCardEnabled;
            IsAnswered = isAnswered;
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.common_listingdialogue, parent, false);
            // Feedback is read at this point, so setFeedback has to run before holders are created
            // for them to receive it.
            return new CommonDialogListingHolder(itemView, NotificationOptionList, Dialogueitem, _ => OnClick(_), Feedback);
        }

        void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }
        /// <summary>
        /// Only the two flags and the position are passed here; the holder was given the option
        /// list when it was created.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as CommonDialogListingHolder).BindText(IsCardEnabled, IsAnswered, position);
        }

        public override int ItemCount => NotificationOptionList.Count;

        /// <summary>
        /// The diff must be calculated before Clear, because Clear empties the old list that the
        /// diff reads. Afterwards the adapter's own list, shared with the holders, holds newList's items.
        /// </summary>
        public void updateList(List<NotificationOption> newList)
        {
            var notifications1 = DiffUtil.CalculateDiff(new CommonListingDialogueDiff(NotificationOptionList, newList));
            NotificationOptionList.Clear();
            NotificationOptionList.AddRange(newList);
            notifications1.DispatchUpdatesTo(this);
        }
    }
}
