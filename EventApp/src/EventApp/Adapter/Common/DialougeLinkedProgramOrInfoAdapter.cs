/*
 * Lists DialogueLinkedItemModel entries in a RecyclerView, with one DialogueLinkedItemHolder per
 * row. It re-raises the int each holder reports through ItemClick. The caller's list is held by
 * reference, so edits to it appear once the view is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using RenleDex.Standard;

namespace EventApp.Adapter.Common
{
    public class DialougeLinkedProgramOrInfoAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        private List<DialogueLinkedItemModel> dialogueLinkedItemsList;

        public DialougeLinkedProgramOrInfoAdapter(List<DialogueLinkedItemModel> dialogueLinkedItemsList)
        {
            this.dialogueLinkedItemsList = dialogueLinkedItemsList;
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.DialougeLinkedItemChild, parent, false);
            return new DialogueLinkedItemHolder(itemView, _ => OnClick(_));
        }

        void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        /// <summary>
        /// ElementAtOrDefault hands the holder the type's default instead of throwing when position
        /// is past the end of the list.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as DialogueLinkedItemHolder).BindText(dialogueLinkedItemsList.ElementAtOrDefault(position));
        }

        /// <summary>
        /// Only swaps the reference and sends no notification, so the rows change only after the
        /// adapter is notified.
        /// </summary>
        public void UpdateList(List<DialogueLinkedItemModel> newDialogueLinkedItemsList)
        {
            dialogueLinkedItemsList = newDialogueLinkedItemsList;
        }

        public override int ItemCount => dialogueLinkedItemsList.Count;
    }
}
