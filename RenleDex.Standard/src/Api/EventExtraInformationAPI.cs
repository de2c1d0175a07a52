/*
 * Downloads the participant's extra information for an event, stores it locally as the only record
 * of its kind, then stamps the event's sync-time record with the current UTC time.
 * GetMyEventExtraInformation posts just the auth token and hands the result to
 * SyncEventExtraInformationToDB. Failures are logged, and the method returns the last value it
 * assigned: an empty MyInformation if the request itself threw.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.Api
{
    public class EventExtraInformationAPI : BaseAPIClient
    {
        private static EventExtraInformationAPI Instance;

        private EventExtraInformationAPI(DBManagerParams dBManagerParams)
        {
            BaseUrl = dBManagerParams.BaseUrl;
            runtime = dBManagerParams.JSRuntime;
            DBClient = new DatabaseFactory(mParams: dBManagerParams).RenleDexDbClient;
            AppCode = dBManagerParams.AppCode;
        }
        /// <summary>
        /// Each call creates a fresh instance from the given parameters and replaces the static
        /// Instance.
        /// </summary>
        public static EventExtraInformationAPI GetInstance(DBManagerParams dBManagerParams)
        {
            Instance = new EventExtraInformationAPI(dBManagerParams);
            return Instance;
        }
        public async Task<MyInformation> GetMyEventExtraInformation(string authtoken, int eventId)
        {
            var myInformation = new MyInformation();
            try
            {
                var _request = new Dictionary<string, string> { { "auth", authtoken } };
                myInformation = await MakeRequest<MyInformation>(BaseUrl + "/Participant/GetMyEventExtraInformation", "POST", _request);
                await SyncEventExtraInformationToDB(myInformation, eventId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in GetMyEventExtraInformation " + ex.Message);
            }
            return myInformation;
        }

        async Task SyncEventExtraInformationToDB(MyInformation myInformation, int eventId)
        {
            if (myInformation != null)
            {
                // The event id is set locally because the request carries only the auth token, so
                // the response itself is not tied to an event.
                myInformation.eventid = eventId;

                // delete All records at initial attempt, its a single response which needs to be overwritten
                DBClient.DeleteRecords<MyInformation>(ConstantsHelper.ParticipantExtraInformationStoreName);

                // The child rows are numbered 1 to n in list order before insertion, e.g. three
                // key-information items get ids 1, 2 and 3.
                if (myInformation.ParticipantKeyInformationData?.Any() ?? false)
                {
                    int id = 0;
                    myInformation.ParticipantKeyInformationData.ForEach(x => x.id = ++id);
                }

                // re insert in DB with all children fields
                DBClient.AddRecord<MyInformation>(myInformation, ConstantsHelper.ParticipantExtraInformationStoreName);
                // The sync-time record is looked up by event id; it is updated only when found
                // with a positive eventid.
                var lastSynchedItem = await DBClient.GetRecordById<RequestedTimeUtility>(eventId, ConstantsHelper.RequestedTimeUtilityStoreName);
                if (lastSynchedItem != null && lastSynchedItem.eventid > 0)
                {
                    lastSynchedItem.EventExtraInformationDateTime = DateTime.UtcNow;
                    DBClient.UpdateRecord<RequestedTimeUtility>(lastSynchedItem, ConstantsHelper.RequestedTimeUtilityStoreName);
                }
                else
                {
                    // Otherwise a new record is created for this event with only the
                    // extra-information timestamp set.
                    var requestedTimeUtility = RequestedTimeUtility.Instanstiate();
                    requestedTimeUtility.eventid = Convert.ToInt32(eventId);
                    requestedTimeUtility.EventExtraInformationDateTime = DateTime.UtcNow;
                    DBClient.InsertOrReplaceRecordWithChildren<RequestedTimeUtility>(requestedTimeUtility, ConstantsHelper.RequestedTimeUtilityStoreName);
                }
            }
        }
    }
}
