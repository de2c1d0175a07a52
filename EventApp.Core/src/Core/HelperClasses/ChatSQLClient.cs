using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Chat-side lookups in the local store. Participants are read from the shared participant
    /// table, as DBManager.GetMyInfo does.
    /// </summary>
    public partial class ChatSQLClient
    {
        private static ChatSQLClient Instance;

        public static ChatSQLClient getInstance()
        {
            if (Instance == null)
            {
                Instance = new ChatSQLClient();
            }
            return Instance;
        }

        /// <summary>
        /// Drops the shared instance. It holds no connection of its own: the shared participant
        /// connection is closed by RenleDexSQLClient.Dispose, so closeConnection changes nothing here.
        /// </summary>
        public static void DisposeSQLClient(bool closeConnection = false)
        {
            Instance = null;
        }

        /// <summary>
        /// Null when the participant is not stored or no app is selected.
        /// </summary>
        public Participant GetParticipant(int participantId)
        {
            var dbParams = DBFactory.DBManagerParams;
            if (dbParams == null)
            {
                return null;
            }
            return ParticipantSQLClient.GetInstance(dbParams).GetParticipantInfo(participantId);
        }

        /// <summary>
        /// The chat partners kept locally (their block state); empty when no app is selected.
        /// </summary>
        public List<ChatParticipant> ListChatParticipants()
        {
            var dbParams = DBFactory.DBManagerParams;
            return dbParams == null ? new List<ChatParticipant>() : RenleDexSQLClient.GetInstance(dbParams).GetRecords<ChatParticipant>(x => true).Result;
        }

        public ChatParticipant GetChatParticipantById(int participantId)
        {
            var dbParams = DBFactory.DBManagerParams;
            return dbParams == null ? null : RenleDexSQLClient.GetInstance(dbParams).GetRecords<ChatParticipant>(x => x.Id == participantId).Result.FirstOrDefault();
        }

        public void UpdateChatParticipant(ChatParticipant chatParticipant) => RenleDexSQLClient.GetInstance(DBFactory.DBManagerParams).UpdateRecord(chatParticipant);

        public void SaveChatParticipant(ChatParticipant chatParticipant) => RenleDexSQLClient.GetInstance(DBFactory.DBManagerParams).AddRecord(chatParticipant);

        /// <summary>
        /// Keeps one row: the newest interaction seen, replacing the one kept before. 0 when no app
        /// is selected.
        /// </summary>
        public int SaveInteractionsCount(RecentActivityCount count)
        {
            if (DBFactory.DBManagerParams == null)
            {
                return 0;
            }
            using (var database = new SQLite.SQLiteConnection(DBFactory.DbPath))
            {
                database.CreateTable<RecentActivityCount>();
                database.DeleteAll<RecentActivityCount>();
                return database.Insert(count);
            }
        }

        /// <summary>
        /// The newest interaction seen, or null when none was kept or no app is selected.
        /// </summary>
        public RecentActivityCount GetInteractionsCount()
        {
            if (DBFactory.DBManagerParams == null)
            {
                return null;
            }
            using (var database = new SQLite.SQLiteConnection(DBFactory.DbPath))
            {
                database.CreateTable<RecentActivityCount>();
                return database.Table<RecentActivityCount>().FirstOrDefault();
            }
        }
    }
}
