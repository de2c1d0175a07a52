/*
 * Runs an incremental sync of one event's custom category items. It reads the event's
 * RequestedTimeUtility record to get the last sync time and sends it as modifiedSince. It then
 * applies the server's deletions and upserts to the local store and saves the server's RequestTime
 * for the next call. Whether or not the request succeeds, GetCustomCategories returns the locally
 * stored items for the event sorted by SortOrder, so a failed call still yields cached data.
 * Checks against Platform.XAMARIN choose between child-aware record calls, with CategoryFolder
 * saved as its own record, and plain calls by store name.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Platforms;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
namespace RenleDex.Standard.Api
{ 
    public class CustomCategoryAPI: BaseAPIClient
    {
        static CustomCategoryAPI Instance;
        /// <summary>
        /// Every call builds a new client and overwrites Instance, as in the other API classes.
        /// </summary>
        public static CustomCategoryAPI GetInstance(DBManagerParams mParams)
        {
            Instance = new CustomCategoryAPI(mParams);
            return Instance;
        }
        /// <summary>
        /// Unlike the other API classes shown, this one also keeps the Platform, because
        /// SyncInformationToDB branches on it.
        /// </summary>
        CustomCategoryAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = (new DatabaseFactory(mParams)).RenleDexDbClient;
            AppCode = mParams.AppCode;
            platform = mParams.Platform;
        }
        /// <summary>
        /// eventId arrives as a string. If it is not numeric, Convert.ToInt32 throws inside the try
        /// and the error is caught, and the final TryParse leaves 0, so only items with EventId 0
        /// are returned.
        /// </summary>
        public async Task<List<CustomCategoryItem>> GetCustomCategories(string authToken, string eventId)
        {
            var modifiedSince = string.Empty;

            RootInformation responseModel = new RootInformation();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>
                {
                    { "auth", authToken }
                };

                // The sync-time record is keyed by the numeric event id. When no record exists, as
                // on the first sync, no modifiedSince is sent.
                var requesteTimeUtility = await DBClient.GetRecordById<RequestedTimeUtility>(Convert.ToInt32(eventId), ConstantsHelper.RequestedTimeUtilityStoreName);
                if (requesteTimeUtility != null)
                {
                    // The "u" format writes the value in the universal sortable pattern,
                    // yyyy-MM-dd HH:mm:ssZ, without converting it to UTC first.
                    modifiedSince = requesteTimeUtility.CustomCategoryDatetime.ToString("u");
                    if (!string.IsNullOrWhiteSpace(modifiedSince))
                    {
                        postParams.Add("modifiedSince", modifiedSince);
                    }
                }
                responseModel = await MakeRequest<RootInformation>(BaseUrl + "/CustomCategory/ListCustomCategories", "POST", postParams, false);
                // The sync runs only after a request that did not throw. On failure the stored
                // time is left as it was, so the next call asks for the same range again.
                await SyncInformationToDB(responseModel, eventId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in GetCustomCategories " + ex.Message);
            }
            int.TryParse(eventId, out int eventIdInt);
            // Reads from the local store on every path, including after an exception, and orders
            // by SortOrder.
            return (await DBClient.GetRecords<CustomCategoryItem>(x => x.EventId==eventIdInt, ConstantsHelper.CustomCategoryStoreName)).OrderBy(x => x.SortOrder).ToList();
        }
        /// <summary>
        /// Applies deletions first, then upserts, then records the request time. If information is
        /// null, the first access throws and the caller's catch handles it.
        /// </summary>
        async Task SyncInformationToDB(RootInformation information, string eventId)
        {            
            if (information.DeletedCustomCategories?.Any() == true)
            {
                // On XAMARIN the doomed items are loaded with their children and deleted together
                // with them; on other platforms they are deleted by id from the custom category
                // store.
                if (platform == Platform.XAMARIN)
                {
                    List<CustomCategoryItem> deleteInfoItems = DBClient.GetRecordsWithChildren<CustomCategoryItem>(x => information.DeletedCustomCategories.Contains(x.Id), "");
                    if (deleteInfoItems.Any())
                    {
                        DBClient.DeleteRecordsWithChildren(deleteInfoItems,ConstantsHelper.EventsStoreName);
                    }
                }
                else
                {
                    DBClient.DeleteRecordsByIds<CustomCategoryItem>(information.DeletedCustomCategories, ConstantsHelper.CustomCategoryStoreName);
                }
            }

            if (information.CustomCategoryItems?.Any() == true)
            {
                foreach (var newInfoItem in information.CustomCategoryItems)
                {
                    // The items are stamped with the event id so that the EventId query in
                    // GetCustomCategories finds them.
                    newInfoItem.EventId = Convert.ToInt32(eventId);
                    if (newInfoItem.LinkedParticipantsIds?.Any() == true)
                    {
                        // Lists are flattened into strings for storage: ids are joined with commas
                        // and groups with semicolons, so ids [3, 7] become "3,7".
                        newInfoItem.LinkedParticipantsIdsString = string.Join(",", newInfoItem.LinkedParticipantsIds);
                    }
                    if (newInfoItem.ParticipantGroups?.Any() == true)
                    {
                        newInfoItem.ParticipantstringGroups = string.Join(";", newInfoItem.ParticipantGroups);
                    }
                    if (newInfoItem.LinkedPrograms?.Any() == true)
                    {
                        // Each linked program gets its parent item's id and copies its dates, icon
                        // and HideEndTimeDuration from the locally stored ProgramItems. If that
                        // program is not stored, the fields stay as the server sent them.
                        foreach (var linkedProgItem in newInfoItem.LinkedPrograms)
                        {
                            linkedProgItem.CustomCategoryItemId = newInfoItem.Id;
                            var progItem = await DBClient.GetRecordById<ProgramItems>(linkedProgItem.ProgramId, ConstantsHelper.ProgramItemsStoreName);
                            if (progItem != null)
                            {
                                linkedProgItem.StartDate = progItem.StartDate;
                                linkedProgItem.IconUrl = progItem.IconUrl;
                                linkedProgItem.EndDate = progItem.EndDate;
                                linkedProgItem.HideEndTimeDuration = progItem.HideEndTimeDuration;
                            }
                        }
                    }
                    if (newInfoItem.CustomCategoryMedias?.Any() == true)
                    {
                        foreach (var mediaItem in newInfoItem.CustomCategoryMedias)
                        {
                            // Back-references let child media rows be tied to their custom
                            // category item.
                            mediaItem.CustomCategoryItemId = newInfoItem.Id;
                        }
                    }
                    if (newInfoItem.VirtualMeetingDetails != null)
                    {
                        // The meeting details and their VOD details are keyed to the item through
                        // InformationId.
                        newInfoItem.VirtualMeetingDetails.InformationId = newInfoItem.Id;
                        if (newInfoItem.VirtualMeetingDetails.VODDetails != null)
                        {
                            newInfoItem.VirtualMeetingDetails.VODDetails.InformationId = newInfoItem.Id;
                        }
                    }
                    if (platform == Platform.XAMARIN)
                    {
                        // On XAMARIN only, the folder is saved as its own record, updated if it
                        // exists and added if not, and the item keeps its id in
                        // LinkedCategoryFolderId.
                        if (newInfoItem.CategoryFolder != null)
                        {
                            newInfoItem.CategoryFolder.EventId = Convert.ToInt32(eventId);
                            newInfoItem.LinkedCategoryFolderId = newInfoItem.CategoryFolder.Id;
                            var existinCategoryFolder = await DBClient.GetRecordById<CategoryFolder>(newInfoItem.CategoryFolder.Id, "");
                            if (existinCategoryFolder != null)
                            {
                                DBClient.UpdateRecord<CategoryFolder>(newInfoItem.CategoryFolder,"");
                            }
                            else
                            {
                                DBClient.AddRecord<CategoryFolder>(newInfoItem.CategoryFolder, "");
                            }
                        }
                    }

                    // Upserts by id. An existing item is replaced with its children on XAMARIN or
                    // updated by store name elsewhere; a new item is added.
                    var recordById = await DBClient.GetRecordById<CustomCategoryItem>(newInfoItem.Id, ConstantsHelper.CustomCategoryStoreName);
                    if (recordById != null)
                    {
                        //update
                        if (platform == Platform.XAMARIN)
                            DBClient.InsertOrReplaceRecordWithChildren<CustomCategoryItem>(newInfoItem, "");
                        else
                            DBClient.UpdateRecord(newInfoItem, ConstantsHelper.CustomCategoryStoreName);
                    }
                    else
                    {
                        DBClient.AddRecord(newInfoItem, ConstantsHelper.CustomCategoryStoreName);
                    }
                }
            }

            // The server's RequestTime is normalized through DateTimeFormatHelper with the JS
            // runtime; the next call sends it as modifiedSince.
            var requestedDT = DateTimeFormatHelper.CorrectRequestedDateTimeFormat(information.RequestTime.ToString(), runtime);
            var requestedTimeUtility = await DBClient.GetRecordById<RequestedTimeUtility>(Convert.ToInt32(eventId), ConstantsHelper.RequestedTimeUtilityStoreName);
            // A stored record with a positive eventid is updated in place. Otherwise a new record
            // is created with the event id, the server time and the local UTC time of this sync.
            if (requestedTimeUtility != null && requestedTimeUtility.eventid > 0)
            {
                requestedTimeUtility.CustomCategoryDatetime = requestedDT;
                requestedTimeUtility.LastCustomCategoryRequestTime = DateTime.UtcNow;
                DBClient.UpdateRecord(requestedTimeUtility, ConstantsHelper.RequestedTimeUtilityStoreName);
            }
            else
            {
                var eventRequestedTimes = RequestedTimeUtility.Instanstiate();
                eventRequestedTimes.eventid = Convert.ToInt32(eventId);
                eventRequestedTimes.CustomCategoryDatetime = requestedDT;
                eventRequestedTimes.LastCustomCategoryRequestTime = DateTime.UtcNow;
                // The two platforms store a new record differently: XAMARIN adds it with no store
                // name, while other platforms insert or replace it in the named store.
                if (platform == Platform.XAMARIN)
                {
                    DBClient.AddRecord(eventRequestedTimes, "");
                }
                else
                {
                    DBClient.InsertOrReplaceRecordWithChildren<RequestedTimeUtility>(eventRequestedTimes, ConstantsHelper.RequestedTimeUtilityStoreName);
                }
            }
        }
    }
}
