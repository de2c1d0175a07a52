/*
 * A leaderboard for one event cached in SQLite, keyed by eventid. The user's own rank is
 * one-to-one, and the ranked participants are one-to-many and read from a JSON array named
 * ParticipantsRanks. Also defines the result shape for posting a gamification rule.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    public class EventLeaderboard
    {
        [PrimaryKey, JsonIgnore]
        public int eventid { get; set; }

        public string EventName { get; set; }

        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public MyGamificationRank MyRank { get; set; }

        [JsonProperty("ParticipantsRanks")]
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<LeaderboardParticipant> LeaderboardParticipants { get; set; }

        public EventLeaderboard()
        {
            // Json.NET runs this constructor before assigning payload values, so this fixed name
            // remains only when the payload has no EventName.
            this.EventName = "Ixvovik Event";
        }
    }

    public class GamificationRuleResponse
    {
        public bool Success { get; set; }
        [JsonProperty("participantpoints")]
        public ParticipantGamificationPoint GamificationPoint { get; set; }
    }
}
