/*
 * Three small SQLite tables, each with an auto-increment key: a participant's group name per
 * event, a participant and event pairing, and gamification points earned for a rule and item.
 * ParticipantGamificationPoint.eventid is the foreign key that the MyGamificationRank cascade uses
 * to gather its point list.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using Newtonsoft.Json;

namespace RenleDex.Standard.Model
{
    public class ParticipantGroup
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
		public int ParticipantId { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }

        public ParticipantGroup()
        {
        }
    }  

    public class ParticipantEventRelation
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ParticipantId { get; set; }
        public int EventId { get; set; }
        public ParticipantEventRelation()
        {
        }
    }
    public class ParticipantGamificationPoint
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        [ForeignKey(typeof(MyGamificationRank))]
        public int eventid { get; set; }

        public int ParticipantId { get; set; }
        public int RuleId { get; set; }
        public string ItemId { get; set; }
        public int Points { get; set; }
        /// <summary>
        /// Kept out of JSON, so it is a local-only column that defaults to false when deserialized.
        /// </summary>
        [JsonIgnore]
        public bool SynchedWithServer { get; set; }
        public string Frequency { get; set; }
        public ParticipantGamificationPoint() { }
        /// <summary>
        /// ParticipantId and Frequency are not set here and stay 0 and null.
        /// </summary>
        public ParticipantGamificationPoint(int ruleId, int eventId,string itemId,int points, bool syncedWithServer)
		{
            RuleId = ruleId;
            eventid = eventId;
            ItemId = itemId;
            Points = points;
            SynchedWithServer = syncedWithServer;
        }
    }
}
