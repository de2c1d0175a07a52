/*
 * Lists chat participants in a RecyclerView and raises ItemClick with the position of the row the
 * holder reports as tapped.
 */
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using Ixvovik.Android.Models.Chat;

namespace Ixvovik.Android.Adapter
{
    internal sealed class ChatParticipantListAdapter : RecyclerView.Adapter
    {
        private readonly List<ChatParticipantModel> _chatParticipants;

        internal event EventHandler<int> ItemClick;

        public override int ItemCount => _chatParticipants.Count;

        internal ChatParticipantListAdapter()
        {
            _chatParticipants = [];
        }

        /// <summary>
        /// Copies into the adapter's own list, so later changes to the caller's list do not affect
        /// it. Null leaves the list empty, and no change notification is raised.
        /// </summary>
        internal void UpdateList(List<ChatParticipantModel> chatParticipants)
        {
            _chatParticipants.Clear();
            if (chatParticipants != null)
            {
                _chatParticipants.AddRange(chatParticipants);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as ChatParticipantItemViewHolder).Bind(_chatParticipants[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(global::Android.Views.ViewGroup parent, int viewType)
        {
            return new ChatParticipantItemViewHolder(global::Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listitem_chat_participant, parent, false), OnClick);
        }

        /// <summary>
        /// Forwards the holder's position to subscribers; with no subscriber the tap is dropped.
        /// </summary>
        private void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }
}
