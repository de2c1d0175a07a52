/*
 * Backs a single chat conversation screen. It reads one participant's stored messages from the
 * local chat database and turns them into display models grouped under per-day headers. It also
 * sends new messages to the server and stores sent messages locally. Incoming messages arrive
 * through MessagingCenter under "ChatMessage" and are passed to the screen held in @delegate, so
 * RegisterObservers must run before delivery starts and UnregisterObservers when the screen goes
 * away. Blocking and unblocking are split into a local database call and a server call, which
 * callers must invoke separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventApp;
using EventApp.Core.Model;
using Ixvovik.Android.Models.Chat;
using EventApp.Core.HelperClasses;
using Microsoft.Maui.Controls;
using EventApp.Core.HelperClasses.APICalls;
using ChatMessage = RenleDex.Standard.Model.ChatMessage;
using ChatStartMessage = RenleDex.Standard.Model.ChatStartMessage;
using RenleDex.Standard.HelperClasses;
using RenleDex.ChatLib;

namespace Ixvovik.Android.ServiceLayers.Chat
{
    internal class ChatMessageResource
    {
        /// <summary>
        /// Held weakly so the subscription made in RegisterObservers does not keep the screen
        /// alive. If the reference is unset or its target has been collected, incoming messages are
        /// dropped.
        /// </summary>
        internal WeakReference<IChatMessageResource> @delegate;

        internal static bool IsInitialized => ChatHelperDroid.IsChatInitialized;

        internal static bool IsInitializing => ChatHelperDroid.IsChatInitializing;

        internal string ClientGuid => ChatHelperDroid.Instance.getClientGuid();

        /// <summary>
        /// Returns the messages keyed by their day header text. A null or empty result from the
        /// database gives an empty dictionary, never null. Every message gets participantName as
        /// its author, and IsMine depends only on whether the sender id equals myParticipantId.
        /// </summary>
        internal Dictionary<string, List<ChatMessageModel>> GetChatMessagesForParticipant(int chatParticipantId,
            int myParticipantId, string participantName)
        {
            List<ChatMessage> chatMessages = ChatSQLClient.getInstance().GetMessagesByParticipantId(chatParticipantId);

            if (chatMessages == null || chatMessages.Count < 1)
            {
                return new Dictionary<string, List<ChatMessageModel>>();
            }

            var chatMessageModels = new List<ChatMessageModel>();

            foreach (ChatMessage chat in chatMessages)
            {
                // Stored timestamps go through ToLocalTime before formatting, so the bubble time
                // shows in the device's time zone.
                string dateString = GetBubbleDateString(chat.Timestamp.ToLocalTime());

                chatMessageModels.Add(new ChatMessageModel
                {
                    Text = chat.Body,
                    Timestamp = chat.Timestamp,
                    TimestampString = dateString,
                    Key = chat.Key,
                    AuthorName = participantName,
                    IsMine = (chat.FromPId == myParticipantId)
                });
            }
            return SortChatList(chatMessageModels);
        }

        /// <summary>
        /// Sorting by timestamp before grouping keeps each day's list in chronological order, and
        /// groups are created in date order. Example: 9:00 and 8:00 on one day plus 7:00 the next
        /// day give [8:00, 9:00] under the first header and [7:00] under the second. Two dates that
        /// format to the same header text fall into one group.
        /// </summary>
        private static Dictionary<string, List<ChatMessageModel>> SortChatList(
                                      List<ChatMessageModel> chatMessageModels) => chatMessageModels.OrderBy(x => x.Timestamp)
                                      .GroupBy(y => GetDateHeaderString(y.Timestamp.ToLocalTime().Date))
                                      .ToDictionary(x => x.Key, y => y.ToList());

        /// <summary>
        /// Builds the outgoing DTO with the current UTC time and this device's chat client guid,
        /// and returns the server response unchanged. Nothing is stored locally here;
        /// SaveMessageToDB does that.
        /// </summary>
        internal async Task<BaseResponseModel> SendMessageToServer(string authToken, string enteredMessage, int toParticipantId)
        {
			var chatMessageDTO = new ChatMessageDTO
			{
				ToPId = toParticipantId,
				Msg = enteredMessage,
				Time = DateTime.UtcNow,
				ClientGuid = this.ClientGuid
			};

			return await ChatAPIClient.Instance.PostChatMessage(authToken, chatMessageDTO);
        }

        /// <summary>
        /// Creates a bubble model for text the user has just entered, stamped with the local time
        /// and marked as the user's own. It has no Key and no AuthorName.
        /// </summary>
        internal ChatMessageModel GetMessageModelItem(string text)
        {
            var now = DateTime.Now;
            string dateString = GetBubbleDateString(now);

            return new ChatMessageModel
            {
                Text = text,
                Timestamp = now,
                IsMine = true,
                TimestampString = dateString
            };
        }

        /// <summary>
        /// Each saved message gets a new random guid as its Key and a UTC timestamp.
        /// GetChatMessagesForParticipant later converts that timestamp back to local time.
        /// </summary>
        internal void SaveMessageToDB(int myParticipantId, int toParticipantId, string enteredMessage)
        {
            var chatMessage = new ChatMessage
            {
                FromPId = myParticipantId,
                ToPId = toParticipantId,
                Body = enteredMessage,
                Timestamp = DateTime.UtcNow,
                Key = System.Guid.NewGuid().ToString()
            };

            ChatSQLClient.getInstance().SaveMessage(chatMessage);
        }

        internal void RegisterObservers()
        {
            MessagingCenter.Subscribe<FirebaseChatMessage>(this, 
                                                  "ChatMessage", 
                                                   message =>
            {
                // The comparison with true covers both a null @delegate and a collected target; in
                // either case the message is ignored.
                if(@delegate?.TryGetTarget(out IChatMessageResource chatMessageResource) == true)
                {
                    chatMessageResource?.OnMessageReceived(
                        message.FrPId, 
                        message.Msg, 
                        message.Time,
                        message.Key);
                }
            });
        }

        internal void UnregisterObservers()
        {
            MessagingCenter.Unsubscribe<FirebaseChatMessage>(this, "ChatMessage");
        }

        /// <summary>
        /// Records the local current time as this conversation's last read time.
        /// </summary>
        internal void ChangeLastMessageRead(int chatParticipantId)
        {
            ChatSQLClient.getInstance().ChangeLastMessageRead(chatParticipantId, DateTime.Now);
        }

        /// <summary>
        /// Broadcasts an empty ChatStartMessage under "UnreadMessageCounter". Whatever subscribes
        /// to that name decides how the count is refreshed.
        /// </summary>
        internal void UpdateMenuMessageCount() 
        {
            MessagingCenter.Send(new ChatStartMessage(), "UnreadMessageCounter");
        }

        internal void StartChatService()
        {
            MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
        }

        internal static string GetBubbleDateString(DateTime datetime)
        {
            return DateTimeStandardFormatsHelper.Instance.GetChatBubbleTime(datetime);
        }

        internal static string GetDateHeaderString(DateTime datetime)
        {
            return DateTimeStandardFormatsHelper.Instance.GetChatDateHeader(datetime);
        }

        /// <summary>
        /// Changes only the local database. MarkParticipantBlockInServer must be called separately
        /// to tell the server.
        /// </summary>
        internal void MarkParticipantBlockInDB(int participantId)
        {
            ChatSQLClient.getInstance().BlockChatParticipant(participantId);
        }

        internal void MarkParticipantUnBlockInDB(int participantId)
        {
            ChatSQLClient.getInstance().UnblockChatParticipant(participantId);
        }

        internal async Task<BaseResponseModel> MarkParticipantBlockInServer(string authToken, int participantId)
        {
            return await ChatAPIClient.Instance.BlockParticipant(authToken, participantId);
        }

        internal async Task<BaseResponseModel> MarkParticipantUnBlockInServer(string authToken, int participantId)
        {
            return await ChatAPIClient.Instance.UnblockParticipant(authToken, participantId);
        } 
    }
}
