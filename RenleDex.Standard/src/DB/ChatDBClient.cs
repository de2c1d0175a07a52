/*
 * Keeps a local copy of chat data in three stores (chat messages, chat participants and
 * participants), using the shared record helpers `GetRecords`, `GetRecordById`, `AddRecord` and
 * `UpdateRecord` from `RenleDexDBRepo`. Messages are matched by their `Key` text, and participants
 * by their integer `Id`. Most participant updates follow the same pattern: read the record by id,
 * change one field, then write the whole record back. The constructor has to attach a database
 * manager before any of these methods can reach a store.
 */
using RenleDex.Standard.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.interfaces;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using SQLite;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB
{
    public class ChatDBClient : RenleDexDBRepo, IParticipantClient
    {        
        /// <summary>
        /// Set-up runs only when `AppCode` has text; otherwise the object keeps only what the base
        /// constructor set. If `DbManager` is still null after the base constructor,
        /// `MigrationOperation` builds a manager for the requested `DBVersion`; an existing manager
        /// is reused.
        /// </summary>
        public ChatDBClient(DBManagerParams dbParams) :base(dbParams)
        {
            if (!string.IsNullOrEmpty(dbParams.AppCode))
            {
                DBParams = dbParams;
                jsRuntime = dbParams.JSRuntime;
                if (DbManager == null)
                {
                    MigrationOperation migration = new MigrationOperation(DBParams);
                    DbManager = migration.GetLatestIndexedDbManager(DBParams, dbParams.DBVersion);
                }
            }
        }
        
        /// <summary>
        /// If the lookup throws, the caller gets the new, empty `Participant` created here. If the
        /// lookup returns without throwing, its result is returned unchanged. `GetParticipantById`
        /// reads the same store but lets exceptions reach the caller.
        /// </summary>
        public async Task<Participant> GetMyParticipantInfo(int participantId)
        {
            Participant participant = new Participant();
            try
            {
                participant = await GetRecordById<Participant>(participantId, ConstantsHelper.ParticipantStoreName);
            }
            catch (Exception )
            {

            }
            return participant;
        }

        /// <summary>
        /// Loads every stored message and compares keys in memory. `string.Equals` is ordinal and
        /// case-sensitive, so "abc" does not match "ABC".
        /// </summary>
        public async Task<bool> DoesMessageExistsInDB(string key)
        {
            List<ChatMessage> chatMessages = await GetRecords<ChatMessage>(ConstantsHelper.ChatMessageStoreName);
            return chatMessages.Any(x => x.Key.Equals(key));
        }

        public async Task SaveAllChatMessages(List<ChatMessage> chatMessages)
        {
            if (chatMessages?.Any() == true)
            {
                foreach (ChatMessage message in chatMessages)
                {
                    // Each incoming message costs one filtered query on its own `Key`, so a list
                    // of 50 messages makes 50 reads.
                    List<ChatMessage> dbMessages = await GetRecords<ChatMessage>(x => x.Key.Equals(message.Key), ConstantsHelper.ChatMessageStoreName);
                    // Adds a message only when the query returned a non-null, empty list. A null
                    // result gives `null == false`, which is false, so nothing is added in that
                    // case.
                    if(dbMessages?.Any()==false)
                        AddRecord(message, ConstantsHelper.ChatMessageStoreName);
                }
            }
        }
        public async Task SaveChatMessage(ChatMessage chatMessage)
        {
            if (chatMessage != null)
            {
                // This changes the caller's object as well as the stored copy, because
                // `chatMessage` is a reference.
                chatMessage.ClientGuid = string.Empty;
                AddRecord(chatMessage, ConstantsHelper.ChatMessageStoreName);
            }
        }
        public async Task SaveAllChatParticipants(List<ChatParticipant> chatParticipants)
        {
            if (chatParticipants?.Any() == true)
            {
                foreach (ChatParticipant chatParticipant in chatParticipants)
                {
                    // Works as an upsert by `Id`: an id not yet in the store is added, and an
                    // existing one is overwritten with the incoming object.
                    if (await GetRecordById<ChatParticipant>(chatParticipant.Id, ConstantsHelper.ChatParticipantStoreName) == null)
                    {
                        AddRecord(chatParticipant, ConstantsHelper.ChatParticipantStoreName);
                    }
                    else
                        UpdateRecord(chatParticipant, ConstantsHelper.ChatParticipantStoreName);

                }
            }
        }

        public async Task SaveChatParticipant(ChatParticipant chatParticipant)
        {
            // Unlike `SaveAllChatParticipants`, an existing participant is left as it is and is
            // not updated.
            if (await GetRecordById<ChatParticipant>(chatParticipant.Id, ConstantsHelper.ChatParticipantStoreName) == null)
            {
                AddRecord(chatParticipant, ConstantsHelper.ChatParticipantStoreName);
            }
        }
        /// <summary>
        /// Has the same effect as `ChangeLastMessageReceived`. An unknown id is silently ignored.
        /// </summary>
        public async Task UpdateChatParticipantLastRecieved(int participantId, DateTime timeStamp)
        {
            ChatParticipant chatParticipant = await GetRecordById<ChatParticipant>(participantId, ConstantsHelper.ChatParticipantStoreName);
            if (chatParticipant != null)
            {
                chatParticipant.LastMessageReceived = timeStamp;
                UpdateRecord(chatParticipant, ConstantsHelper.ChatParticipantStoreName);
            }
        }
        public async Task UpdateChatParticipantLastRead(int participantId, DateTime timeStamp)
        {
            ChatParticipant chatParticipant = await GetRecordById<ChatParticipant>(participantId, ConstantsHelper.ChatParticipantStoreName);
            if (chatParticipant != null)
            {
                chatParticipant.LastMessageRead = timeStamp;
                UpdateRecord(chatParticipant, ConstantsHelper.ChatParticipantStoreName);
            }
        }
        public async Task<ChatParticipant> GetChatParticipantById(int participantId)
        {
            return await GetRecordById<ChatParticipant>(participantId, ConstantsHelper.ChatParticipantStoreName);
        }

        public async Task<Participant> GetParticipantById(int participantId)
        {
            return await GetRecordById<Participant>(participantId, ConstantsHelper.ParticipantStoreName);
        }

        /// <summary>
        /// Always adds and never checks for an existing record; a null participant is skipped.
        /// </summary>
        public void SaveParticipant(Participant participant)
        {
            if (participant != null)
                AddRecord(participant, ConstantsHelper.ParticipantStoreName);
        }

        public async Task<bool> DoesChatParticipantExists(int participantId)
        {
            return await GetRecordById<ChatParticipant>(participantId, ConstantsHelper.ChatParticipantStoreName) != null;
        }

        public async Task ChangeLastMessageReceived(int participantId, DateTime timestamp)
        {
            var chatParticipant = await GetRecordById<ChatParticipant>(participantId, ConstantsHelper.ChatParticipantStoreName);
            if (chatParticipant != null)
            {
                chatParticipant.LastMessageReceived = timestamp;
                UpdateRecord(chatParticipant, ConstantsHelper.ChatParticipantStoreName);
            }
        }

        public async Task<List<ChatMessage>> GetAllChatMessages()
        {
            return await GetRecords<ChatMessage>(ConstantsHelper.ChatMessageStoreName);
        }

        public async Task UpdateBlockedParticipant(int participantId, bool isBlocked)
        {
            ChatParticipant chatParticipant = await GetRecordById<ChatParticipant>(participantId, ConstantsHelper.ChatParticipantStoreName);
            chatParticipant.Blocked = isBlocked;
            UpdateRecord(chatParticipant, ConstantsHelper.ChatParticipantStoreName);
        }
    }
}
