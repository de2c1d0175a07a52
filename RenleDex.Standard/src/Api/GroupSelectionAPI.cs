/*
 * Keeps the local store of group-selection questions and their options in step with the event hub,
 * and posts a participant's choice. GetGroupSelection asks the hub for changes since a given time,
 * applies deletions first and then inserts or updates. It then answers from the store whether or
 * not the request worked, so stored data still serves when the hub cannot be reached. Updates are
 * merged onto stored records: question fields and matching options are overwritten, options not
 * yet stored are added, and the stored answer is kept unless a new one is given. The update and
 * delete paths split by platform, with Xamarin using child-aware database calls. The auth token is
 * URL-decoded before each hub call.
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
using RenleDex.Standard.Platforms;
using RenleDex.Standard.ViewModels.EventHub;
using static RenleDex.Standard.HelperClasses.ConstantsHelper;

namespace RenleDex.Standard.Api
{
    public class GroupSelectionAPI : BaseAPIClient
    {
        private static GroupSelectionAPI Instance;

        /// <summary>
        /// Builds a fresh instance on every call and overwrites the static field.
        /// </summary>
        public static GroupSelectionAPI GetInstance(DBManagerParams dBManagerParams)
        {
            Instance = new GroupSelectionAPI(dBManagerParams);
            return Instance;
        }

        private GroupSelectionAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
            EventHubBaseurl = mParams.EventHubBaseUrl;
            DialogueResponseUrl = mParams.DialogueResponseUrl;
            // Platform is set here because the sync methods below branch on it.
            platform = mParams.Platform;
        }

        public async Task<List<GroupSelections>> GetGroupSelection(string authToken, int eventId, DateTime? lastUpdatedGroupSelectionTime)
        {
            Model.GroupSelection groupselection = new();

            try
            {
                var query = string.Empty;
                // Formats the time in the universal sortable pattern ending in Z, as given and
                // without converting it to UTC. A null time leaves the query empty, so the hub is
                // asked for every selection.
                string lastUpdatedGroupSelectionUTC = lastUpdatedGroupSelectionTime?.ToString("u");
                if (!string.IsNullOrWhiteSpace(lastUpdatedGroupSelectionUTC))
                {
                    query = "?createdSince=" + lastUpdatedGroupSelectionUTC;
                }
                // The token is URL-decoded and passed as the auth key rather than in the query.
                groupselection = await MakeRequestWithAuthKey<Model.GroupSelection>(EventHubBaseurl + "/groupselections" + query, HttpMethod.Post.ToString(), System.Web.HttpUtility.UrlDecode(authToken));

                if (groupselection is not null)
                {
                    // Deletions are applied before upserts, so a question that is both deleted and
                    // resent ends up stored again as a new record.
                    if (groupselection.DeletedGroupSelections?.Any() == true)
                    {
                        await SyncDeleteGroupSelectionToDB(groupselection);
                    }
                    if (groupselection.GroupSelections?.Any() == true)
                    {
                        await SyncGroupSelectionToDB(groupselection.GroupSelections);
                    }
                }
            }
            catch (Exception e)
            {
                // Request errors are only logged. The method goes on to read the store, so the
                // last synced questions are still returned.
                Console.WriteLine("An Exception occured in GetNotifications " + e.Message);
            }

            try
            {
                // Returns this event's stored questions in SortOrder. It returns null only if the
                // store read throws.
                return (await DBClient.GetRecords<GroupSelections>(x => x.EventId == eventId, GroupSelectionQuestionStoreName)).OrderBy(x => x.SortOrder).ToList();
            }
            catch (Exception e)
            {
                Console.WriteLine("An Exception occured in GetGroupSelection " + e.Message);
                return null;
            }
        }

        public async Task GetGroupSelectionQuestionById(string authorization, int groupSelectionId, int eventId)
        {
            var query = $"?groupSelectionId={groupSelectionId}";

            try
            {
                var groupSelectionItem = await MakeRequestWithAuthKey<GroupSelections>(EventHubBaseurl + "/groupselections/getgroupselection" + query, HttpMethod.Post.ToString(), System.Web.HttpUtility.UrlDecode(authorization));

                if (groupSelectionItem != null)
                {
                    // The single question is wrapped in a list so it takes the common upsert path.
                    // Nothing is returned, so callers read the store afterwards.
                    List<GroupSelections> notificationItems = new() { groupSelectionItem };
                    await SyncGroupSelectionToDB(notificationItems);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "Exception occured");
            }
        }

        private async Task SyncDeleteGroupSelectionToDB(GroupSelection groupSelection)
        {
            try
            {
                if (groupSelection.DeletedGroupSelections?.Any() == true)
                {
                    // On Xamarin the records are loaded with their children so the delete removes
                    // their options too. Other platforms delete by id in the question store.
                    if (platform == Platform.XAMARIN)
                    {

                        List<GroupSelections> deleteGroupSelectionItems = DBClient.GetRecordsWithChildren<Model.GroupSelections>((x => groupSelection.DeletedGroupSelections.Contains(x.Id)));

                        if (deleteGroupSelectionItems != null && deleteGroupSelectionItems.Any())

                            DBClient.DeleteRecordsWithChildren(deleteGroupSelectionItems, ConstantsHelper.GroupSelectionQuestionStoreName);
                    }
                    else
                    {

                        DBClient.DeleteRecordsByIds<GroupSelections>(groupSelection.DeletedGroupSelections, ConstantsHelper.GroupSelectionQuestionStoreName);
                    }
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in SyncDeleteGroupSelectionToDB " + ex.Message);
            }
        }

        /// <summary>
        /// A selectedOptionId of 0 means no new answer, so the stored AnswredOptionId is kept.
        /// </summary>
        private async Task SyncGroupSelectionToDB(List<GroupSelections> groupSelections, int selectedOptionId = 0)
        {
            try
            {
                if (groupSelections != null && groupSelections.Any())
                {
                    foreach (GroupSelections QuestionItem in groupSelections)
                    {
                        // Each question is looked up by id. A stored one is updated field by
                        // field, so local fields such as the answer survive. An unknown one is
                        // added as received.
                        GroupSelections existingQuestionItem = await DBClient.GetRecordById<GroupSelections>(QuestionItem.Id, ConstantsHelper.GroupSelectionQuestionStoreName);
                        if (existingQuestionItem != null)
                        {
                            existingQuestionItem.Title = QuestionItem.Title;
                            existingQuestionItem.SortOrder = QuestionItem.SortOrder;
                            existingQuestionItem.IsRequired = QuestionItem.IsRequired;
                            existingQuestionItem.AvailableTillUTC = QuestionItem.AvailableTillUTC;
                            existingQuestionItem.ModifiedDateTime = QuestionItem.ModifiedDateTime;
                            existingQuestionItem.LastUpdatedUTC = QuestionItem.LastUpdatedUTC;
                            if (selectedOptionId != 0)
                            {
                                existingQuestionItem.AnswredOptionId = selectedOptionId;
                            }

                            if (platform == Platform.XAMARIN)
                            {
                                // Each incoming option is checked against the option store. A
                                // found one triggers a refresh of all matching options, a missing
                                // one is appended, and the question is then saved with its
                                // children.
                                foreach (GroupSelectionOptions optionItem in QuestionItem.GroupSelectionOptions)
                                {
                                    GroupSelectionOptions addedOptionItem = await DBClient.GetRecordById<GroupSelectionOptions>(optionItem.Id, ConstantsHelper.GroupSelectionOptionStoreName);
                                    if (addedOptionItem != null)
                                        existingQuestionItem = await UpdateGroupSelectionOptionToDB(QuestionItem, existingQuestionItem);
                                    else
                                        existingQuestionItem.GroupSelectionOptions.Add(optionItem);
                                }
                                DBClient.InsertOrReplaceRecordWithChildren(existingQuestionItem, ConstantsHelper.GroupSelectionQuestionStoreName);
                            }

                            else
                            {
                                // Matching options are refreshed, then incoming options whose id
                                // the stored list lacks are appended and the record is updated.
                                // Example: stored options 1 and 2 with incoming options 2 and 3
                                // give option 1 unchanged, a refreshed 2, and a new 3.
                                existingQuestionItem = await UpdateGroupSelectionOptionToDB(QuestionItem, existingQuestionItem);
                                // Options the store lacks are added, as the device path does above.
                                existingQuestionItem.GroupSelectionOptions.AddRange(QuestionItem.GroupSelectionOptions.Where(x => !existingQuestionItem.GroupSelectionOptions.Any(e => e.Id == x.Id)));
                                DBClient.UpdateRecord(existingQuestionItem, ConstantsHelper.GroupSelectionQuestionStoreName);
                            }
                        }

                        else
                        {
                            // A new question is stored as received, so selectedOptionId is not
                            // applied to it.
                            DBClient.AddRecord(QuestionItem, GroupSelectionQuestionStoreName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in SyncGroupSelectionToDB " + ex.Message);
            }
        }

        public async Task<List<GroupSelectionQuestionResponse>> GetUserResponses(string authToken)
        {

            List<GroupSelectionQuestionResponse> groupSelectionUserResponse = new();
            try
            {
                groupSelectionUserResponse = await MakeRequestWithAuthKey<List<GroupSelectionQuestionResponse>>(EventHubBaseurl + "/groupselections/getuserresponses", HttpMethod.Post.ToString(), System.Web.HttpUtility.UrlDecode(authToken));

                // Only a non-empty response touches the store.
                if (groupSelectionUserResponse != null && groupSelectionUserResponse.Any())
                {
                    await SyncUpdatedOptionForGroupQuestion(groupSelectionUserResponse);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("An Exception occured in GetUserResponses " + e.Message);
            }
            // If the request throws or the server returns null, an empty list is returned.
            return groupSelectionUserResponse?.ToList() ?? new();
        }

        private async Task SyncUpdatedOptionForGroupQuestion(List<GroupSelectionQuestionResponse> groupSelectionUserResponse)
        {
            try
            {
                foreach (GroupSelectionQuestionResponse groupResponseItem in groupSelectionUserResponse)
                {
                    // Responses for questions not in the store are skipped. Stored ones take the
                    // server's chosen option id as their answer.
                    GroupSelections existingGroupQuestion = await DBClient.GetRecordById<GroupSelections>(groupResponseItem.GroupSelectionId, ConstantsHelper.GroupSelectionQuestionStoreName);
                    if (existingGroupQuestion != null)
                    {
                        existingGroupQuestion.AnswredOptionId = groupResponseItem.ResponseQuestionOptionId;
                        DBClient.UpdateRecord<GroupSelections>(existingGroupQuestion, ConstantsHelper.GroupSelectionQuestionStoreName);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message + "Exception occured in SyncUpdatedOptionForGroupQuestion");
            }
        }

        public async Task<object> ValidateandPostGroupSelectionResponse(string authToken, GroupSelectionRequest request)
        {
            try
            {
                // The decoded token goes into the request body and is also passed as the auth key.
                request.Auth = System.Web.HttpUtility.UrlDecode(authToken);
                // The request is wrapped as a dialogue event of kind choiceaction before it is
                // posted.
                JsonDialogueEvent jsonDialogueEvent = DialogueIngestorHelper.GetJsonDialogueEvent(request, "choiceaction");
                object json = await MakeRequestWithMultipleObject<GroupSelections>(EventHubBaseurl + "/groupselections/validateandpostgroupselectionresponse", HttpMethod.Post.ToString(), jsonDialogueEvent, System.Web.HttpUtility.UrlDecode(authToken));
                // The hub answers with either ProblemDetails, returned as is for the caller to
                // handle, or the updated question. Any other result makes the cast give null,
                // which is returned.
                if (json is ProblemDetails)
                    return (ProblemDetails)json;
                GroupSelections groupSelection = json as GroupSelections;
                if (groupSelection != null)
                {
                    // The chosen option id is passed so that the stored question records this
                    // answer.
                    await SyncGroupSelectionToDB(new List<GroupSelections>() { groupSelection }, request.SelectedOptionId);
                }
                return groupSelection;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "Exception occured");
                return null;
            }
        }

        /// <summary>
        /// Copies the server fields onto each stored option that has the same id. The store keeps
        /// its own options, and an option the server no longer sends is left as stored.
        /// </summary>
        private async Task<GroupSelections> UpdateGroupSelectionOptionToDB(GroupSelections QuestionItem, GroupSelections existingQuestionItem)
        {
            foreach (GroupSelectionOptions exisitingOption in existingQuestionItem.GroupSelectionOptions)
            {
                if (!QuestionItem.GroupSelectionOptions.Any(x => x.Id == exisitingOption.Id))
                    continue;
                // The check above ensures a match, so FirstOrDefault is not null here. Each field
                // is copied from that incoming option onto the stored option in place.
                exisitingOption.AssignedGroupId = QuestionItem.GroupSelectionOptions.FirstOrDefault(x => x.Id == exisitingOption.Id).AssignedGroupId;
                exisitingOption.AssignedGroupName = QuestionItem.GroupSelectionOptions.FirstOrDefault(x => x.Id == exisitingOption.Id).AssignedGroupName;
                exisitingOption.IsLimitSeat = QuestionItem.GroupSelectionOptions.FirstOrDefault(x => x.Id == exisitingOption.Id).IsLimitSeat;
                exisitingOption.LimitSeatQuantity = QuestionItem.GroupSelectionOptions.FirstOrDefault(x => x.Id == exisitingOption.Id).LimitSeatQuantity;
                exisitingOption.ResponseOptionTitle = QuestionItem.GroupSelectionOptions.FirstOrDefault(x => x.Id == exisitingOption.Id).ResponseOptionTitle;
                exisitingOption.SortOrder = QuestionItem.GroupSelectionOptions.FirstOrDefault(x => x.Id == exisitingOption.Id).SortOrder;
                exisitingOption.IsDeleted = QuestionItem.GroupSelectionOptions.FirstOrDefault(x => x.Id == exisitingOption.Id).IsDeleted;
                exisitingOption.RegistrationQuestionOptionId = QuestionItem.GroupSelectionOptions.FirstOrDefault(x => x.Id == exisitingOption.Id).RegistrationQuestionOptionId;
                exisitingOption.SeatsLeft = QuestionItem.GroupSelectionOptions.FirstOrDefault(x => x.Id == exisitingOption.Id).SeatsLeft;
            }
            // The same stored object is returned, changed in place.
            return existingQuestionItem;
        }
    }
}
