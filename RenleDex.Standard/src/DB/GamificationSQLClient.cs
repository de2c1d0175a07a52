using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace RenleDex.Standard.DB
{
    /// <summary>
    /// This client shares the static connection and lock with every other client built on the same
    /// base.
    /// </summary>
    public class GamificationSQLClient : RenleDexSQLClient
    {
        private static GamificationSQLClient _instance;
        private GamificationSQLClient(DBManagerParams dBParams) : base(dBParams)
        {

        }
        public static GamificationSQLClient GetInstance(DBManagerParams dBParams)
        {
            try
            {
                // The instance is rebuilt after the shared connection has been disposed, so it
                // never keeps a closed connection.
                if (_instance == null || conn == null)
                {
                    _instance = new GamificationSQLClient(dBParams);
                }
            }
            catch (Exception e)
            {
                e.Print();
            }
            return _instance;
        }
        #region Gamification Rule Methods we can call
        /// <summary>
        /// Calls the database to get the list of rules for an specific event
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public async Task<List<EventGamificationRule>> GetEventGamificationRules(int eventId)
        {
            var data = await GetRecords<EventGamificationRule>(x => x.EventId == eventId);
            return data;
        }
        /// <summary>
        /// Calls the database to get a rule for an specific event
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public EventGamificationRule GetEventGamificationRule(int eventId, int ruleId)
        {
            var data = GetRecord<EventGamificationRule>(x => x.EventId == eventId && x.RuleId == ruleId);
            return data;
        }
        /// <summary>
        /// Checks whether a rule is enabled for an event
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="ruleEnum"></param>
        /// <returns></returns>
        public bool IsRuleOn(int eventId, GamificationRule ruleEnum)
        {
            return GetEventGamificationRule(eventId, (int)ruleEnum) != null;
        }
        /// <summary>
        /// Gets the participant event point for a create action type rule.
        /// Action rules are either to create a board or reaction or comment or create a new group or join an existing group
        /// Each rule can only be completed once. So we'll save these rules as completed in the database and will not take into account if anyone tries to create a second board or reaction after that.
        /// </summary>
        /// <param name="ruleId">Rule identifier.</param>
        /// <param name="eventId">Event identifier.</param>
        /// <returns></returns>
        public ParticipantGamificationPoint GetParticipantEventPointForRule(int ruleId, int eventId)
        {
            var data = GetRecord<ParticipantGamificationPoint>(x => x.RuleId == ruleId && x.eventid == eventId);
            return data;
        }
        /// <summary>
        /// Gets all the ParticipantGamificationPoint items for any event from the database
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public async Task<List<ParticipantGamificationPoint>> GetAllParticipantGamificationPointsForEvent(int eventId)
        {
            var data = await GetRecords<ParticipantGamificationPoint>(x => x.eventid == eventId);
            return data;
        }
        /// <summary>
        /// Marks a rule as completed/incomplete in the database
        /// </summary>
        /// <param name="participantGamificationPoint"></param>
        public void UpdateParticipantGamificationPointsForRule(ParticipantGamificationPoint participantGamificationPoint)
        {
            UpdateRecord<ParticipantGamificationPoint>(participantGamificationPoint);
            return;
        }
        /// <summary>
        /// Gets the participant event point for a create rule.
        /// A rule is create type if the rule is for the creation of a board or a reaction or a comment or the creation of a group.
        /// Each rule can be completed only once per event
        /// </summary>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        public async Task<ParticipantGamificationPoint> GetParticipantEventPointForRule(int ruleId, string itemId, int eventId)
        {
            var data = await GetRecords<ParticipantGamificationPoint>(x => x.RuleId == ruleId && x.ItemId.Equals(itemId) && x.eventid == eventId);
            return data != null && data.Count > 0 ? data[0] : null;
        }

        /// <summary>
        /// Creates a new record in the database for a completed gamification rule
        /// </summary>
        /// <param name="participantEventPoint"></param>
        public void SaveParticipantEventPoints(ParticipantGamificationPoint participantEventPoint)
        {
            AddRecord<ParticipantGamificationPoint>(participantEventPoint);
            return;
        }

        /// <summary>
        /// Gets all the participants who've been points by completing rules
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public async Task<List<ParticipantGamificationPoint>> GetParticipantEventPoints(int eventId)
        {
            var data = await GetRecords<ParticipantGamificationPoint>(x => x.eventid == eventId);
            return data;
        }
        /// <summary>
        /// Gets a list of participants for an event with the total points
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public async Task<List<LeaderboardParticipant>> GetLeaderboardParticipants(int eventId)
        {
            var leaderboardParticipants = await GetRecords<LeaderboardParticipant>(x => x.eventid == eventId);
            return leaderboardParticipants;
        }
        /// <summary>
        /// Gets the latest event leader board for an event with the fetch date
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public async Task<EventLeaderboard> GetEventLeaderBoard(int eventId)
        {
            var eventLeaderboard = await GetRecordById<EventLeaderboard>(eventId);
            return eventLeaderboard;
        }
        /// <summary>
        /// Gets all not synced ParticipantGamificationPoint items for any event from the database
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public async Task<List<ParticipantGamificationPoint>> GetNonSyncedParticipantsPoints(int eventId)
        {
            var data = await GetRecords<ParticipantGamificationPoint>(x => x.eventid == eventId && x.SynchedWithServer == false);
            return data;
        }

        #endregion
    }

}
