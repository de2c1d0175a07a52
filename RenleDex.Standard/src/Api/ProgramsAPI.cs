/*
 * Fetches an event's program list from the server, merges it into the local database, and returns
 * that event's stored program items sorted by start date, track and title. GetPrograms reads a
 * per-event RequestedTimeUtility record to build a modifiedSince value, posts the request, and
 * passes the response to SyncProgramsToDB. That method applies the server's deletions, upserts
 * questions, tags, program items, tracks and participant questions, and finally saves the
 * response's request time for the next call. PostEvaluationQuestionResponse sends evaluation
 * answers and, only on success, copies them locally and marks the program evaluated. Several
 * storage calls branch on platform, with Xamarin using the "WithChildren" variants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Platforms;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using SQLite;

namespace RenleDex.Standard.Api
{
	public class ProgramsAPI : BaseAPIClient
	{
		#region Singleton Initialization

		/// <summary>
		/// Overwritten by every GetInstance call; nothing in this class reads it back.
		/// </summary>
		static ProgramsAPI Instance;

		/// <summary>
		/// Each call constructs a new ProgramsAPI and stores it in Instance, so two calls return
		/// two distinct objects, each with its own database client from a new DatabaseFactory.
		/// </summary>
		public static ProgramsAPI GetInstance(DBManagerParams mParams)
		{
			Instance = new ProgramsAPI(mParams);
			return Instance;
		}

		/// <summary>
		/// Copies the JS runtime, base URL, app code and platform from the parameters; platform
		/// later decides which storage calls SyncProgramsToDB and SyncEvaluationsWithDb make, and
		/// runtime is passed to the request-time date conversion.
		/// </summary>
		private ProgramsAPI(DBManagerParams mParams)
		{
			runtime = mParams.JSRuntime;
			this.BaseUrl = mParams.BaseUrl;
			this.DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
			this.AppCode = mParams.AppCode;
			this.platform = mParams.Platform;
		}

		#endregion

		/// <summary>
		/// Refreshes the local store from the server, then always answers from the local store, so
		/// a failed or offline request still returns whatever was synced earlier for this event.
		/// </summary>
		public async Task<List<ProgramItems>> GetPrograms(string authToken, string eventIdString)
		{
            int eventId;
            RootProgramModel response = new RootProgramModel();
            // A non-numeric eventIdString leaves eventId at 0, so the time lookup and the final
            // query both use 0. SyncProgramsToDB converts the same string with Convert.ToInt32,
            // which throws on it; its own catch then ends the sync.
            Int32.TryParse(eventIdString, out eventId);
            try
			{
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    { "auth", authToken}
                };

                string ModifiedSince = string.Empty;
				// The RequestedTimeUtility record is keyed by event id and holds the request time
				// saved by the previous successful sync; with no record, no modifiedSince is sent.
				var requestedTimeObject = await DBClient.GetRecordById<RequestedTimeUtility>(eventId, ConstantsHelper.RequestedTimeUtilityStoreName);
                if(requestedTimeObject != null)
                {
                    // The "u" format writes the universal sortable pattern, date and time
                    // separated by a space and ending in Z. It formats the stored value as it is
                    // and does not convert it to UTC.
                    ModifiedSince = requestedTimeObject.ProgramDatetime.ToString("u");

                    if (!string.IsNullOrWhiteSpace(ModifiedSince))
                    {
                        postParams.Add("modifiedSince", ModifiedSince);
                    }
                }

				// The response goes straight into SyncProgramsToDB, which must finish its writes
				// before the records are read back below.
				response = await MakeRequest<RootProgramModel>(BaseUrl + "/Program/ListProgram", "POST", postParams, false);
				await this.SyncProgramsToDB(response, eventIdString);
			}
			catch (Exception ex)
			{
				// Request failures land here and are only logged. SyncProgramsToDB catches its own
				// exceptions, so they never reach this block, and execution continues to the local
				// read either way.
				Console.WriteLine("An Exception occured in GetPrograms " + ex.Message);
				ex.Print();
			}
            // Ordering is by StartDate, then Track, then Title, so items that start at the same
            // time are grouped by track and then listed alphabetically.
            return (await DBClient.GetRecords<ProgramItems>(x=> x.EventId == eventId, ConstantsHelper.ProgramItemsStoreName)).OrderBy(x=>x.StartDate).ThenBy(x=>x.Track).ThenBy(x=>x.Title).ToList();
        }

        /// <summary>
        /// Returns a failed ResponseModel with "Response required" when the list is null or empty,
        /// and also on any exception, so callers cannot tell the two cases apart by message.
        /// </summary>
        public async Task<ResponseModel> PostEvaluationQuestionResponse(string authToken, List<EvaluationQuestions> responses, int programItemId)
        {
            ResponseModel response = new ResponseModel();
            try
            {
                if (responses != null && responses.Any())
                {
                    // Each question's Id becomes an int and its Answer a string. Together with
                    // programItemId, these form the request body and later the local copy.
                    var programEvaluationsDto = responses.Select(p => new ProgramEvaluationsDto(Convert.ToInt32(p.Id), Convert.ToString(p.Answer))).ToList();
                    var sendEvalResponse = new ProgramEvaluationResponse(Convert.ToInt32(programItemId), programEvaluationsDto);
                    // The request object is flattened into string pairs by APIHelper.ToKeyValue,
                    // and the auth token is added to the same dictionary.
                    Dictionary<string, string> postParams = APIHelper.ToKeyValue(sendEvalResponse);
                    postParams.Add("auth", authToken);
                    response = await MakeRequest<ResponseModel>(BaseUrl + "/Program/PostEvaluationQuestionResponse", "POST", postParams, false);
                    // Local answers are written only after the server reports success, so a
                    // rejected post leaves the local evaluation state unchanged.
                    if (response.Success)
                    {
                        await this.SyncEvaluationsWithDb(sendEvalResponse);
                    }
                }
                else
                {
                    // No request is made for an empty or null list.
                    response.Success = false;
                    response.ErrorMessage = "Response required";
                }
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.ErrorMessage = "Response required";
                Console.WriteLine("An Exception occured in PostEvaluationQuestionResponse " + ex.Message);
            }
            return response;
        }
        /// <summary>
        /// Asks the server for its current UTC time. On any failure the default DateTime
        /// (DateTime.MinValue) is returned, so callers need to check for that value.
        /// </summary>
        public async Task<DateTime> GetCurrentProgramUTC()
        {
            DateTime currentUtc = new DateTime();
            try
            {
                currentUtc = await MakeRequest<DateTime>(BaseUrl + "/Client/GetCurrentUTC", "GET", null, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in GetVirtualMeetingDetails " + ex.Message);
            }
            return currentUtc;
        }
        #region private methods
        /// <summary>
        /// Mirrors a successfully posted evaluation into local storage: it stores one answer record
        /// per program, keyed by program id, and sets IsEvaluated on the matching program item.
        /// </summary>
        private async Task SyncEvaluationsWithDb(ProgramEvaluationResponse sendEvalResponse)
        {
            List<ProgramEvaluationAnswersDTO> dtos = new List<ProgramEvaluationAnswersDTO>();
            foreach (var item in sendEvalResponse.ProgramEvaluationsDtos)
            {
                ProgramEvaluationAnswersDTO dto = new ProgramEvaluationAnswersDTO(item.EvaluationQuestionId, item.Answer, sendEvalResponse.ProgramId);
                dtos.Add(dto);
            }
            var programAnswers = new ProgramEvaluationAnswers(dtos, sendEvalResponse.ProgramId);
            // An existing answer record for this program decides between adding and replacing, so
            // a second submission replaces the first instead of adding a duplicate.
            ProgramEvaluationAnswers programAnswer = await DBClient.GetRecordById<ProgramEvaluationAnswers>(programAnswers.programid, ConstantsHelper.ProgramEvaluationResponsesStoreName);

            if (programAnswer == null)
            {
                DBClient.AddRecord<ProgramEvaluationAnswers>(programAnswers, ConstantsHelper.ProgramEvaluationResponsesStoreName);
            }
            else
            {
                if (platform == Platform.XAMARIN)
                {
                    DBClient.InsertOrReplaceRecordWithChildren<ProgramEvaluationAnswers>(programAnswers);
                }
                else
                {
                    DBClient.UpdateRecord<ProgramEvaluationAnswers>(programAnswers, ConstantsHelper.ProgramEvaluationResponsesStoreName);
                }
            }

            // IsEvaluated set here survives later refreshes, because SyncProgramsToDB copies it
            // from the stored item onto incoming items.
            var programItem = await DBClient.GetRecordById<ProgramItems>(sendEvalResponse.ProgramId, ConstantsHelper.ProgramItemsStoreName);
            if (programItem != null)
            {
                programItem.IsEvaluated = true;
                if (platform == Platform.XAMARIN)
                {
                    DBClient.InsertOrReplaceRecordWithChildren<ProgramItems>(programItem);
                }
                else
                {
                    DBClient.UpdateRecord<ProgramItems>(programItem, ConstantsHelper.ProgramItemsStoreName);
                }
            }
        }
        /// <summary>
        /// Applies one server response to local storage in a fixed order: deletions first, then
        /// evaluation questions, tags, program items, tracks and participant questions, and last
        /// the request time. Program items resolve tag names from tags already written, and the
        /// request time is saved only if nothing before it threw.
        /// </summary>
        private async Task SyncProgramsToDB(RootProgramModel programs, string eventId)
        {
            try
            {
                if (programs.DeletedPrograms != null && programs.DeletedPrograms.Count > 0)
                {
                    if (platform == Platform.XAMARIN)
                    {
                        // On Xamarin, deleting programs also removes question responses with the
                        // same ids and any evaluation answers tied to those programs. Other
                        // platforms delete only the program item records.
                        DBClient.DeleteRecordsWithChildren<ProgramItems>(x => programs.DeletedPrograms.Contains(x.Id));
                        DBClient.DeleteRecordsByIds<ProgramQuestionResponse>(programs.DeletedPrograms);
                        DBClient.DeleteRecordsWithChildren<ProgramEvaluationAnswers>(x => programs.DeletedPrograms.Contains(x.programid));
                    }
                    else
                    {
                        foreach (var progId in programs.DeletedPrograms)
                        {
                            DBClient.DeleteRecordById<ProgramItems>(progId, ConstantsHelper.ProgramItemsStoreName);
                        }
                    }
                }
                if (programs.DeletedTrackInformations != null && programs.DeletedTrackInformations.Count > 0)
                {
                    // The deleted track ids are copied into a new list before being passed to the
                    // delete call.
                    List<int> existingTrackIds = new List<int>();
                    existingTrackIds.AddRange(programs.DeletedTrackInformations);
                    DBClient.DeleteRecordsByIds<TrackInformations>(existingTrackIds, ConstantsHelper.TracksStoreName);
                }
                if (programs.DeletedEvaluationQuestions != null && programs.DeletedEvaluationQuestions.Count > 0)
                {
                    List<int> existingplenary = new List<int>();
                    existingplenary.AddRange(programs.DeletedEvaluationQuestions);
                    DBClient.DeleteRecordsByIds<EvaluationQuestions>(existingplenary, ConstantsHelper.EvaluationQuestionsStoreName);
                }
                if (programs.EvaluationQuestions != null && programs.EvaluationQuestions.Count > 0)
                {
                    foreach (var evalItem in programs.EvaluationQuestions)
                    {
                        evalItem.EventId = Convert.ToInt32(eventId);
                        var existingEvalItemObj = await DBClient.GetRecordById<EvaluationQuestions>(evalItem.Id, ConstantsHelper.EvaluationQuestionsStoreName);
                        if (existingEvalItemObj != null)
                        {
                            DBClient.UpdateRecord<EvaluationQuestions>(evalItem, ConstantsHelper.EvaluationQuestionsStoreName);
                        }
                        else
                        {
                            DBClient.AddRecord<EvaluationQuestions>(evalItem, ConstantsHelper.EvaluationQuestionsStoreName);
                        }
                    }
                }
                // Every stored tag is deleted, across all events, whenever the response carries
                // any tags. The response's tags are then each added or updated depending on
                // whether a record with that id still exists.
                if (programs.Tags != null && programs.Tags.Count > 0)
                {
                    var existingPrograms = await DBClient.GetRecords<Tags>(ConstantsHelper.TagsStoreName);
                    if (existingPrograms != null && existingPrograms.Any())
                    {
                        List<int> existingprogramIds = existingPrograms.Select(x => x.Id).ToList();
                        DBClient.DeleteRecordsByIds<Tags>(existingprogramIds, ConstantsHelper.TagsStoreName);
                    }
                    foreach (var tagItem in programs.Tags)
                    {
                        tagItem.EventId = Convert.ToInt32(eventId);
                        var existingTagItemObj = await DBClient.GetRecordById<Tags>(tagItem.Id, ConstantsHelper.TagsStoreName);
                        if (existingTagItemObj != null)
                        {
                            DBClient.UpdateRecord<Tags>(tagItem, ConstantsHelper.TagsStoreName);
                        }
                        else
                        {
                            DBClient.AddRecord<Tags>(tagItem, ConstantsHelper.TagsStoreName);
                        }
                    }
                }
                if (programs.ProgramItems != null && programs.ProgramItems.Count > 0)
                {
                    foreach (var newProgItem in programs.ProgramItems)
                    {
                        newProgItem.EventId = Convert.ToInt32(eventId);
                        // LinkedCustomCategories, ProgramMedias and the three id lists joined
                        // below must be non-null. An exception here skips to the outer catch,
                        // which abandons the remaining items and the request-time update.
                        newProgItem.LinkedCustomCategories.ForEach(x => x.programId = newProgItem.Id);
                        newProgItem.ProgramMedias.ForEach(x => x.ProgramId = newProgItem.Id);
                        // The id lists are flattened into strings for storage, for example
                        // question ids [3, 7] become "3,7"; participant groups use ";" instead.
                        newProgItem.EvaluationCommaSeaparatedIds = string.Join(",", newProgItem.EvaluationQuestionIds);
                        if (newProgItem.ParticipantGroups != null && newProgItem.ParticipantGroups.Any())
                        {
                            newProgItem.ParticipantstringGroups = string.Join(";",newProgItem.ParticipantGroups);
                        }
                        // The comma-joined tag ids are captured here, before TagIds is replaced
                        // with names below, so the stored string keeps ids.
                        newProgItem.TagsCommaSeaparatedIds = string.Join(",", newProgItem.TagIds);
                        newProgItem.QuestionCommaSeparatedIds = string.Join(",", newProgItem.ProgramQuestionIds);
                        // TagIds is overwritten with tag names looked up in this response, or in
                        // the stored tags when not sent in it; unknown tag ids are skipped.
                        if (newProgItem.TagIds != null && newProgItem.TagIds.Any())
                        {
                            List<string> names = new List<string>();
                            foreach (var tagitem in newProgItem.TagIds)
                            {
                                // Each id is looked up first in this response's tags and otherwise
                                // in stored tags. For TagIds ["5","9"], with 5 in the response and
                                // 9 nowhere, TagIds becomes a single-entry list holding tag 5's
                                // name.
                                var tag = programs.Tags?.FirstOrDefault(x => x.Id == Convert.ToInt32(tagitem)) ?? await DBClient.GetRecordById<Tags>(Convert.ToInt32(tagitem), ConstantsHelper.TagsStoreName);
                                if (tag != null)
                                {
                                    names.Add(tag.TagName);
                                }
                            }
                            newProgItem.TagIds = names;
                        }
                        // Stored answers with at least one entry mark the item evaluated. For an
                        // item already stored, this is overridden by the stored flag below, so it
                        // matters only for new items.
                        var programResponse = await DBClient.GetRecordById<ProgramEvaluationAnswers>(newProgItem.Id, ConstantsHelper.ProgramEvaluationResponsesStoreName);
                        if (programResponse != null && programResponse.AnswersDto.Any())
                        {
                            newProgItem.IsEvaluated = true;
                        }
                        if (newProgItem.VirtualMeetingDetails != null)
                        {
                            // Nested meeting and on-demand records get the program id so they can
                            // be linked back to this item when stored.
                            newProgItem.VirtualMeetingDetails.ProgramId = newProgItem.Id;
                            if (newProgItem.VirtualMeetingDetails.VODDetails != null)
                            {
                                newProgItem.VirtualMeetingDetails.VODDetails.ProgramId = newProgItem.Id;
                            }
                        }
                        var existingProgItem = await DBClient.GetRecordById<ProgramItems>(newProgItem.Id, ConstantsHelper.ProgramItemsStoreName);
                        if (existingProgItem != null)
                        {
                            // The stored item's MyProgram and IsEvaluated replace the incoming
                            // values, so a user's selections and submitted evaluations are kept
                            // across refreshes.
                            newProgItem.MyProgram = existingProgItem.MyProgram;
                            newProgItem.IsEvaluated = existingProgItem.IsEvaluated;
                            if (platform == Platform.XAMARIN)
                            {
                                DBClient.InsertOrReplaceRecordWithChildren<ProgramItems>(newProgItem);
                            }
                            else
                            {
                                DBClient.UpdateRecord<ProgramItems>(newProgItem, ConstantsHelper.ProgramItemsStoreName);
                            }
                        }
                        else
                        {
                            DBClient.AddRecord<ProgramItems>(newProgItem, ConstantsHelper.ProgramItemsStoreName);
                        }

                    }
                }
                // Tracks are upserted by id with the event id stamped on each, in the same way as
                // evaluation questions.
                if (programs.TrackInformations != null && programs.TrackInformations.Count > 0)
                {
                    foreach (var trackItem in programs.TrackInformations)
                    {
                        trackItem.EventId = Convert.ToInt32(eventId);
                        var existingTrackObj = await DBClient.GetRecordById<TrackInformations>(trackItem.Id, ConstantsHelper.TracksStoreName);
                        if (existingTrackObj != null)
                        {
                            DBClient.UpdateRecord<TrackInformations>(trackItem, ConstantsHelper.TracksStoreName);
                        }
                        else
                        {
                            DBClient.AddRecord<TrackInformations>(trackItem, ConstantsHelper.TracksStoreName);
                        }
                    }
                }
                // Participant questions are matched by their lowercase id property. Existing ones
                // are replaced with children on Xamarin and updated by store name elsewhere.
                if (programs.ParticipantQuestions != null && programs.ParticipantQuestions.Count > 0)
                {
                    foreach (var participantQuestionItem in programs.ParticipantQuestions)
                    {
                        participantQuestionItem.EventId = Convert.ToInt32(eventId);
                        var existingParticipantItemObj = await DBClient.GetRecordById<ParticipantQuestions>(participantQuestionItem.id, ConstantsHelper.ParticipantQuestionsStoreName);
                        if (existingParticipantItemObj != null)
                        {
                            if (platform == Platform.XAMARIN)
                            {
                                DBClient.InsertOrReplaceRecordWithChildren<ParticipantQuestions>(participantQuestionItem);
                            }
                            else
                            {
                                DBClient.UpdateRecord<ParticipantQuestions>(participantQuestionItem, ConstantsHelper.ParticipantQuestionsStoreName);
                            }
                        }
                        else
                        {
                            DBClient.AddRecord<ParticipantQuestions>(participantQuestionItem, ConstantsHelper.ParticipantQuestionsStoreName);
                        }
                    }
                }
                // The response's RequestTime is normalised through DateTimeFormatHelper with the
                // JS runtime, and the result becomes the modifiedSince value of the next
                // GetPrograms call for this event.
                var requestedDT = DateTimeFormatHelper.CorrectRequestedDateTimeFormat(programs.RequestTime.ToString(), runtime);

                var requestedTimeObject = await DBClient.GetRecordById<RequestedTimeUtility>(Convert.ToInt32(eventId), ConstantsHelper.RequestedTimeUtilityStoreName);
                // A stored record whose eventid is 0 or less counts as absent, and a fresh record
                // is created in its place.
                if (requestedTimeObject != null && requestedTimeObject.eventid > 0)
                {
                    requestedTimeObject.ProgramDatetime = requestedDT;
                    requestedTimeObject.LastProgramRequestTime = DateTime.UtcNow;
                    DBClient.UpdateRecord<RequestedTimeUtility>(requestedTimeObject, ConstantsHelper.RequestedTimeUtilityStoreName);
                }
                else
                {
                    RequestedTimeUtility requestedTimeUtility = RequestedTimeUtility.Instanstiate();
                    requestedTimeUtility.eventid = Convert.ToInt32(eventId);
                    requestedTimeUtility.ProgramDatetime = requestedDT;
                    requestedTimeUtility.LastProgramRequestTime = DateTime.UtcNow;
                    // Here Xamarin uses a plain add, and other platforms use the insert-or-replace
                    // call with the store name.
                    if (platform == Platform.XAMARIN)
                    {
                        DBClient.AddRecord<RequestedTimeUtility>(requestedTimeUtility);
                    }
                    else
                    {
                        DBClient.InsertOrReplaceRecordWithChildren<RequestedTimeUtility>(requestedTimeUtility, ConstantsHelper.RequestedTimeUtilityStoreName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so GetPrograms still returns stored
                // records after a partial sync.
                Console.WriteLine("An Exception occured in GetPrograms " + ex.Message);
            }
        }
		#endregion
	}
}
