/*
 * Fetches gamification data for an event from the server, writes it into the local database, and
 * on success returns what the database then holds rather than the raw response. Rules are replaced
 * as a set for each event. The leaderboard is replaced too, but points recorded locally and not
 * yet sent (SynchedWithServer false) are carried into the new record. A participant's points are
 * read from the database alone, and a rule submission is posted with the rule's key-values plus
 * the auth token. Each instance is built from DBManagerParams, which supplies the base URL, JS
 * runtime, app code and database client used by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.Api
{
    public class GamificationAPI : BaseAPIClient
    {
        private static GamificationAPI Instance;

        /// <summary>
        /// Builds a fresh instance on every call and overwrites the static field, so an earlier
        /// instance is never handed out again.
        /// </summary>
        public static GamificationAPI GetInstance(DBManagerParams dBManagerParams)
        {
            Instance = new GamificationAPI(dBManagerParams);
            return Instance;
        }

        private GamificationAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        /// <summary>
        /// To fetch all the Gamification Rules for the given event
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public async Task<List<EventGamificationRule>> GetAllGamificationRulesForEvent(string authToken, int eventId)
        {
            List<EventGamificationRule> eventGamificationRules = new();

            try
            {
                // The token is escaped because it travels in the query string. The event id is not
                // sent, so the rules are tagged with it locally before they are stored.
                eventGamificationRules =
                    await MakeRequest<List<EventGamificationRule>>(BaseUrl + "/Gamification/GetAllGamificationRulesForEvent?auth=" + Uri.EscapeDataString(authToken),
                     HttpMethod.Get.ToString());

                await SyncGamificationRulesToDB(eventGamificationRules, eventId);

                // Reads the rules back from the store filtered by event, so the caller gets what
                // was saved. Because the sync only logs its errors, a failed sync still returns
                // whatever the store already held for this event.
                return await DBClient.GetRecords<EventGamificationRule>(x => x.EventId == eventId, ConstantsHelper.EventGamificationRuleStoreName);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in GetAllGamificationRulesForEvent " + ex.Message);
                ex.Print();
                // Any failure in the request or the read yields null, not an empty list, so
                // callers must check for null.
                return null;
            }
        }

        private async Task SyncGamificationRulesToDB(List<EventGamificationRule> eventGamificationRules, int eventId)
        {
            try
            {
                // Stamps the event id onto each rule in place, so the EventId filter used by the
                // reads and deletes matches them.
                eventGamificationRules = eventGamificationRules.Select(x => { x.EventId = eventId; return x; }).ToList();

                var existingGamificationRulesForEvent = await DBClient.GetRecords<EventGamificationRule>(x => x.EventId == eventId, ConstantsHelper.EventGamificationRuleStoreName);

                if (existingGamificationRulesForEvent != null && existingGamificationRulesForEvent.Count > 0)
                {
                    // On Blazor the whole rule store is cleared, including rules of other events,
                    // while other platforms delete only this event's rules by id. For example,
                    // stored rules 1 and 2 for event 5 are removed before the newly fetched rules
                    // are added.
                    if (platform == Platforms.Platform.BLAZOR)
                    {
                        DBClient.DeleteRecords<EventGamificationRule>(ConstantsHelper.EventGamificationRuleStoreName);
                    }
                    else
                    {
                        List<int> existingGamificationRuleIds = existingGamificationRulesForEvent.Select(x => x.Id).ToList();
                        DBClient.DeleteRecordsByIds<EventGamificationRule>(existingGamificationRuleIds);
                    }

                }
                // The add runs even when nothing was stored before, so the first fetch for an
                // event simply inserts. Errors here are logged and swallowed, and the caller still
                // reads the store.
                DBClient.AddRecords(eventGamificationRules, ConstantsHelper.EventGamificationRuleStoreName);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in SyncGamificationRulesToDB " + ex.Message);
                ex.Print();

            }
        }

        /// <summary>
        /// To fetch the Top participant ranks for an event along with the MyRank (top 10 participants) and also store it in local DB 
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="eventId"></param>
        /// <returns>Event Leaderboard</returns>
        public async Task<EventLeaderboard> GetEventLeaderboard(string authToken, int eventId)
        {
            EventLeaderboard eventLeaderboard = new();
            try
            {
                var keyValues = new Dictionary<string, string>() { { "auth", authToken } };

                eventLeaderboard = await MakeRequest<EventLeaderboard>(BaseUrl + "/Gamification/GetTopParticipantRanksinEvent?auth=" + Uri.EscapeDataString(authToken),
                     HttpMethod.Get.ToString());

                // The response carries no event id, so the leaderboard and MyRank are tagged
                // locally. A null MyRank throws here and the method returns null.
                eventLeaderboard.eventid = eventId;

                eventLeaderboard.MyRank.eventid = eventId;

                if (eventLeaderboard.MyRank.ParticipantGamificationPoints != null && eventLeaderboard.MyRank.ParticipantGamificationPoints.Count > 0)
                {
                    // Points that came from the server are marked synced, so the next sync can
                    // tell them apart from points made locally, which stay false.
                    eventLeaderboard.MyRank.ParticipantGamificationPoints = eventLeaderboard.MyRank.ParticipantGamificationPoints.Select(x => { x.SynchedWithServer = true; return x; }).ToList();
                }

                await SyncEventLeaderBoardToDB(eventLeaderboard, eventId);

                // Reads back the first stored leaderboard for the event, so the caller sees the
                // merged record including any unsynced local points.
                return (await DBClient.GetRecords<EventLeaderboard>(x => x.eventid == eventId, ConstantsHelper.EventLeaderboardStoreName)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in SyncGamificationRulesToDB " + ex.Message);
                ex.Print();
                return null;
            }
        }

        /// <summary>
        /// Replaces the stored leaderboard for an event with the fetched one while keeping unsynced
        /// local points. Example: the stored MyRank holds point A (synced) and B (not synced), and
        /// the server sends A' and C. The new record holds A', C and B, and the old record with its
        /// children is deleted before the new one is added.
        /// </summary>
        private async Task SyncEventLeaderBoardToDB(EventLeaderboard eventLeaderboard, int eventId)
        {
            EventLeaderboard offlinePersistedEventLeaderboard = await GetEventLeaderBoardFromDB(eventId);

            if (offlinePersistedEventLeaderboard != null)
            {
                var offlineParticipantGamificationPoints = offlinePersistedEventLeaderboard?.MyRank?.ParticipantGamificationPoints;

                if (offlineParticipantGamificationPoints != null && offlineParticipantGamificationPoints.Any())
                {
                    var notsynchedserverParticipantGamificationPoints = offlineParticipantGamificationPoints.Where(x => !x.SynchedWithServer).ToList();

                    if (notsynchedserverParticipantGamificationPoints != null && notsynchedserverParticipantGamificationPoints.Any())
                    {
                        // The server may send no point list, so one is created to receive the
                        // carried-over local points.
                        eventLeaderboard.MyRank.ParticipantGamificationPoints ??= new List<ParticipantGamificationPoint>();
                        eventLeaderboard.MyRank.ParticipantGamificationPoints.AddRange(notsynchedserverParticipantGamificationPoints);
                    }
                }
                DBClient.DeleteRecordsWithChildren(new List<EventLeaderboard>() { offlinePersistedEventLeaderboard });
            }
            else
            {
                // Points saved as synced before any leaderboard was stored (the welcome points)
                // come again in the server's list, so they are not kept twice.
                DBClient.DeleteRecordsWithoutChildren<ParticipantGamificationPoint>(x => x.eventid == eventId && x.SynchedWithServer);
            }

            // Children are tagged with the event id before saving, so later reads by eventid, such
            // as GetParticipantEventPoints, find them.
            eventLeaderboard.LeaderboardParticipants?.ForEach(x => x.eventid = eventId);

            eventLeaderboard.MyRank.eventid = eventId;

            eventLeaderboard.MyRank.ParticipantGamificationPoints?.ForEach(x => x.eventid = eventId);

            DBClient.AddRecord(eventLeaderboard, ConstantsHelper.EventLeaderboardStoreName);
        }

        /// <summary>
        /// To fetch the Top participant ranks for an event along with the MyRank (top 10 participants) from local DB
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns>Event Leaderboard</returns>
        public async Task<EventLeaderboard> GetEventLeaderBoardFromDB(int eventId)
        {
            try
            {
                // Looks the leaderboard up by the event id passed as the record id. Any failure
                // gives null, which the sync treats as nothing stored.
                return await DBClient.GetRecordById<EventLeaderboard>(eventId);
            }
            catch (Exception ex)
            {
                ex.Print();
                return null;
            }
        }

        /// <summary>
        /// To fetch the logged in user's event points for the given event from local DB
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns>List of Participant Gamification Points of user with actual event title</returns>

        public async Task<List<ParticipantGamificationPoint>> GetParticipantEventPoints(int eventId)
        {
            List<ParticipantGamificationPoint> participantGamificationPoints = new();
            participantGamificationPoints = await DBClient.GetRecords<ParticipantGamificationPoint>(x => x.eventid == eventId, ConstantsHelper.ParticipantGamificationPointStoreName);
            // An empty result is returned as null, so callers test for null rather than for Count.
            return participantGamificationPoints != null && participantGamificationPoints.Count > 0 ? participantGamificationPoints : null;
        }

        public async Task<ResponseModel> SubmitGamificationRule(string authToken, PostGamificationRule postGamificationRule)
        {
            ResponseModel responseModel = new();
            try
            {
                // The rule's fields become key-values and the token is added under auth. It is
                // sent in the posted values, not in the URL.
                var keyValues = postGamificationRule.ToKeyValue();
                keyValues.Add("auth", authToken);

                responseModel = await MakeRequest<ResponseModel>(BaseUrl + "/Gamification/SubmitRule",
                    HttpMethod.Post.ToString(), keyValues);
            }
            catch (Exception exp)
            {
                // On failure the fresh ResponseModel is returned with Success false and a generic
                // message, so this method reports errors instead of throwing.
                responseModel.Success = false;
                responseModel.ErrorMessage = "Something went wrong";
                Console.WriteLine("An Exception occured in SubmitGamificationRule " + exp.Message);
                exp.Print();
            }
            return responseModel;
        }
    }
}
