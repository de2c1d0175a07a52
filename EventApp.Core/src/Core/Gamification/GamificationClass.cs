using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Ixvovik.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EventApp.Core.Gamification
{
    /// <summary>
    /// Selects which stored points are counted: every record, or only those whose SynchedWithServer
    /// flag matches.
    /// </summary>
    public enum MyPointsType
    {
        All,
        SyncedWithServer,
        NotSyncedWithServer,
        // Every record, as All: the points the user's activity earned.
        Activity
    }
    
    /// <summary>
    /// Awards, stores and syncs gamification points per event, and tracks the milestone counter
    /// used for the congratulatory message.
    /// </summary>
    public class GamificationClass : EventApp.Core.Interfaces.IGamification
    {
        static GamificationClass instance;
        
        public static bool ShowWelcomePoints;

        public GamificationClass()
        {
        }

        /// <summary>
        /// Creates the shared instance on first access and returns the same object afterwards.
        /// </summary>
        public static GamificationClass Instance
        {
            get
            {
                if (instance == null) { instance = new GamificationClass(); }
                return instance;
            }
        }

        //Returns true if user is in gamification mode
        public bool GetIfGamificationEnabled(int eventId)
        {
            // Blocks on the database read, so a call from the UI thread waits for it. A missing
            // event counts as gamification disabled.
            var eventObj = EventSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetEventFromEventList(eventId).Result;

            return eventObj != null && eventObj.EnableGamification;
        }

        //We should save Gamification Points locally and sync with server once connected to internet
        public void SavePointsToDB(int ruleId, int eventId, string itemId = "", bool syncWithServer = true, int multiplierCount = 1)
        {
            var rule = GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetEventGamificationRule(eventId, ruleId);
            // An unknown rule for this event awards nothing.
            if (rule == null) { return; }
            else
            {
                //If rule.Frequency == 1, only pick points once for the event.
                if (rule.Frequency.Trim() == "1" && (GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetParticipantEventPointForRule(ruleId, eventId) != null)) { return; }

                //If rule.Frequency == N, pick this rule for a particular ItemId (say, for each poll, each dialogue and so on...)
                if (rule.Frequency.Trim() == "N" && (GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetParticipantEventPointForRule(ruleId, itemId, eventId).Result != null)) { return; }
            
                // Points scale with the multiplier. For example, a rule worth 5 with
                // multiplierCount 3 stores 15.
                var points = rule.Points * multiplierCount;
                // syncWithServer sets the record's server-synced flag. SyncPointsToServer later
                // resubmits records saved with false.
                var participantGamificationPoints = new ParticipantGamificationPoint(ruleId, eventId, itemId, points, syncWithServer);

                GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).SaveParticipantEventPoints(participantGamificationPoints);
            }
        }  
      
        //Returns true if rule was successfully posted, otherwise returns false
        public async Task<bool> EarnPoints(string auth, int ruleId, string itemId, int eventId)
        {
            var rule = GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetEventGamificationRule(eventId, ruleId);
            if (rule == null) { return false; }

            //If rule.Frequency == 1, only pick points once for the event.
            if (rule.Frequency.Trim() == "1" && (GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetParticipantEventPointForRule(ruleId, eventId) != null)) { return false; }

            //If rule.Frequency == N, pick this rule for a particular ItemId (say, for each poll, each dialogue and so on...)
            if (rule.Frequency.Trim() == "N" && (GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetParticipantEventPointForRule(ruleId, itemId, eventId).Result != null)) { return false; }

            // The server takes the rule id as a string, paired with the item id.
            var rulePayload = new PostGamificationRule(Convert.ToString(ruleId), itemId);
            var response = await GamificationAPI.GetInstance(HelperClasses.DBFactory.DBManagerParams).SubmitGamificationRule(auth, rulePayload);
            // A null response counts as a failed post.
            bool postSuccess = response?.Success ?? false;
            // Points are saved whether or not the post succeeded. A failed post is stored as not
            // synced, so SyncPointsToServer can retry it. SavePointsToDB checks the frequency
            // rules again before saving.
            SavePointsToDB(ruleId, eventId, itemId, postSuccess);
            return postSuccess;
        }

        public async Task SyncPointsToServer(string auth, int eventId)
        {
            try
            {
                var nonSyncedPoints = await GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetNonSyncedParticipantsPoints(eventId);
                // Returns early when nothing is pending.
                if (nonSyncedPoints == null || !nonSyncedPoints.Any()) { return; }

                //Points not yet synced with server
                foreach (var nonSyncedPoint in nonSyncedPoints)
                {
                    var rulePayload = new PostGamificationRule(Convert.ToString(nonSyncedPoint.RuleId), nonSyncedPoint.ItemId);

                    var response = await GamificationAPI.GetInstance(HelperClasses.DBFactory.DBManagerParams).SubmitGamificationRule(auth, rulePayload);

                    // A failed submit leaves the record unsynced, so the next call retries it.
                    if (response != null && response.Success)
                    {
                        nonSyncedPoint.SynchedWithServer = true;
                        GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).UpdateParticipantGamificationPointsForRule(nonSyncedPoint);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, but records already marked as synced stay updated.
                ex.Print();
            }
        }    

        //Once all gamification points are stored in DB, we can call this function to check
        //if user's points have reached a point to display the congratulatory message
        public bool IsAThresHoldAchieved(int eventId)
        {
            // Without a current app id no milestone is tracked, and the method always returns
            // false.
            var appId = HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
            if (appId == null) { return false; }

            var defaultSetTo = "1";
            var threshHoldNumberString = HelperClasses.SecureStorageWrapper.Get(HelperClasses.SecureStorageWrapper.GetFormattedKey(appId, eventId, HelperClasses.SecureStorageKey.CURRENTPOINTS_COUNT)).Result;
            // The stored counter is a milestone multiple. A missing or unparsable value starts at
            // 1.
            if (!int.TryParse(threshHoldNumberString, out int threshHoldNumber))
            {
                threshHoldNumber = Convert.ToInt32(defaultSetTo);
            }

            // Counts unsynced points as well, so milestones can fire while offline.
            var userPoints = GetMyTotalPointsForEvent(eventId, MyPointsType.All);

            //User has reached a higher milestone hence displaying the congratulatoy message
            if (userPoints >= (threshHoldNumber * Utils.PointsMessageThreshold))
            {
                // Integer division moves the counter past the level just reached. For example,
                // with a threshold of 100 and 250 points, 250 / 100 = 2 and the counter is stored
                // as 3, so the next message comes at 300.
                var newThreshHoldSetTo = userPoints / Utils.PointsMessageThreshold;
                HelperClasses.SecureStorageWrapper.Set(HelperClasses.SecureStorageWrapper.GetFormattedKey(appId, eventId, HelperClasses.SecureStorageKey.CURRENTPOINTS_COUNT), (newThreshHoldSetTo + 1));
                return true;
            }
            else
            {
                // Writes the counter back so that the default of 1 is persisted.
                HelperClasses.SecureStorageWrapper.Set(HelperClasses.SecureStorageWrapper.GetFormattedKey(appId, eventId, HelperClasses.SecureStorageKey.CURRENTPOINTS_COUNT), threshHoldNumber);
                return false;
            }
        }

        //Get total points user has earned for a rule
        public int GetMyRulePoints(int ruleId, int eventId)
        {
            var points = 0;
            var pointLst = GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetParticipantEventPoints(eventId).Result;
            if (pointLst != null && pointLst.Count > 0)
            {
                //Get only points that are synched with server
                pointLst = pointLst.Where(x => x.SynchedWithServer == true).ToList();
                
                if (pointLst.Count > 0)
                {
                    //Get rule points from local store
                    var rulepoints = pointLst.Where(x => x.RuleId == ruleId).ToList();
                    if (rulepoints != null && rulepoints.Count > 0)
                    {
                        //Result
                        points = rulepoints.Sum(x => x.Points);
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Defaults to synced points only. MyPointsType.All applies no filter.
        /// </summary>
        public int GetMyTotalPointsForEvent(int eventId, MyPointsType type = MyPointsType.SyncedWithServer)
        {
            var pointList = GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetParticipantEventPoints(eventId).Result;
            if (pointList != null)
            {
                if (type == MyPointsType.NotSyncedWithServer)
                    pointList = pointList.Where(x => x.SynchedWithServer == false).ToList();
                else if (type == MyPointsType.SyncedWithServer)
                    pointList = pointList.Where(x => x.SynchedWithServer == true).ToList();
            }

            //Result
            if (pointList == null)
                return 0;
            return pointList.Sum(x => x.Points);
        }

        //Get top score for an event
        //This returns the score for the person sitting at the top in the leaderboard, not all scores for a particular user
        public int GetTopScoreForEvent(int eventId)
        {
            var points = 0;
            var leaderBoard = GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetLeaderboardParticipants(eventId).Result;
            if (leaderBoard != null && leaderBoard.Count > 0)
            {
                // Highest score on the stored leaderboard. The result is 0 when the leaderboard is
                // empty or missing.
                points = leaderBoard.Max(x => x.Points);
            }
            return points;
        }

        //Anytime a post, poll, etc is added or modified, we should trigger this method, which updates the gamification rule and leaderboard information in the DB
        public void UpdateOnGamificationChanged(string auth, int eventId)
        {
            // Refreshes the stored rules and leaderboard for the event.
            GamificationAPI.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetAllGamificationRulesForEvent(auth, eventId);
            GamificationAPI.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetEventLeaderboard(auth, eventId);

            // With no synced points, the milestone counter is reset to 1 so that messages start
            // again from the first threshold.
            if (GetMyTotalPointsForEvent(eventId, MyPointsType.SyncedWithServer) == 0)
            {
                var appId = HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                if (appId != null)
                {
                    HelperClasses.SecureStorageWrapper.Set(HelperClasses.SecureStorageWrapper.GetFormattedKey(appId, eventId, HelperClasses.SecureStorageKey.CURRENTPOINTS_COUNT), "1");
                }
            }
        }

        /// <summary>
        /// Rules are always refreshed. The leaderboard refresh and counter reset happen only when
        /// the given time is newer than the stored one. A missing local record skips that part.
        /// </summary>
        public async Task HandleGamificationChanged(DateTime? gamificationTime, string authToken, int eventId)
        {            
            //We will call this service everywhere we come to know gamification time changed
            await GamificationAPI.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetAllGamificationRulesForEvent(authToken, eventId);
            
            //Call only if new gamification time > local gamification time. 
            var utility = RenleDexSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetRecordById<RequestedTimeUtility>(eventId).Result;
            if (gamificationTime != null && utility != null && gamificationTime > utility.GamificationDateTime)
            {
                await GamificationAPI.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetEventLeaderboard(authToken, eventId);

                var appId = HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                if (appId != null)
                {
                    HelperClasses.SecureStorageWrapper.Set(HelperClasses.SecureStorageWrapper.GetFormattedKey(appId, eventId, HelperClasses.SecureStorageKey.CURRENTPOINTS_COUNT), "1");
                }

                //Update local
                utility.GamificationDateTime = (DateTime)gamificationTime;
                // Storing the new time stops the same change from triggering another leaderboard
                // refresh.
                RenleDexSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).UpdateRecord<RequestedTimeUtility>(utility);
            }
        }

        /// <summary>
        /// AnswerDialogue takes precedence. When that rule is on, a wrong answer earns nothing and
        /// ReplyDialogue is not checked.
        /// </summary>
        public void UpdatePickCorrectPoints(int DialogueId, int OptionId, string CorrectOptionHash, int EventId)
        {
            //If user is picking this within the resources, they will pick correct answer points and point for response to resources
            if (GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).IsRuleOn(EventId, GamificationRule.AnswerDialogue))
            {
                //Check if correct option, and save correct point
                var IsCorrect = RenleDex.Standard.HelperClasses.DialogueHelper.IsOptionCorrect(OptionId, CorrectOptionHash);
                if (IsCorrect)
                {
                    SavePointsToDB((int)GamificationRule.AnswerDialogue, EventId, Convert.ToString(DialogueId));
                }
            }

            //Save points for replying to dialogue popup
            else if (GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).IsRuleOn(EventId, GamificationRule.ReplyDialogue))
            {
                SavePointsToDB((int)GamificationRule.ReplyDialogue, EventId, Convert.ToString(DialogueId));
            }
        }

        public void UpdateSurveyPoints(int EventId, int SurveyId, List<RenleDex.Standard.ViewModels.EventHub.Item> responseList)
        {
            //Pick survey points
            if (GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).IsRuleOn(EventId, GamificationRule.AnswerSurvey))
            {
                // Survey completion points are keyed by the survey id.
                SavePointsToDB((int)GamificationRule.AnswerSurvey, EventId, Convert.ToString(SurveyId));
            }

            //Pick separate points for MCQs answered within the survey

            if (responseList == null || !responseList.Any()) { return; } //If not MCQ Survey

            //If answering answers within the survey is not in Gamification mode, return
            if (!GamificationSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).IsRuleOn(EventId, GamificationRule.AnswerDialogue)) { return; }

            // Only items of type "correct" are scored. The comparison uses the enum name, so
            // renaming ItemType.correct changes the match.
            var mcqs = responseList.Where(x => x.Type == Core.HelperClasses.ItemType.correct.ToString());

            if (!mcqs.Any()) { return; }

            var correctChoices = 0;
            foreach (var mcq in mcqs)
            {
                var dialogueCorrectAnswerHash = string.Empty;
                dialogueCorrectAnswerHash = DialogueSQLClient.GetInstance(HelperClasses.DBFactory.DBManagerParams).GetCorrectOptionHash(mcq.ItemId);
                // Only the first selected option is checked. First throws if Data is empty.
                if (RenleDex.Standard.HelperClasses.DialogueHelper.IsOptionCorrect(mcq.Data.First().Id, dialogueCorrectAnswerHash))
                {
                    correctChoices++;
                }
            }

            if (correctChoices > 0)
            {
                //Multipliercount corresponds to number of times that we add teh value of points.
                SavePointsToDB((int)GamificationRule.AnswerDialogue, EventId, Convert.ToString(SurveyId), true, correctChoices);
            }
        }
    }
}
