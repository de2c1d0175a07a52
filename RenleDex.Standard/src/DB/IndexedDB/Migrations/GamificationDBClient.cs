/*
 * Tracks gamification points for a participant, using the browser's IndexedDB store as a local
 * record alongside the server API. EarnPoints applies the rule's frequency limit, submits the rule
 * to the server, and then stores the point locally with a flag saying whether the submission
 * succeeded. SyncPointsToServer later resubmits the points still flagged as unsynced and marks
 * each one that succeeds. Rule and leaderboard lookups read the local store first and call the API
 * only when nothing is stored. Milestone counters for the congratulation message live in a static
 * dictionary, so they are shared by all instances for the session.
 */
using RenleDex.Standard.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.interfaces;
using RenleDex.Standard.Api;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB.IndexedDB.Migrations
{
    public class GamificationDBClient : RenleDexDBRepo, IGamification
    {
        /// <summary>
        /// Uses the same lazy set-up as the other clients: the first instance with an AppCode
        /// builds the static manager through the migration chain, and later instances reuse it.
        /// </summary>
        public GamificationDBClient(DBManagerParams dbParams) : base(dbParams)
        {
            if (!string.IsNullOrEmpty(dbParams.AppCode))
            {
                DBParams = dbParams;
                jsRuntime = dbParams.JSRuntime;
                if (DbManager == null)
                {
                    Standard.BaseRepo.MigrationOperation migrationOperation = new Standard.BaseRepo.MigrationOperation(DBParams);
                    DbManager = migrationOperation.GetLatestIndexedDbManager(DBParams, dbParams.DBVersion);
                }
            }
        }

        /// <summary>
        /// Submits the rules one at a time and in order. A point whose submission reports an error
        /// keeps its unsynced flag, so the next call to this method tries it again.
        /// </summary>
        public async Task SyncPointsToServer(string auth, int eventId)
        {
            var allEventPoints = await GetParticipantAllEventPoints();
            if (allEventPoints != null)
            {
                // Keeps only this event's points that have not yet been accepted by the server. If
                // nothing remains, the method returns without making any API call.
                allEventPoints = allEventPoints.Where(x => (x.SynchedWithServer == false && x.eventid == eventId)).ToList();
            }
            if (allEventPoints == null || allEventPoints.Count == 0)
            {
                return;
            }

            foreach (var eventPoint in allEventPoints)
            {
                var response = await GamificationAPI.GetInstance(DBParams).SubmitGamificationRule(auth, new PostGamificationRule(Convert.ToString(eventPoint.RuleId), eventPoint.ItemId));
                if (!response.ErrorOccured)
                {
                    // The flag is changed on the in-memory record and then written back. The
                    // update call is not awaited, so the loop moves on before the write finishes.
                    eventPoint.SynchedWithServer = true;
                    UpdateParticipantEventPoints(eventPoint);
                }
            }
        }

        /// <summary>
        /// Returns the server's ErrorOccured flag, so true means the submission failed. False comes
        /// back after a successful submission, and also when the rule lookup returned null, when
        /// the frequency limit refused the point, or when an exception was thrown.
        /// </summary>
        public async Task<bool> EarnPoints(string auth, int ruleId, string itemId, int eventId)
        {
            try
            {
                var rulesForEvent = await GetRecords<EventGamificationRule>(x => x.EventId == eventId && x.RuleId == ruleId, ConstantsHelper.EventGamificationRuleStoreName);
                EventGamificationRule desiredRule;
                if (rulesForEvent != null) { desiredRule = rulesForEvent.FirstOrDefault(); } else { return false; }
                ParticipantGamificationPoint earnedDesiredRulePoints = await GetParticipantEventPoint(ruleId, eventId);

                // Frequency "1" allows one point per rule per event, whatever the item. Frequency
                // "N" allows one point per rule, item and event. Any other value skips both
                // checks, so every call earns points. Trim lets a value such as " N " still match.
                if (desiredRule.Frequency.Trim() == "1" && earnedDesiredRulePoints != null) { return false; }
                if (desiredRule.Frequency.Trim() == "N" && await GetParticipantEventPoint(ruleId, itemId, eventId) != null) { return false; }
                var ruleToSubmit = new PostGamificationRule(Convert.ToString(ruleId), itemId);
                var resp = await GamificationAPI.GetInstance(DBParams).SubmitGamificationRule(auth, ruleToSubmit);
                if (!resp.ErrorOccured)
                {
                    // The point is stored whether or not the server accepted it. Only the sync
                    // flag differs, and that flag is what SyncPointsToServer later filters on.
                    await SavePointsToDB(ruleId, eventId, itemId);                    
                }
                else
                {
                    await SavePointsToDB(ruleId, eventId, itemId, false);
                }

                return resp.ErrorOccured;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Repeats the frequency checks from EarnPoints, so a direct caller cannot store a
        /// duplicate point either. The method returns silently if the event has no matching rule.
        /// </summary>
        public async Task SavePointsToDB(int ruleId, int eventId, string itemId, bool syncWithServer = true, int multiplierCount = 1)
        {
            var rulesForEvent = await GetRecords<EventGamificationRule>(x => x.EventId == eventId && x.RuleId == ruleId, ConstantsHelper.EventGamificationRuleStoreName);
            EventGamificationRule desiredRule;
            if (rulesForEvent != null && rulesForEvent.Count > 0) { desiredRule = rulesForEvent.FirstOrDefault(); } else { return; }
            if (desiredRule.Frequency.Trim() == "1")
            {
                if (await GetParticipantEventPoint(ruleId, eventId) != null) {  return; }
            }
            if (desiredRule.Frequency.Trim() == "N")
            {
                if (await GetParticipantEventPoint(ruleId, itemId, eventId) != null) { return; }
            }
            
            // The rule's base points are scaled by the multiplier. For example, a rule worth 10
            // points with multiplierCount 3 stores 30 points.
            int pointsEarned = desiredRule.Points * multiplierCount;              
            var participantEventPoint = new ParticipantGamificationPoint(ruleId, eventId, itemId, pointsEarned, syncWithServer);
            // The save is not awaited, so this method can complete before the record is written.
            SaveParticipantEventPoints(participantEventPoint);
        }

        /// <summary>
        /// Looks up a point by rule, item and event, and returns the first match or null. This is
        /// the check that the "N" frequency relies on.
        /// </summary>
        public async Task<ParticipantGamificationPoint> GetParticipantEventPoint(int ruleId, string itemId, int eventId)
        {
            var eventPoint = await GetRecords<ParticipantGamificationPoint>(x => x.RuleId == ruleId && x.ItemId.Equals(itemId) && x.eventid == eventId, ConstantsHelper.ParticipantGamificationPointStoreName);
            return (eventPoint != null && eventPoint.Count > 0) ? eventPoint[0] : null;
        }

        public void SaveParticipantEventPoints(ParticipantGamificationPoint participantEventPoint)
        {
            AddRecord(participantEventPoint, ConstantsHelper.ParticipantGamificationPointStoreName);
        }

        /// <summary>
        /// Looks up any point for the rule in this event, ignoring the item, for the "1" frequency
        /// check. Exceptions are logged and treated as "no point found", which lets the point be
        /// earned.
        /// </summary>
        public async Task<ParticipantGamificationPoint> GetParticipantEventPoint(int ruleId, int eventId)
        {
            try
            {
                var eventPoint = await GetRecords<ParticipantGamificationPoint>(x => x.RuleId == ruleId && x.eventid == eventId, ConstantsHelper.ParticipantGamificationPointStoreName);
                return (eventPoint != null && eventPoint.Count > 0) ? eventPoint[0] : null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception has occured in GetParticipantEventPoint " + ex.Message);
                return null;
            }
        }

        public async Task<List<ParticipantGamificationPoint>> GetParticipantAllEventPoints()
        {
            var eventPoints = await GetRecords<ParticipantGamificationPoint>(ConstantsHelper.ParticipantGamificationPointStoreName);
            // An empty store is returned as null, so callers only need to check for null and never
            // see an empty list.
            return (eventPoints != null && eventPoints.Count > 0) ?  eventPoints : null;
        }

        public async void UpdateParticipantEventPoints(ParticipantGamificationPoint participantEventPoint)
        {
            UpdateRecord(participantEventPoint, ConstantsHelper.ParticipantGamificationPointStoreName);
        }

        /// <summary>
        /// A stored leaderboard takes priority. The API is called only when none is stored, and its
        /// result is returned without being saved here. If several leaderboards are stored for the
        /// event, the first one is used.
        /// </summary>
        public async Task<EventLeaderboard> GetEventLeaderboard(string authToken, int eventId)
        {
            var leaderboards = await GetRecords<EventLeaderboard>(x => x.eventid == eventId, ConstantsHelper.EventLeaderboardStoreName);
            if ((leaderboards == null) || ((leaderboards != null) && (!leaderboards.Any())))
            {                
                return await GamificationAPI.GetInstance(DBParams).GetEventLeaderboard(authToken, eventId);
            }
            else
            {
                var usableLeaderboard = leaderboards.FirstOrDefault(); 
                return usableLeaderboard;
            }
        }

        /// <summary>
        /// Stored rules are returned as they are; the API is used only when the event has none
        /// stored. Any exception, from the store or from the API, is logged and turns into a null
        /// result.
        /// </summary>
        public async Task<List<EventGamificationRule>> GetEventGamificationRules(string authToken, int eventId)
        {
            try
            {
                var eventRules = await GetRecords<EventGamificationRule>(x => x.EventId == eventId, ConstantsHelper.EventGamificationRuleStoreName);
                if ((eventRules == null) || ((eventRules != null) && (!eventRules.Any())))
                {
                    eventRules = await GamificationAPI.GetInstance(DBParams).GetAllGamificationRulesForEvent(authToken, eventId);                    
                    return eventRules;
                }
                else
                {
                    return eventRules;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception has occured in GetEventGamificationRules " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Counts only points the server has accepted. For example, 10 synced points plus 20
        /// unsynced points give a total of 10. IsAThresHoldAchieved, by contrast, counts both.
        /// </summary>
        public async Task<int> GetMyTotalPointsForEvent(int eventId)
        {
            var eventPoints = await GetParticipantEventPoints(eventId);

            if (eventPoints != null)
            {
                eventPoints = eventPoints.Where(x => x.SynchedWithServer == true).ToList();
            }            

            return (eventPoints != null) ? eventPoints.Sum(x => x.Points) : 0;
        }

        public async Task<List<ParticipantGamificationPoint>> GetParticipantEventPoints(int eventId)
        {
            var eventPoints = await GetRecords<ParticipantGamificationPoint>(x => x.eventid == eventId, ConstantsHelper.ParticipantGamificationPointStoreName);
            return (eventPoints != null && eventPoints.Count > 0) ? eventPoints : null;
        }

        /// <summary>
        /// Points per milestone of the congratulatory message.
        /// </summary>
        public static int PointsMessageThreshold { get; set; } = 100;

        /// <summary>
        /// Milestone counter per app and event, kept for the session (the browser store has no
        /// table for it). A missing counter starts at 1.
        /// </summary>
        static readonly Dictionary<string, int> threshHoldNumbers = new Dictionary<string, int>();

        /// <summary>
        /// A missing event counts as gamification disabled.
        /// </summary>
        public async Task<bool> GetIfGamificationEnabled(int eventId)
        {
            var events = await GetRecords<AllEvents>(x => x.Id == eventId, ConstantsHelper.EventsStoreName);
            // The null-conditional operator turns a null result list into a null event, which is
            // then reported as disabled.
            var eventObj = events?.FirstOrDefault();
            return eventObj != null && eventObj.EnableGamification;
        }

        /// <summary>
        /// True once all stored points (synced or not) reach the next milestone; the counter then
        /// moves past the level reached, e.g. 250 points with a threshold of 100 store 3.
        /// </summary>
        public async Task<bool> IsAThresHoldAchieved(int EventId)
        {
            // The counter is keyed by app code and event id. If DBParams is null, the key becomes
            // "_" followed by the event id, for example "_5".
            var key = DBParams?.AppCode + "_" + EventId;
            if (!threshHoldNumbers.TryGetValue(key, out int threshHoldNumber))
            {
                threshHoldNumber = 1;
            }

            var eventPoints = await GetParticipantEventPoints(EventId);
            var userPoints = (eventPoints != null) ? eventPoints.Sum(x => x.Points) : 0;

            // The target is the counter multiplied by the threshold, and the integer division
            // below skips any levels that were passed. For example, with a counter of 3 and 320
            // points: 320 >= 300, so 320/100 + 1 = 4 is stored. A later call with 350 points then
            // gives false.
            if (userPoints >= (threshHoldNumber * PointsMessageThreshold))
            {
                threshHoldNumbers[key] = (userPoints / PointsMessageThreshold) + 1;
                return true;
            }
            // Writing the counter back here also records the starting value of 1 the first time a
            // key is checked.
            threshHoldNumbers[key] = threshHoldNumber;
            return false;
        }

    }
}
