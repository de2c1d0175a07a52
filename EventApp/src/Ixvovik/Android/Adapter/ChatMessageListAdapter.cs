/*
 * Shows a chat as one flat RecyclerView list of date header rows and message rows, with the user's
 * own messages on the right and others' on the left. The static helpers build
 * ChatRecyclerViewModel rows, either from messages grouped by date or from single messages or
 * dates. Update hands the list to the adapter. GetItemViewType maps each row to one of three
 * codes, which OnCreateViewHolder turns into a layout and OnBindViewHolder fills.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

using Ixvovik.Android.Adapter.ViewHolder;
using Ixvovik.Android.Models.Chat;

using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Ixvovik.Android.Adapter
{
    internal sealed class ChatMessageListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The codes GetItemViewType returns and OnCreateViewHolder branches on.
        /// </summary>
        private const byte DATE_VIEW = 0;
        private const byte LEFT_MESSAGE_VIEW = 1;
        private const byte RIGHT_MESSAGE_VIEW = 2;

        private List<ChatRecyclerViewModel> _chatMessageModels = [];

        public override int ItemCount => _chatMessageModels.Count;

        internal ChatMessageListAdapter()
        {
        }

        /// <summary>
        /// Only swaps the reference and raises no change notification, so the caller must notify
        /// the RecyclerView afterwards.
        /// </summary>
        internal void Update(List<ChatRecyclerViewModel> chatMessageModels)
        {
            _chatMessageModels = chatMessageModels;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The pattern checks leave a holder of an unexpected class unbound instead of throwing
            // on a cast.
            if (holder.ItemViewType == DATE_VIEW)
            {
                if (holder is DateHeaderViewHolder dateHeaderViewHolder)
                {
                    dateHeaderViewHolder.BindText(_chatMessageModels[position].DateHeader);
                }
            }
            else
            {
                // Message and time are read for both message types before choosing the holder.
                string message = _chatMessageModels[position].Text;
                string time = _chatMessageModels[position].Timestamp;
                if (holder.ItemViewType == LEFT_MESSAGE_VIEW)
                {
                    if (holder is ChatLeftMessageItemViewHolder chatLeftMessageItemViewHolder)
                    {
                        chatLeftMessageItemViewHolder.Bind(message, time);
                    }
                }
                else if (holder is ChatRightMessageItemViewHolder chatRightMessageItemViewHolder)
                {
                    chatRightMessageItemViewHolder.Bind(message, time);
                }
            }
        }

        /// <summary>
        /// Any code other than 0 or 1 inflates the right-hand layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(global::Android.Views.ViewGroup parent, int viewType)
        {
            if (viewType == DATE_VIEW)
            {
                View dateView = global::Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listitem_chat_date, parent, false);
                return new DateHeaderViewHolder(dateView);
            }
            else if (viewType == LEFT_MESSAGE_VIEW)
            {
                View leftMessageView = global::Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listitem_chat_message_left, parent, false);
                return new ChatLeftMessageItemViewHolder(leftMessageView);
            }
            else
            {
                View rightMessageView = global::Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listitem_chat_message_right, parent, false);
                return new ChatRightMessageItemViewHolder(rightMessageView);
            }
        }

        public override int GetItemViewType(int position)
        {
            // Date rows are checked first, so IsMine matters only for message rows.
            if (_chatMessageModels[position].Type == ChatViewHolderType.Date)
            {
                return DATE_VIEW;
            }
            else if (_chatMessageModels[position].IsMine)
            {
                return RIGHT_MESSAGE_VIEW;
            }
            else
            {
                return LEFT_MESSAGE_VIEW;
            }
        }

        /// <summary>
        /// Flattens the grouped messages in the dictionary's enumeration order, putting a date row
        /// before each group. For example, {"Mon": [a, b], "Tue": [c]} yields Mon, a, b, Tue, c,
        /// which is five rows. Null or empty input returns an empty list.
        /// </summary>
        internal static List<ChatRecyclerViewModel> GetChatRecyclerViewModels(Dictionary<string, List<ChatMessageModel>> chatMessagesDictionary)
        {
            List<ChatRecyclerViewModel> chatMessageRecyclerViewModels = [];

            if (chatMessagesDictionary == null || chatMessagesDictionary.Count == 0)
            {
                return chatMessageRecyclerViewModels;
            }

            for (int position = 0; position < chatMessagesDictionary.Count; position++)
            {
                KeyValuePair<string, List<ChatMessageModel>> keyValuePair = chatMessagesDictionary.ElementAt(position);
                string dateString = keyValuePair.Key;

                chatMessageRecyclerViewModels.Add(new ChatRecyclerViewModel()
                {
                    Type = ChatViewHolderType.Date,
                    DateHeader = dateString
                });

                // The key comes from the dictionary itself, so this lookup finds its group.
                if (chatMessagesDictionary.TryGetValue(dateString, out List<ChatMessageModel> chatMessageModels))
                {
                    foreach (ChatMessageModel chatMessageModel in chatMessageModels)
                    {
                        chatMessageRecyclerViewModels.Add(new ChatRecyclerViewModel()
                        {
                            Type = ChatViewHolderType.Message,
                            AuthorName = chatMessageModel.AuthorName,
                            IsMine = chatMessageModel.IsMine,
                            Key = chatMessageModel.Key,
                            Text = chatMessageModel.Text,
                            Timestamp = chatMessageModel.TimestampString
                        });
                    }
                }
            }

            return chatMessageRecyclerViewModels;
        }

        /// <summary>
        /// Copies TimestampString into the row's Timestamp, which is the value shown as the message
        /// time.
        /// </summary>
        internal static ChatRecyclerViewModel GetChatMessageRecyclerViewModel(ChatMessageModel model)
        {
            return GetChatMessageRecyclerViewModel(model.AuthorName, model.IsMine, model.Key, model.Text, model.TimestampString);
        }

        /// <summary>
        /// Builds a lone date header row, for example when a message starts a new day.
        /// </summary>
        internal static ChatRecyclerViewModel GetChatRecyclerViewModel(string time)
        {
            ChatRecyclerViewModel chatMessageRecyclerViewModels = new ()
            {
                Type = ChatViewHolderType.Date,
                DateHeader = time
            };

            return chatMessageRecyclerViewModels;
        }

        internal static ChatRecyclerViewModel GetChatMessageRecyclerViewModel(string autherName, bool isMine, string key, string message, string timeStamp)
        {
            ChatRecyclerViewModel chatMessageRecyclerViewModel = new ()
            {
                Type = ChatViewHolderType.Message,
                AuthorName = autherName,
                IsMine = isMine,
                Key = key,
                Text = message,
                Timestamp = timeStamp
            };

            return chatMessageRecyclerViewModel;
        }
    }
}
