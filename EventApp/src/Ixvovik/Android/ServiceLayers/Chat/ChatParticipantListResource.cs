/*
 * Backs the chat participant list screen. It builds one row per participant who has at least one
 * stored message, skipping the user's own entry, and fills each row with block state, last message
 * text and time, and an unread flag from the local chat database. Rows are sorted so unblocked
 * participants come first, newest conversation first. It also listens on MessagingCenter for
 * connection state changes, requests to restore the chat database connection, and single
 * participants with new messages, and forwards connection changes and new rows to the screen held
 * weakly in @delegate. Chat startup state and the push flag live in ChatHelperDroid's static
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventApp;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Ixvovik.Android.Models.Chat;
using Microsoft.Maui.Controls;
using RenleDex.Standard.HelperClasses;

namespace Ixvovik.Android.ServiceLayers.Chat
{
    sealed class ChatParticipantListResource
    {
        /// <summary>
        /// Weak so the MessagingCenter subscriptions do not keep the screen alive.
        /// RegisterObservers' handlers call TryGetTarget on it without a null check, so it must be
        /// set before any messages arrive.
        /// </summary>
        internal WeakReference<IChatParticipantListResource> @delegate;

        internal bool IsInitialized => ChatHelperDroid.IsChatInitialized;

        internal bool IsInitializing => ChatHelperDroid.IsChatInitializing;

        internal bool IsComeFromAPNS => ChatHelperDroid.IsAPNPush;

        List<Participant> GetChatParticipantsInternal()
            => ChatSQLClient.getInstance().GetChatParticipants();

        /// <summary>
        /// Runs separate database queries per participant for the last message, block state and
        /// unread state, so the cost grows with the number of participants.
        /// </summary>
        internal List<ChatParticipantModel> GetChatParticipants(int myParticipantId)
        {
            List<Participant> participants = GetChatParticipantsInternal();
            List<ChatParticipantModel> chatParticipantModels = new List<ChatParticipantModel>();

            if (participants == null || participants.Count == 0)
            {
                return chatParticipantModels;
            }

            foreach (Participant participant in participants)
            {
                RenleDex.Standard.Model.ChatMessage chatMessage = ChatSQLClient.getInstance().GetLastMessage(participant.Id);

                // Skips the user's own record and anyone with no stored message. A participant who
                // has never exchanged messages is therefore not listed, and chatMessage is
                // non-null for the rest of the loop.
                if (myParticipantId == participant.Id || chatMessage is null)
                {
                    continue;
                }

                ChatParticipantModel chatParticipantModel = new ChatParticipantModel
				{ 
                    Id = participant.Id,
                    ImageUrl = participant.IconUrl,
					Name = participant.FirstName + " " + participant.LastName,
				};

				bool blockStatus = ChatSQLClient.getInstance().IsParticipantBlocked(participant.Id);
                chatParticipantModel.Blocked = blockStatus;

                if (!(chatMessage is null))
                {
                    // Converted to local time once and used both for the display text and for the
                    // sort key.
                    DateTime lastMessageDateTime = chatMessage.Timestamp.ToLocalTime();

					chatParticipantModel.LastMessage = chatMessage.Body;
					chatParticipantModel.LastMessageDateTimeString = GetLastMessageFormattedDateString(lastMessageDateTime);
                    chatParticipantModel.LastMessageDateTime = lastMessageDateTime;
				}
                else
                {
					chatParticipantModel.LastMessageDateTimeString = string.Empty;
					chatParticipantModel.LastMessageDateTime = new DateTime(2001, 1, 1);
				}

                bool hasUnreadMessage = ChatSQLClient.getInstance().HasUnreadMessages(chatParticipantModel.Id);
                chatParticipantModel.HasUnreadMessage = hasUnreadMessage;

                chatParticipantModels.Add(chatParticipantModel);
            }
            return SortParticipants(chatParticipantModels);
        }

        /// <summary>
        /// false sorts before true, so unblocked participants come first, and within each group the
        /// latest message comes first. Example: unblocked A at 10:00, blocked B at 11:00 and
        /// unblocked C at 9:00 sort as A, C, B.
        /// </summary>
        internal List<ChatParticipantModel> SortParticipants(List<ChatParticipantModel> chatParticipantModels) =>
                                                             chatParticipantModels.OrderBy(x => x.Blocked)
                                                             .ThenByDescending(x => x.LastMessageDateTime).ToList();

        internal async Task RefreshChat()
        {
            await ChatHelperDroid.Instance.RefreshChat();
        }

        internal async Task RestartChatService()
        {
            await ChatHelperDroid.Instance.InitializeChat();
        }

        internal void RegisterObservers()
        {
			// Maps the ChatInit flags to a single status: isInitilized takes priority over
			// isInitializing, and any other case is reported as Failed.
			MessagingCenter.Subscribe<ChatInit>(this, 
                                       "ChatInit", 
                                        message =>
            {
				if (@delegate.TryGetTarget(out IChatParticipantListResource chatParticipantListResource))
				{
					ChatConnectionStatus chatConnectionStatus;
					if (message.isInitilized)
					{
						chatConnectionStatus = ChatConnectionStatus.Initialized;
					}
					else if (message.isInitializing)
					{
						chatConnectionStatus = ChatConnectionStatus.Initializing;
					}
					else
					{
						chatConnectionStatus = ChatConnectionStatus.Failed;
					}

					chatParticipantListResource?.OnConnectionChange(chatConnectionStatus);
				}
			});

            // Restores the chat database connection when a new chat SQL instance is announced. No
            // delegate is involved.
            MessagingCenter.Subscribe<ChatStartMessage>(this, 
			                                   "NewChatSQLInstance", 
                                                    message =>
			{
				ChatSQLClient.getInstance().RestoreConnection();
			});

			// Builds a row for one participant, looked up by id in the participant database, so
			// the screen can add or refresh it without reloading the whole list. Ids that are not
			// found are ignored.
			MessagingCenter.Subscribe<ChatParticipant>(this,
	                                  "ChatParticipant",
		                                    message =>
	      {
				   Participant participant = ParticipantSQLClient.
				                                                  GetInstance(Util.DBManagerParams).
											                      GetParticipantInfo(message.Id);

                  if (participant != null)
                  {
			          ChatParticipantModel model = new ChatParticipantModel
					  {
						  Id = participant.Id,
						  ImageUrl = participant.IconUrl,
						  Name = participant.FirstName + " " + participant.LastName,
					  };

			          bool blockStatus = ChatSQLClient.getInstance().IsParticipantBlocked(participant.Id);

			          RenleDex.Standard.Model.ChatMessage chatMessage = ChatSQLClient.getInstance().
				                                                                    GetLastMessage(participant.Id);
                      // Blocked participants show fixed text instead of their last message. They
                      // also get a 1999 date, older than the 2001 date used when there is no
                      // message.
                      if (blockStatus)
                      {
                          model.LastMessage = "User is blocked";
                          model.LastMessageDateTimeString = string.Empty;
						  model.LastMessageDateTime = new DateTime(1999,1,1);
			          }
                      else if (!(chatMessage is null))
                      {
						  model.LastMessage = chatMessage.Body;
				          model.LastMessageDateTimeString = DateTimeStandardFormatsHelper.Instance.
					          GetChatMainItemDateTime(chatMessage.Timestamp.ToLocalTime());
						 
                          model.LastMessageDateTime = chatMessage.Timestamp.ToLocalTime();
			          }
                      else
                      {
				          // Unlike GetChatParticipants, this path still reports a participant who
				          // has no messages, with empty date text. HasUnreadMessage is not set on
				          // this path.
				          model.LastMessageDateTimeString = string.Empty;
						  model.LastMessageDateTime = new DateTime(2001, 1, 1);
					  }

					  // If the screen has been collected, the model is dropped after the database
					  // lookups have already run.
					  if (!@delegate.TryGetTarget(out IChatParticipantListResource chatParticipantListListener))
					  {
                          return;
					  }

					  chatParticipantListListener?.OnNewParticipantMessageReceived(model);
                  }
			});
        }

        /// <summary>
        /// Removes all three subscriptions made in RegisterObservers, using the same message types
        /// and names.
        /// </summary>
        internal void UnregisterObservers()
        {
            MessagingCenter.Unsubscribe<ChatInit>(this, "ChatInit");

			MessagingCenter.Unsubscribe<ChatStartMessage>(this,
					   "NewChatSQLInstance");

			MessagingCenter.Unsubscribe<ChatParticipant>(this,
						  "ChatParticipant");
        }

        internal static string GetLastMessageFormattedDateString(DateTime dateTime)
        {
            return DateTimeStandardFormatsHelper.Instance.GetChatMainItemDateTime(dateTime);
        }

        /// <summary>
        /// Writes ChatHelperDroid's shared push flag, which IsComeFromAPNS reads back.
        /// </summary>
        internal void SetAPNSPUSH(bool value)
        {
            EventApp.ChatHelperDroid.IsAPNPush = value;
        }
    }
}
