using System;
using System.Collections.Generic;
using System.Linq;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// The native chat's local store: messages, and one row per chat partner with its block state and
    /// the times of the last message received and read.
    /// </summary>
    public partial class ChatSQLClient
    {
        RenleDexSQLClient Db => RenleDexSQLClient.GetInstance(DBFactory.DBManagerParams);

        /// <summary>
        /// Stores the message (again under its key) and notes its time as the sender's last message
        /// received.
        /// </summary>
        public int SaveMessage(ChatMessage message)
        {
            Db.InsertOrReplaceRecordWithChildren(message);
            var partner = GetChatParticipantById(message.FromPId) ?? new ChatParticipant { Id = message.FromPId };
            if (message.Timestamp > partner.LastMessageReceived)
            {
                partner.LastMessageReceived = message.Timestamp;
            }
            Db.InsertOrReplaceRecordWithChildren(partner);
            return 1;
        }

        /// <summary>The messages to and from the participant, oldest first.</summary>
        public List<ChatMessage> GetMessagesByParticipantId(int id)
        {
            return Db.GetRecordsWithOutChildren<ChatMessage>(m => m.FromPId == id || m.ToPId == id).OrderBy(m => m.Timestamp).ToList();
        }

        /// <summary>The newest message to or from the participant; null when there is none.</summary>
        public ChatMessage GetLastMessage(int id)
        {
            return GetMessagesByParticipantId(id).LastOrDefault();
        }

        /// <summary>The stored participants that have a chat row.</summary>
        public List<Participant> GetChatParticipants()
        {
            return Db.GetRecordsWithOutChildren<ChatParticipant>().Select(p => GetParticipant(p.Id)).Where(p => p != null).ToList();
        }

        public bool IsParticipantBlocked(int participantId)
        {
            return GetChatParticipantById(participantId)?.Blocked == true;
        }

        public bool BlockChatParticipant(int participantId) => SetBlocked(participantId, true);

        public bool UnblockChatParticipant(int participantId) => SetBlocked(participantId, false);

        bool SetBlocked(int participantId, bool blocked)
        {
            var partner = GetChatParticipantById(participantId) ?? new ChatParticipant { Id = participantId };
            partner.Blocked = blocked;
            Db.InsertOrReplaceRecordWithChildren(partner);
            return true;
        }

        /// <summary>Records the time up to which the conversation with the participant was read.</summary>
        public void ChangeLastMessageRead(int id, DateTime timestamp)
        {
            var partner = GetChatParticipantById(id) ?? new ChatParticipant { Id = id };
            partner.LastMessageRead = timestamp;
            Db.InsertOrReplaceRecordWithChildren(partner);
        }

        /// <summary>True when a message came from the participant after the last one read.</summary>
        public bool HasUnreadMessages(int id)
        {
            var partner = GetChatParticipantById(id);
            return partner != null && partner.LastMessageReceived > partner.LastMessageRead;
        }

        /// <summary>Opens the shared connection again after it was closed.</summary>
        public void RestoreConnection()
        {
            _ = Db;
        }
    }
}
