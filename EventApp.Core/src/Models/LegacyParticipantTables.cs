/*
 * Declares SQLite tables for the signed-in participant, the attendee list, interests and the
 * leaderboard. The leaderboard is a small tree keyed by event id. Its ranked rows and its "my
 * rank" row point back through foreign keys, and "my rank" owns the point rows.
 * SQLiteNetExtensions walks the relationship properties only through its WithChildren calls, where
 * CascadeOperation.All carries inserts, reads and deletes down the tree.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EventApp.Models
{
    /// <summary>
    /// Pre-v49 tables of the signed-in participant, the attendee list, interests and the
    /// leaderboard. Version 49 moves them into the shared model's tables.
    /// </summary>
    public class ParticipantInfo
    {
        /// <summary>
        /// Keyed by participant id, so there is at most one profile row per participant.
        /// </summary>
        [PrimaryKey]
        public int participantId { get; set; }
        public string OwningUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Title { get; set; }
        public string PhotoUrl { get; set; }
        public string IconUrl { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string TwitterHandle { get; set; }
        public string FacebookProfileId { get; set; }
        public string LinkedInPublicProfileUrl { get; set; }
        public string LinkedInToken { get; set; }
        public string LinkedInId { get; set; }
        public string Instagram { get; set; }
        public string Website { get; set; }
        public string Notes { get; set; }
        public string UserHash { get; set; }
        public string ParticipantGroups { get; set; }
    }

    /// <summary>
    /// One row per participant and event, so a participant can appear more than once.
    /// </summary>
    public class Participants
    {
        /// <summary>
        /// A database-assigned id rather than ParticipantId is the key, which is what lets one
        /// participant appear under several events.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ParticipantId { get; set; }
        public int eventId { get; set; }
        public string OwningUserId { get; set; }
        /// <summary>
        /// Stored as text, not as a date.
        /// </summary>
        public string ModifiedUtc { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Title { get; set; }
        public string PhotoUrl { get; set; }
        public string IconUrl { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string TwitterHandle { get; set; }
        public string FacebookProfileId { get; set; }
        public string LinkedInPublicProfileUrl { get; set; }
        public string Instagram { get; set; }
        public string Website { get; set; }
        public string Notes { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Kept per participant-and-event row, so a favourite in one event does not mark the same
        /// person in another.
        /// </summary>
        public bool IsFavorite { get; set; }
        public string ParticipantGroups { get; set; }
    }

    public class ParticipantInterest
    {
        /// <summary>
        /// The database assigns the id; interests are matched to a person and event by the two
        /// columns below.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int participantId { get; set; }
        public int EventId { get; set; }
        public string title { get; set; }
    }

    public class EventLeaderboard
    {
        /// <summary>
        /// One leaderboard per event.
        /// </summary>
        [PrimaryKey]
        public int EventId { get; set; }

        /// <summary>
        /// Filled from LeaderboardParticipant rows whose EventId equals this key.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<LeaderboardParticipant> LeaderboardParticipants { get; set; }

        /// <summary>
        /// MyGamificationRank uses the same EventId as its own key, so there is one such row per
        /// event.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public MyGamificationRank MyRank { get; set; }
    }

    public class LeaderboardParticipant
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Links ranked rows to their leaderboard; many rows share one EventId.
        /// </summary>
        [ForeignKey(typeof(EventLeaderboard))]
        public int EventId { get; set; }
        public int ParticipantId { get; set; }
        public int Rank { get; set; }
        public int Points { get; set; }
    }

    public class MyGamificationRank
    {
        /// <summary>
        /// Key and foreign key at once, which ties this row one-to-one to the event's leaderboard.
        /// </summary>
        [PrimaryKey, ForeignKey(typeof(EventLeaderboard))]
        public int EventId { get; set; }
        public int MyRank { get; set; }
        public int MyPoints { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ParticipantGamificationPoint> ParticipantGamificationPoints { get; set; }
    }

    public class ParticipantGamificationPoint
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Points rows are grouped under the event's rank row through this column.
        /// </summary>
        [ForeignKey(typeof(MyGamificationRank))]
        public int EventId { get; set; }
        public int RuleId { get; set; }
        /// <summary>
        /// Stored as text.
        /// </summary>
        public string ItemId { get; set; }
        public int Points { get; set; }
        public string Frequency { get; set; }
        /// <summary>
        /// A flag kept on the device; rows still false have not been marked as sent.
        /// </summary>
        public bool SynchedWithServer { get; set; }
    }

    /// <summary>
    /// Holds only a database-assigned id and no rule data.
    /// </summary>
    public class EventGamificationRule
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
