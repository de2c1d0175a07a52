/*
 * Fetches event lists and single-event details from the server and keeps the local events store in
 * step with them. ChangeEvent switches the session to another event and, when the server accepts,
 * refreshes that event's details using the new session identifier. GetAllEvents syncs the list and
 * then always answers from the database. GetEventByEventCode and GetCurrentEventInformation fetch
 * one event and save it through SyncEventInfoInDB. Before saving, child objects are stamped with
 * the parent event's Id, and the write path differs between Xamarin and other platforms. Request
 * failures are logged, and the methods still return a value.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Platforms;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.Api
{
    public class EventsAPI : BaseAPIClient
    {
        private static EventsAPI Instance;

        /// <summary>
        /// Each call constructs a new instance from the given parameters and replaces the static
        /// Instance.
        /// </summary>
        public static EventsAPI GetInstance(DBManagerParams mParams)
        {
            Instance = new EventsAPI(mParams);
            return Instance;
        }
        private EventsAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams: mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
            platform = mParams.Platform;
        }

        /// <summary>
        /// Changing current event
        /// </summary>
        /// <param name="authToken"></param>
        /// <param name="eventId"></param>
        /// <param name="eventCode"></param>
        /// <param name="deviceType"></param>
        /// <returns>returns the change event response</returns>
        public  async Task<ChangeEventResponseModel> ChangeEvent(string authToken, string eventId, string eventCode, string deviceType)
        {
            var responseModel = new ChangeEventResponseModel();
            try
            {
                var _request = new Dictionary<string, string>
                    {
                        { "auth", authToken },
                        { "applicationInstanceId",eventId},
                        { "code",eventCode},
                        { "deviceType",deviceType}
                    };

                responseModel = await MakeRequest<ChangeEventResponseModel>(BaseUrl + "/MobileAuth/ChangeEventWithDeviceType", "POST", _request);

                if (responseModel.Valid)
                {
                    // The session identifier from the response is used as the auth token for the
                    // follow-up call, so the stored event details belong to the new session.
                    await GetCurrentEventInformation(responseModel.SessionIdentifier, eventCode);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in Change Event " + ex.Message);
            }
            return responseModel;
        }
        public async Task<List<AllEvents>> GetAllEvents(string auth)
        {
            List<AllEvents> allEvents = new List<AllEvents>();
            try
            {
                // The token is escaped because it travels in the query string of a GET request.
                allEvents = await MakeRequest<List<AllEvents>>(BaseUrl + "/MobileAuth/ListApplicationInstances?auth=" + Uri.EscapeDataString(auth), "GET");
                await SyncEventsToDB(allEvents, ConstantsHelper.EventsStoreName);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in GetAllEvents " + ex.Message);
            }
            // The result always comes from the database, so when the request fails the caller
            // still receives the events stored earlier.
            var allEventsFromDB = await DBClient.GetRecords<AllEvents>(ConstantsHelper.EventsStoreName);

            if (platform == Platform.BLAZOR)
            {
                // Blazor ordering puts events with a start date first, later days before earlier
                // ones (time of day ignored), then names in case-insensitive order; e.g. Beta and
                // alpha on the same day and Gamma with no date come out as alpha, Beta, Gamma.
                return allEventsFromDB.OrderByDescending(e => e.StartDate.HasValue)
                     .ThenByDescending(e => e.StartDate.HasValue ? e.StartDate.Value.Date : DateTime.MinValue)
                     .ThenBy(e => e.Name ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                     .ToList();
            }
            else
            {
                // Other platforms keep the server-provided SortOrder.
                return allEventsFromDB.OrderBy(x => x.SortOrder).ToList();
            }
        }
        public async Task SyncEventsToDB(List<AllEvents> allEvents, string storename = "")
        {
            // Only stored events with RequiresApplicationCode false are cleared before the
            // refresh; events that require an application code stay in the store.
            var eventsFromDb = await DBClient.GetRecords<AllEvents>(x => x.RequiresApplicationCode == false,ConstantsHelper.EventsStoreName);
            if (eventsFromDb != null && eventsFromDb.Any())
            {
                if (platform == Platform.XAMARIN)
                {
                    // Xamarin removes the events together with their child records; other
                    // platforms delete them by Id.
                    DBClient.DeleteRecordsWithChildren(eventsFromDb, ConstantsHelper.EventsStoreName);
                }
                else
                {
                    DBClient.DeleteRecordsByIds<AllEvents>(eventsFromDb.Select(x => x.Id).ToList(), ConstantsHelper.EventsStoreName);

                }
            }
            if (allEvents != null && allEvents.Any())
            {
                foreach (var eventItem in allEvents)
                {
                    // Child streaming objects get the parent event's Id before saving so they can
                    // be linked back to that event in the store.
                    if (eventItem.LiveStreamingDto != null)
                    {
                        eventItem.LiveStreamingDto.EventId = eventItem.Id;
                        if (eventItem.LiveStreamingDto.VirtualMeetingDetails != null)
                        {
                            eventItem.LiveStreamingDto.VirtualMeetingDetails.EventId = eventItem.Id;
                        }
                    }
                    // After the deletion, this lookup finds only events kept from before, such as
                    // ones requiring a code, which are then updated in place; all others are
                    // added.
                    var eventFromDB = await DBClient.GetRecordById<AllEvents>(eventItem.Id, ConstantsHelper.EventsStoreName);
                    if (eventFromDB != null)
                    {
                        DBClient.UpdateRecord<AllEvents>(eventItem, ConstantsHelper.EventsStoreName);
                    }
                    else
                    {
                        DBClient.AddRecord<AllEvents>(eventItem, ConstantsHelper.EventsStoreName);
                    }
                }
            }

        }
        /// <summary>
        /// Getting event by eventCOde for public events
        /// </summary>
        /// <param name="auth"></param>
        /// <param name="eventCode"></param>
        /// <returns></returns>
        public async Task<AllEvents> GetEventByEventCode(string auth, string eventCode, bool saveTODB = true)
        {
            AllEvents responseEvent = new AllEvents();
            try
            {
                var _request = new Dictionary<string, string>
                    {
                        { "auth", auth },
                        { "eventCode", eventCode }
                    };
                responseEvent = await MakeRequest<AllEvents>(BaseUrl + "/MobileAuth/GetEventByEventCode", "POST", _request);

                // Nothing is saved when saveTODB is false or the server returned no event with a
                // positive Id.
                if (saveTODB && responseEvent != null && responseEvent.Id > 0)
                {
                    await SyncEventInfoInDB(responseEvent, eventCode);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in RenleDexApiClient,GetEventByEventCode: " + ex.Message);
            }
            return responseEvent;
        }
        /// <summary>
        /// This is to update the current event information, from server to local database
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public async Task<AllEvents> GetCurrentEventInformation(string auth,string code)
        {
            AllEvents responseEvent = new AllEvents();
            try
            {
                var _request = new Dictionary<string, string>
                    {
                        { "auth", auth },
                        { "eventCode", code }
                    };
                responseEvent = await MakeRequest<AllEvents>(BaseUrl + "/Application/GetCurrentInstanceInformationV2", "POST", _request);
                // Archived or deleted events are returned to the caller but are not written
                // locally.
                if (responseEvent != null && responseEvent.Id > 0 && !responseEvent.IsArchived && !responseEvent.IsDeleted)
                {
                    await SyncEventInfoInDB(responseEvent,code);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in RenleDexApiClient,GetCurrentEventInformation: " + ex.Message);
            }
            return responseEvent;
        }

        async Task SyncEventInfoInDB(AllEvents responseEvent, string eventCode)
        {
            // Records the code the event was requested with on the stored event, then stamps every
            // nested child with the event's Id.
            responseEvent.EventCode = eventCode;
            if (responseEvent.LiveStreamingDto != null)
            {
                responseEvent.LiveStreamingDto.EventId = responseEvent.Id;
                if (responseEvent.LiveStreamingDto.VirtualMeetingDetails != null)
                {
                    responseEvent.LiveStreamingDto.VirtualMeetingDetails.EventId = responseEvent.Id;
                    if (responseEvent.LiveStreamingDto.VirtualMeetingDetails.VODDetails != null)
                    {
                        responseEvent.LiveStreamingDto.VirtualMeetingDetails.VODDetails.EventId = responseEvent.Id;
                    }
                }
            }
            if (responseEvent.PinnedFolders?.Any() ?? false)
            {
                foreach (var folder in responseEvent.PinnedFolders)
                {
                    folder.EventId = responseEvent.Id;
                }
            }
            if (responseEvent.Advertisements?.Any() ?? false)
            {
                foreach (var advertisement in responseEvent.Advertisements)
                {
                    advertisement.EventId = responseEvent.Id;
                }
            }
            if ((responseEvent.CustomMenuItemTranslations?.Any()) ?? false)
            {
                responseEvent.CustomMenuItemTranslations.ForEach(item =>item.EventId = responseEvent.Id);
            }
            if (responseEvent.ParticipantGroups?.Any() ?? false)
            {
                // Participant groups are also kept as one semicolon-joined string, e.g. groups A
                // and B become A;B.
                responseEvent.ParticipantstringGroups = string.Join(";", responseEvent.ParticipantGroups);
            }
            var eventItem = await DBClient.GetRecordById<AllEvents>(responseEvent.Id, ConstantsHelper.EventsStoreName);
            if (eventItem != null)
            {
                // For an already stored event on Xamarin, a missing branding theme is filled from
                // the application-level color profile before the event and its children are
                // rewritten.
                if (platform == Platform.XAMARIN)
                {
                    //if custom branding is not available then take it from Application level custom branding entity
                    if(responseEvent.CustomBrandingTheme == null)
                    {
                        // AppCode is parsed as the application id; a non-numeric code leaves the
                        // id at 0.
                        int.TryParse(this.AppCode, out int applicationId);

                        var cpItem = DBClient.GetRecordById<ApplicationInformation>(applicationId, "").Result;
                        responseEvent = UpdateColorProfileAtEventLevel(responseEvent, cpItem.colorProfile);
                    }
                    DBClient.InsertOrReplaceRecordWithChildren<AllEvents>(responseEvent, "");
                }
                else
                {
                    DBClient.UpdateRecord<AllEvents>(responseEvent, ConstantsHelper.EventsStoreName);
                }
            }
            else
            {
                // New events are added as received; the branding fallback above applies only to
                // events already stored.
                DBClient.AddRecord<AllEvents>(responseEvent, ConstantsHelper.EventsStoreName);
            }
        }

        /// <summary>
        /// Builds a CustomBranding from the application-wide color profile, mapping top-navigation
        /// colors to the primary colors and the logo URIs to the light and dark logos; the same
        /// event instance is modified and returned.
        /// </summary>
        public AllEvents UpdateColorProfileAtEventLevel(AllEvents _eventInfo, ColorProfile colorProfile)
        {
            _eventInfo.CustomBrandingTheme = new CustomBranding
            {
                EventId = _eventInfo.Id,
                CTABackgroundColor = colorProfile.CTABackgroundColor,
                CTAFontColor = colorProfile.CTAFontColor,
                MenuBackgroundColor = colorProfile.MenuBackgroundColor,
                MenuFontColor = colorProfile.MenuForegroundColor,
                PrimaryBackgroundColor = colorProfile.TopNavBackgroundColor,
                PrimaryFontColor = colorProfile.TopNavForegroundColor,
                LightModeLogoUrl = colorProfile.LogoUri,
                DarkModeLogoUrl = colorProfile.DarkThemeLogoUri
            };

            return _eventInfo;
        }
    }
}
