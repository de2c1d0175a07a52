/*
 * Fetches dialogue notifications for an event from a server, merges them with answers already
 * saved on the device, and serves them back from the local store. GetNotifications reads the last
 * server request time kept for the event and asks the server only for changes since then. It hands
 * the payload to SyncDialogueToDB, which applies deletions and keeps the user's local selections,
 * ranks, scale values and answer flags. That method writes each notification and its
 * sub-notifications, then stores the server's request time for the next call. Other methods build
 * result-view addresses and post survey answers, marking the questionnaire answered locally once
 * the server accepts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Newtonsoft.Json;


namespace RenleDex.Standard.Api
{
    public class DialogueAPI : BaseAPIClient
    {
        /// <summary>
        /// Holds the instance made by the latest GetInstance call; each call replaces it.
        /// </summary>
        static DialogueAPI Instance;
        /// <summary>
        /// GetInstance
        /// e.g: DialogueAPI DAPI = DialogueAPI.GetInstance(dBManagerParams);
        /// </summary>
        /// <param name="dBManagerParams"></param>
        /// <returns>DialogueAPI instance</returns>
        public static DialogueAPI GetInstance(DBManagerParams dBManagerParams)
        {
            // A new client is built on every call rather than reusing Instance, so each caller
            // gets the settings from the parameters it passes.
            Instance = new DialogueAPI(dBManagerParams);
            return Instance;
        }

        /// <summary>
        /// Copies the runtime, URLs, app code and platform from the parameters and opens the
        /// database client through DatabaseFactory; the other methods depend on these fields.
        /// </summary>
        private DialogueAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
            EventHubBaseurl = mParams.EventHubBaseUrl;
            DialogueResponseUrl = mParams.DialogueResponseUrl;
            platform = mParams.Platform;
        }

        /// <summary>
        /// Returns the stored notifications for eventId, ordered by SortOrder, after trying to
        /// refresh them from the server; eventId must be numeric text.
        /// </summary>
        public async Task<List<Notification>> GetNotifications(string authToken, string eventId)
        {
           Dialogue serverData = new Dialogue();
            try
            {
                // Stays empty when no request time is stored for the event, so the first call asks
                // the server for the whole dialogue.
                string createdSince = string.Empty;
                //NOtificationRequestTime
                var requestTime = await DBClient.GetRecordById<RequestedTimeUtility>(Convert.ToInt32(eventId), HelperClasses.ConstantsHelper.RequestedTimeUtilityStoreName);
                if (requestTime != null)
                {
                    // The "u" format gives a universal sortable string of the form yyyy-MM-dd
                    // HH:mm:ssZ. It becomes the createdSince query value, so the server returns
                    // only changes after the previous sync.
                    var ccreateSince = requestTime.NotificationDatetime.ToString("u");
                    if (!string.IsNullOrWhiteSpace(ccreateSince))
                    {
                        createdSince = "?createdSince=" + ccreateSince;
                    }
                }

                // The token is URL-decoded before use, so callers may pass it in encoded form.
                serverData = await MakeRequestWithAuthKey<Dialogue>(EventHubBaseurl + "/dialogue" + createdSince, "POST", System.Web.HttpUtility.UrlDecode(authToken));

                await SyncDialogueToDB(serverData, eventId);
            }
            catch (Exception e)
            {
                // A failed request or sync is only logged; the method falls through to the local
                // read, so notifications already stored are still returned.
                Console.WriteLine("An Exception occured in GetNotifications " + e.Message);
            }
            try
            {
               int _eventId = Convert.ToInt32(eventId);

                // Reads every stored notification of the event and sorts them by SortOrder;
                // sub-notifications are included because they carry the same eventId.
                var notificationList = (await DBClient.GetRecords<Notification>(x => x.eventId == _eventId, ConstantsHelper.NotificationsStoreName)).OrderBy(x => x.SortOrder).ToList<Notification>();

                return notificationList;

            }
            catch (Exception e)
            {
                Console.WriteLine("An Exception occured in GetNotifications " + e.Message);
                // Null, not an empty list, signals a local read failure such as a non-numeric
                // eventId.
                return null;
            }
        }

        /// <summary>
        /// Applies one server payload to the local store in a fixed order: deletions, then upserts
        /// that keep local answer state, then removal of children of deleted questionnaires, then
        /// the stored request time. Upserts run one notification at a time, with sub-notifications
        /// written before their parent.
        /// </summary>
        private async Task SyncDialogueToDB(Dialogue dialogue, string eventId)
        {
            if (dialogue.DeletedNotifications?.Any() == true)
            {
                // On Xamarin the notifications are loaded with their children so that child rows
                // are deleted along with them; other platforms delete by id only.
                if (platform == Platforms.Platform.XAMARIN)
                {
                    List<Notification> notifications = DBClient.GetRecordsWithChildren<Notification>(x => dialogue.DeletedNotifications.Contains(x.Id), "");
                    if (notifications != null && notifications.Any())
                    {
                        DBClient.DeleteRecordsWithChildren<Notification>(notifications, ConstantsHelper.NotificationsStoreName);
                    }
                }
                else
                {
                    DBClient.DeleteRecordsByIds<Notification>(dialogue.DeletedNotifications, ConstantsHelper.NotificationsStoreName);
                }
            }

            if (dialogue.Notifications?.Any() == true)
            {
                foreach (Notification newDialogueItem in dialogue.Notifications)
                {
                    // Stamps the event id so that the query in GetNotifications finds the record.
                    newDialogueItem.eventId = Convert.ToInt32(eventId);
                    if (newDialogueItem.NotificationOptions?.Any() == true)
                    {

                        //DialogueOptionsResponses if not null

                        if (platform == Platforms.Platform.BLAZOR)
                        {
                            // In Blazor the user's earlier option answers live in separate
                            // DialogueOptionsResponse records keyed by notification id, and these
                            // are read once per notification.
                            var DialogueOptionsResponsesobj = await DBClient.GetRecords<DialogueOptionsResponse>
                                                            (entry => entry.NotificationId == newDialogueItem.Id,
                                                            ConstantsHelper.NotificationsOptionsStoreName);

                            foreach (NotificationOption notificationOptionItem in newDialogueItem.NotificationOptions)
                            {
                                // Each option gets its parent id, an initial rank equal to its
                                // SortOrder and a scale value of -1, which stands for no value
                                // given; saved answers below overwrite these defaults.
                                notificationOptionItem.NotificationId = newDialogueItem.Id;
                                notificationOptionItem.NotificationItemInitialRank = notificationOptionItem.SortOrder;
                                notificationOptionItem.GivenScaleValue = -1;
                                // Only the first response record for the notification is
                                // consulted, for every option.
                                var DialogueOptionsResponseObj = DialogueOptionsResponsesobj?.FirstOrDefault();

                                if (DialogueOptionsResponseObj != null)
                                {
                                    if (DialogueOptionsResponseObj.rankingDialougeResponses?.Count > 0 && DialogueOptionsResponseObj.rankingDialougeResponses.Any(y => y.NotificationItemId == notificationOptionItem.Id))
                                    {
                                        var rankingDialougeResponseObj = DialogueOptionsResponseObj.rankingDialougeResponses.First(x => x.NotificationItemId == notificationOptionItem.Id);

                                        if (rankingDialougeResponseObj != null)
                                        {
                                            // A stored rank of 0 is treated as not ranked and is
                                            // not copied.
                                            if (rankingDialougeResponseObj.NotificationItemRank != 0)
                                            {
                                                notificationOptionItem.NotificationItemGivenRank = rankingDialougeResponseObj.NotificationItemRank;
                                            }
                                        }
                                    }
                                }

                                // for Scale question to show previously submitted value
                                if (DialogueOptionsResponseObj != null)
                                {
                                    if (DialogueOptionsResponseObj.scalingDialougeResponses?.Count > 0)
                                    {
                                        var scalingResponseObj = DialogueOptionsResponseObj.scalingDialougeResponses.FirstOrDefault(x => x.NotificationItemId == notificationOptionItem.Id);

                                        // A stored value of -1 is the same no-value marker set
                                        // above, so only a real earlier answer replaces it; for
                                        // example, a stored 4 makes GivenScaleValue 4.
                                        if (scalingResponseObj != null && scalingResponseObj.NotificationItemValue != -1)
                                        {
                                            notificationOptionItem.GivenScaleValue = scalingResponseObj.NotificationItemValue;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (NotificationOption notificationOptionItem in newDialogueItem.NotificationOptions)
                            {
                                notificationOptionItem.NotificationId = newDialogueItem.Id;
                                notificationOptionItem.NotificationItemInitialRank = notificationOptionItem.SortOrder;
                                notificationOptionItem.GivenScaleValue = -1;

                                // Outside Blazor the saved option row itself holds the user's
                                // choice, so IsSelected, scale value and rank are copied from it
                                // by option id before the payload overwrites the row.
                                var notificationOptionDBObject = DBClient.GetRecordById<NotificationOption>(notificationOptionItem.Id, "").Result;
                                if (notificationOptionDBObject != null)
                                {
                                    notificationOptionItem.IsSelected = notificationOptionDBObject.IsSelected;
                                    if (notificationOptionDBObject.GivenScaleValue != -1)
                                    {
                                        notificationOptionItem.GivenScaleValue = notificationOptionDBObject.GivenScaleValue;
                                    }
                                    if (notificationOptionDBObject.NotificationItemGivenRank != 0)
                                    {
                                        notificationOptionItem.NotificationItemGivenRank = notificationOptionDBObject.NotificationItemGivenRank;
                                    }
                                }
                            }
                        }
                    }
                    if (newDialogueItem.NotificationDimensions?.Any() == true)
                    {
                        // Dimensions and linked items only need the parent id set so they can be
                        // related back to this notification.
                        foreach (NotificationDimension notificationOptionItem in newDialogueItem.NotificationDimensions)
                        {
                            notificationOptionItem.NotificationId = newDialogueItem.Id;
                        }
                    }
                    if (newDialogueItem.NotificationLinkedItems?.Any() == true)
                    {
                        newDialogueItem.NotificationLinkedItems.ForEach(item =>
                        {
                            item.NotificationId = newDialogueItem.Id;
                        });
                    }

                    if (newDialogueItem.QuestionSubNotifications?.Any() == true)
                    {
                        // IdentityIndex records each sub-notification's position in the payload,
                        // so three sub-notifications get 0, 1 and 2.
                        int idCount = 0;
                        foreach (Notification questionSubNotificationItem in newDialogueItem.QuestionSubNotifications)
                        {
                            questionSubNotificationItem.eventId = newDialogueItem.eventId;
                            questionSubNotificationItem.IdentityIndex = idCount;
                            idCount++;
                            if (questionSubNotificationItem.NotificationOptions?.Any() == true)
                            {
                                foreach (NotificationOption notificationOptionItem in questionSubNotificationItem.NotificationOptions)
                                {
                                    notificationOptionItem.NotificationId = questionSubNotificationItem.Id;
                                    notificationOptionItem.NotificationItemInitialRank = notificationOptionItem.SortOrder;
                                    notificationOptionItem.GivenScaleValue = -1;

                                    // Saved option state of sub-notifications is restored only on
                                    // Xamarin; on other platforms their options keep the defaults
                                    // just set.
                                    if (platform == Platforms.Platform.XAMARIN)
                                    {
                                        var notificationOptionDBObject = DBClient.GetRecordById<NotificationOption>(notificationOptionItem.Id, "").Result;

                                        if (notificationOptionDBObject != null)
                                        {
                                            notificationOptionItem.IsSelected = notificationOptionDBObject.IsSelected;
                                            if (notificationOptionDBObject.GivenScaleValue != -1)
                                            {
                                                notificationOptionItem.GivenScaleValue = notificationOptionDBObject.GivenScaleValue;
                                            }
                                            if (notificationOptionDBObject.NotificationItemGivenRank != 0)
                                            {
                                                notificationOptionItem.NotificationItemGivenRank = notificationOptionDBObject.NotificationItemGivenRank;
                                            }
                                        }
                                    }
                                }
                            }
                            if (questionSubNotificationItem.NotificationDimensions?.Any() == true)
                            {
                                foreach (NotificationDimension notificationOptionItem in questionSubNotificationItem.NotificationDimensions)
                                {
                                    notificationOptionItem.NotificationId = questionSubNotificationItem.Id;
                                }
                            }

                            // The stored copy supplies the text answer and the read and answered
                            // flags, so the server payload does not erase what the user has done.
                            var notificationDBObject = await DBClient.GetRecordById<Notification>(questionSubNotificationItem.Id, ConstantsHelper.NotificationsStoreName);

                            if (notificationDBObject != null)
                            {
                                questionSubNotificationItem.TextAnswer = notificationDBObject.TextAnswer;
                                questionSubNotificationItem.IsRead = notificationDBObject.IsRead;
                                questionSubNotificationItem.IsAnswered = notificationDBObject.IsAnswered;
                                if(platform == Platforms.Platform.XAMARIN)
                                {
                                    // Xamarin writes the record together with its child
                                    // collections; other platforms update the single record in the
                                    // notifications store.
                                    DBClient.InsertOrReplaceRecordWithChildren<Notification>
                                    (
                                        questionSubNotificationItem, ""
                                    );
                                }else
                                {
                                    DBClient.UpdateRecord<Notification>
                                    (
                                        questionSubNotificationItem, ConstantsHelper.NotificationsStoreName
                                    );
                                }

                                
                            }
                            else
                            {
                                // No stored copy means a new sub-notification, which is added as
                                // it came from the server.
                                DBClient.AddRecord<Notification>
                                (
                                    questionSubNotificationItem, ConstantsHelper.NotificationsStoreName
                                );
                            }
                        }
                    }
                    // The parent is written after its sub-notifications, using the same rule: keep
                    // local state, then update or add.
                    Notification notificationDBItem = await DBClient.GetRecordById<Notification>(newDialogueItem.Id, ConstantsHelper.NotificationsStoreName);

                    if (notificationDBItem != null)
                    {
                        newDialogueItem.TextAnswer = notificationDBItem.TextAnswer;
                        newDialogueItem.IsRead = notificationDBItem.IsRead;
                        newDialogueItem.IsAnswered = notificationDBItem.IsAnswered;
                        if(platform == Platforms.Platform.XAMARIN)
                        {
                            DBClient.InsertOrReplaceRecordWithChildren<Notification>
                            (
                                newDialogueItem, ""
                            );

                        }else
                        {
                            DBClient.UpdateRecord<Notification>
                            (
                                newDialogueItem, ConstantsHelper.NotificationsStoreName
                            );
                        }
                    }
                    else
                    {
                        DBClient.AddRecord<Notification>
                        (
                            newDialogueItem, ConstantsHelper.NotificationsStoreName
                        );
                    }
                }
                // For each deleted id, notifications in this payload whose ParentQuestionnaireId
                // matches it are removed, even though they were just written above. For example,
                // deleting questionnaire 10 also removes its items 11 and 12 from this batch. This
                // step runs only when the payload also has notifications.
                foreach (int item in dialogue.DeletedNotifications ?? new List<int>()) 
                {
                    List<int> deletedNotificationIds = dialogue.Notifications.Where(x => x.ParentQuestionnaireId == item).Select(x => x.Id).ToList();
                    if (deletedNotificationIds != null && deletedNotificationIds.Any())
                    {
                        DBClient.DeleteRecordsByIds<Notification>(deletedNotificationIds, ConstantsHelper.NotificationsStoreName);
                    }
                }
                
            }
            // Runs for every payload, even one with no changes, so the next GetNotifications call
            // asks for changes since this server request time rather than since the device clock.
            DateTime requestedDT = DateTimeFormatHelper.CorrectRequestedDateTimeFormat(dialogue.RequestTime.ToString(),runtime);
            //update the access time
            var requestedTimeUtilitydbObject = await DBClient.GetRecordById<RequestedTimeUtility>(Convert.ToInt32(eventId), ConstantsHelper.RequestedTimeUtilityStoreName);
            // An existing row counts only when its eventid is positive; otherwise a new row is
            // written for the event.
            if (requestedTimeUtilitydbObject != null && requestedTimeUtilitydbObject.eventid > 0)
            {
                requestedTimeUtilitydbObject.NotificationDatetime = requestedDT;
                // LastNotificationRequestTime records when the device synced, in UTC, separately
                // from the server time used for createdSince.
                requestedTimeUtilitydbObject.LastNotificationRequestTime = DateTime.UtcNow;
                DBClient.UpdateRecord<RequestedTimeUtility>
                (
                    requestedTimeUtilitydbObject, ConstantsHelper.RequestedTimeUtilityStoreName
                );
            }
            else
            {
                //insert a new data 
                RequestedTimeUtility requestedDataUpdation = RequestedTimeUtility.Instanstiate();
                requestedDataUpdation.eventid = Convert.ToInt32(eventId);
                requestedDataUpdation.NotificationDatetime = requestedDT;
                requestedDataUpdation.LastNotificationRequestTime = DateTime.UtcNow;
                // Xamarin adds the row, while other platforms insert it or replace it by key.
                if(platform == Platforms.Platform.XAMARIN)
                {
                    DBClient.AddRecord<RequestedTimeUtility>
                    (
                        requestedDataUpdation, ""
                    );
                }else
                {
                    DBClient.InsertOrReplaceRecordWithChildren<RequestedTimeUtility>
                    (
                        requestedDataUpdation, ConstantsHelper.RequestedTimeUtilityStoreName
                    );
                }
            }
        }
        /// <summary>
        /// Builds the results page address from DialogueResponseUrl, with moduleType, Id and
        /// authToken as path segments. For moduleType survey and Id 7, the path ends in
        /// /api/GetResultsClient/survey/7/ followed by the token. No request is made.
        /// </summary>
        public async Task<string> ViewResponses(string authToken, int Id, int participantId, string moduleType, string noResponseMessage = "")
        {
            string url;
            try
            {
                url = string.Format("{0}/api/GetResultsClient/{1}/{2}/{3}", DialogueResponseUrl, moduleType,Id, authToken);
            }
            catch (Exception e)
            {
                // Callers get the literal "fail" instead of an exception, so they must check for
                // it before opening the address.
                url = "fail";
                Console.WriteLine("An Exception occured in ViewResponses " + e.Message);
            }
            return url;
        }

        /// <summary>
        /// Produces the same address as ViewResponses for the same arguments.
        /// </summary>
        public async Task<string> ViewMyResponses(string authToken, int Id, int participantId, string moduleType, string noResponseMessage = "")
        {
            string url;
            try
            {
                url = string.Format("{0}/api/GetResultsClient/{1}/{2}/{3}", DialogueResponseUrl, moduleType, Id, authToken);
            }
            catch (Exception e)
            {
                url = "fail";
                Console.WriteLine("An Exception occured in ViewMyResponses " + e.Message);
            }
            return url;
        }
        /// <summary>
        /// Send user feedback for survey
        /// </summary>
        /// <param name="auth"></param>
        /// <param name="responseList"></param>
        /// <returns>the server response; ErrorOccured is set if something went wrong</returns>
        public async Task<ResponseModel> PostSurveyResponseFeedBack(string auth, SurveyResponseList responseList)
        {
            ResponseModel responseModel = new ResponseModel();
            try
            {
                // The response list is flattened into form fields, and the auth token is sent as
                // one more field.
                var aa = APIHelper.ToKeyValue(responseList);
                aa.Add("auth", auth);
                responseModel = await MakeRequest<ResponseModel>(BaseUrl + "/Notification/PostQuestionnaireResponse", "POST", aa, false);
                // The local notification is marked answered only after the server reports no
                // error, so a failed post leaves the survey open on the device.
                if (!responseModel.ErrorOccured)
                {
                    await UpdateSurveyStatusInDB(responseList);
                }
            }
            catch (Exception e)
            {
                // Exceptions are turned into an error response with a generic message instead of
                // being thrown to the caller.
                responseModel.ErrorOccured = true;
                responseModel.ErrorMessage = "Something went wrong";
                Console.WriteLine("An Exception occured in PostSurveyResponseFeedBack " + e.Message);
            }
            return responseModel;
        }
        /// <summary>
        /// Mark notification survey as answered
        /// </summary>
        /// <param name="responseList"></param>
        /// <returns></returns>
        private async Task UpdateSurveyStatusInDB(SurveyResponseList responseList)
        {
            // The questionnaireId is used as the notification id; if no such notification is
            // stored, nothing changes.
            Notification notification = await DBClient.GetRecordById<Notification>(responseList.questionnaireId, ConstantsHelper.NotificationsStoreName);
            if (notification != null)
            {
                notification.IsAnswered = true;
                DBClient.UpdateRecord<Notification>(notification, ConstantsHelper.NotificationsStoreName);
            }
        }
    }
}
