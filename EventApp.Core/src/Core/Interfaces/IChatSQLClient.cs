/*
 * Local chat store: saving messages and checking them by key, reading a participant's messages and
 * their last one, adding, removing and listing chat participants and their block state, marking
 * messages read by timestamp, restoring the connection, and saving and reading a recent activity
 * count.
 */
using System.Collections.Generic;
using EventApp.Core.Model;
using RenleDex.Standard.Model;

namespace EventApp.Core.Interfaces
{
    public interface IChatSQLClient
    {
        int SaveMessage(ChatMessage message);

        bool MessageExistsInChat(string key);

        List<ChatMessage> GetMessagesByParticipantId(int id);

        ChatMessage GetLastMessage(int id);

        bool SaveChatParticipant(ChatParticipant chatParticipant);

        /// <summary>
        /// Removing a participant returns nothing, while saving one returns a bool and blocking or
        /// unblocking one also returns a bool.
        /// </summary>
        void RemoveChatParticipant(int participantId);
		
        List<Participant> GetChatParticipants();

        Participant GetParticipant(int participantId);

        bool ParticipantExistsInChat(int participantId);

        bool IsParticipantBlocked(int participantId);
 
        bool BlockChatParticipant(int participantId);

        bool UnblockChatParticipant(int participantId);

        void ChangeLastMessageRead(int id, System.DateTime timestamp);

        bool HasUnreadMessages(int id);

        void RestoreConnection();

        int SaveInteractionsCount(RecentActivityCount count);

        RecentActivityCount GetInteractionsCount();
    }
}
