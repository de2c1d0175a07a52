/*
 * Sends a user's answers to notifications, surveys, program questions and group-selection
 * questions to the dialogue ingestor service, then mirrors each accepted answer in the local
 * database. Each public method first reads the local records the event needs. It then builds a
 * JsonDialogueEvent through DialogueIngestorHelper with the URL-decoded auth token and hands it to
 * PostDialogueIngestorFeedback, which performs the HTTP POST. The private DB-sync methods run only
 * after a successful post, so a failed send leaves local state unchanged; the notification and
 * survey syncs also run only on Blazor. Exceptions are caught and logged to the console, and the
 * caller gets back the ResponseModel as far as it was filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Platforms;
using RenleDex.Standard.ViewModels.EventHub;

namespace RenleDex.Standard.Api
{
    /// <summary>
    /// Takes its database client, ingestor base URL and platform from DBManagerParams at
    /// construction; the platform value decides which local-storage paths run.
    /// </summary>
    public class DialogueIngestorAPI : BaseAPIClient
    {
        private static DialogueIngestorAPI Instance;

        /// <summary>
        /// Each call builds a new instance from the given parameters and overwrites the static
        /// Instance, so the caller always gets one configured with the latest params.
        /// </summary>
        public static DialogueIngestorAPI GetInstance(DBManagerParams dBManagerParams)
        {
            Instance = new DialogueIngestorAPI(dBManagerParams);
            return Instance;
        }

        private DialogueIngestorAPI(DBManagerParams mParams)
        {
            DBClient = new DatabaseFactory(mParams: mParams).RenleDexDbClient;
            DialogueIngestorBaseUrl = mParams.DialogueIngestorBaseUrl;
            platform = mParams.Platform;
        }

        /// <summary>
        /// Posts the choice action (survey, notification) to dialogueingestor with response
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="response"></param>
        /// <returns>the response model</returns>
        public async Task<ResponseModel> PostNotificationFeedback(string authToken, DialogueOptionsResponse response)
        {
            var responseModel = new ResponseModel();
            try
            {
                // The stored notification supplies the NotificationType that the event payload
                // carries, so the notification must already be in the local store.
                var notificationItem = await DBClient.GetRecordById<Notification>(response.NotificationId, ConstantsHelper.NotificationsStoreName);
                var _e = DialogueIngestorHelper.GetJsonDialogueEvent(response, System.Web.HttpUtility.UrlDecode(authToken), notificationItem.NotificationType);
                responseModel = await PostDialogueIngestorFeedback(_e);

                // The answer is saved locally only on Blazor and only after the ingestor accepted
                // the post.
                if(platform == Platform.BLAZOR && responseModel.Success)
                {
                    await SyncDialoguesResponseToDB(response);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in PostNotificationFeedback " + ex.Message);
            }
            return responseModel;
        }
        /// <summary>
        /// Posts the choice action (survey, notification) to dialogueingestor with response
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="surveyResponseList"></param>
        /// <returns>the response model</returns>
        public async Task<ResponseModel> PostSurveyFeedback(string authToken, SurveyResponseList surveyResponseList)
        {
            var responseModel = new ResponseModel();
            try
            {
                List<Notification> notificationList;
                // On Blazor the sub-questions are read from the parent notification's nested
                // QuestionSubNotifications list; on other platforms they are separate records
                // found by their ParentQuestionnaireId.
                if (platform == Platform.BLAZOR)
                {
                    notificationList = (await DBClient.GetRecordById<Notification>(surveyResponseList.questionnaireId, ConstantsHelper.NotificationsStoreName)).QuestionSubNotifications;
                }
                else
                {
                    notificationList = await DBClient.GetRecords<Notification>(x=> x.ParentQuestionnaireId == surveyResponseList.questionnaireId,ConstantsHelper.NotificationsStoreName);
                }

                var _e = DialogueIngestorHelper.GetJsonDialogueEvent(surveyResponseList, System.Web.HttpUtility.UrlDecode(authToken), notificationList);
                responseModel = await PostDialogueIngestorFeedback(_e);

                if (platform == Platform.BLAZOR && responseModel.Success)
                {
                    await UpdateSurveyStatusInDB(surveyResponseList);
                }
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in PostSurveyFeedback " + ex.Message);
            }
            return responseModel;
        }

        public async Task<ResponseModel> PostProgramFeedback(string authToken, ProgramQuestionResponse response,Int32 participantId)
        {
            var responseModel = new ResponseModel();
            try
            {
                var participantQuestions = await DBClient.GetRecords<ParticipantQuestions>(x => x.id == response.ProgramQuestionId, ConstantsHelper.ParticipantQuestionsStoreName);
                var _e = DialogueIngestorHelper.GetJsonDialogueEvent(response, participantId,System.Web.HttpUtility.UrlDecode(authToken), participantQuestions.FirstOrDefault().typeName);
                responseModel = await PostDialogueIngestorFeedback(_e);

                // Unlike notification and survey answers, program answers are saved locally on
                // every platform once the post succeeds.
                if (responseModel.Success)
                {
                   await UpdateProgramQuestionResponseInDB(response);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in PostProgramFeedback " + ex.Message);
            }
            return responseModel;
        }
        public async Task<ResponseModel> PostGroupSelectionQuestionFeedback(string authToken,GroupSelectionRequest request)
        {
            var responseModel = new ResponseModel();
            try
            {
                // The decoded token is written into the caller's request object itself, which is
                // then serialized with the fixed question type choiceaction.
                request.Auth = System.Web.HttpUtility.UrlDecode(authToken);
                var _e = DialogueIngestorHelper.GetJsonDialogueEvent(request, questiontype: "choiceaction");
                responseModel = await PostDialogueIngestorFeedback(_e);

                if (responseModel.Success)
                {
                    await UpdateGroupSelectionOptionToDB(request);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in PostGroupSelectionQuestionFeedback " + ex.Message);
            }
            return responseModel;
        }
        /// <summary>
        /// Posts a built event to the base URL plus /api/DialogueIngestor and turns the outcome
        /// into a ResponseModel for the public methods.
        /// </summary>
        private async Task<ResponseModel> PostDialogueIngestorFeedback(JsonDialogueEvent obj)
        {
            var responseModel = new ResponseModel();
            try 
            {
                // The boolean from MakeRequestWithStatusCode sets both flags: true gives Success
                // with no error, false gives ErrorOccured without success.
                if (await MakeRequestWithStatusCode(DialogueIngestorBaseUrl + "/api/DialogueIngestor", "POST", obj))
                {
                    responseModel.Success = true;
                    responseModel.ErrorOccured = false;
                }
                else
                {
                    responseModel.Success = false;
                    responseModel.ErrorOccured = true;
                }
            }
            catch (Exception ex)
            {
                // A thrown exception yields Success false and a generic ErrorMessage, which the
                // public methods pass on to their callers unchanged.
                responseModel.Success = false;
                responseModel.ErrorMessage = "Something went wrong";
                Console.WriteLine("An Exception occured in PostNotificationFeedback " + ex.Message);
            }
            return responseModel;
        }

        /// <summary>
        /// Upserts the answer keyed by NotificationId, so one notification keeps at most one stored
        /// answer from this path.
        /// </summary>
        async Task SyncDialoguesResponseToDB(DialogueOptionsResponse response)
        {
            var responses = await DBClient.GetRecords<DialogueOptionsResponse>(x => x.NotificationId == response.NotificationId , ConstantsHelper.NotificationsOptionsStoreName);
            if (responses != null && responses.Any())
            {
                // Copying the stored Id onto the incoming response makes UpdateRecord overwrite
                // that row instead of adding a second one; if several rows match, the first one's
                // Id is reused.
                response.Id = responses.FirstOrDefault().Id;
                DBClient.UpdateRecord<DialogueOptionsResponse>(response, ConstantsHelper.NotificationsOptionsStoreName);
            }
            else
            {
                DBClient.AddRecord<DialogueOptionsResponse>(response, ConstantsHelper.NotificationsOptionsStoreName);
            }
        }

        async Task UpdateProgramQuestionResponseInDB(ProgramQuestionResponse response)
        {
            // Program answers are matched on the ProgramId and ProgramQuestionId pair, so a
            // repeated answer to the same question replaces the earlier one.
            var responses = await DBClient.GetRecords<ProgramQuestionResponse>(x => x.ProgramId == response.ProgramId && x.ProgramQuestionId == response.ProgramQuestionId, ConstantsHelper.ProgramQuestionResponseStoreName);
            if (responses != null && responses.Any())
            {
                response.id = responses[0].id;
                DBClient.UpdateRecord<ProgramQuestionResponse>(response, ConstantsHelper.ProgramQuestionResponseStoreName);
            }
            else
            {
                DBClient.AddRecord<ProgramQuestionResponse>(response, ConstantsHelper.ProgramQuestionResponseStoreName);
            }
        }
        /// <summary>
        /// Marks the parent questionnaire notification as answered; if it is not in the store,
        /// nothing is written.
        /// </summary>
        async Task UpdateSurveyStatusInDB(SurveyResponseList responseList)
        {
            var item = await DBClient.GetRecordById<Notification>(responseList.questionnaireId, ConstantsHelper.NotificationsStoreName);
            if (item != null)
            {
                item.IsAnswered = true;
                DBClient.UpdateRecord<Notification>(item, ConstantsHelper.NotificationsStoreName);
            }
        }
        async Task UpdateGroupSelectionOptionToDB(GroupSelectionRequest requestModel)
        {
            if (requestModel != null)
            {
                var questionItem = await DBClient.GetRecordById<GroupSelections>(requestModel.QuestionId, ConstantsHelper.GroupSelectionQuestionStoreName);
                var options = await DBClient.GetRecords<GroupSelectionOptions>(x =>x.GroupSelectionId == requestModel.QuestionId, ConstantsHelper.GroupSelectionOptionStoreName);
                // The selected option counts only if it belongs to this question's options;
                // otherwise AnswredOptionId keeps its previous value, but the question record is
                // still written back.
                var item = options.Where(x=>x.Id==requestModel.SelectedOptionId).FirstOrDefault();
                if (item != null)
                {
                    questionItem.AnswredOptionId = item.Id;
                }
                DBClient.UpdateRecord<GroupSelections>(questionItem, ConstantsHelper.GroupSelectionQuestionStoreName);
            }
        }
    }
}
