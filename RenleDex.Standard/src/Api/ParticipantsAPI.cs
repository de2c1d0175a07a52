/*
 * Wraps the participant endpoints of the remote service and mirrors their results into a local
 * store whose behaviour branches on the platform. Each public method builds a form dictionary
 * carrying the auth token, posts it through the base class request helpers, and catches every
 * exception, logging it and returning a default or partial result. The read methods pass the
 * response to a private sync routine that clears and rewrites interest and group rows, keeps
 * favourite and note values already held locally, and saves the response's request time per event.
 * That saved time is read back before the next participant list request and sent as modifiedSince,
 * so later calls fetch only changes.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Platforms;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.Api
{
    /// <summary>
    /// The inherited fields runtime, BaseUrl, DBClient, AppCode and platform are set once in the
    /// constructor; every method reads them, and all store branching depends on the platform value.
    /// </summary>
    public class ParticipantsAPI : BaseAPIClient
    {
        /// <summary>
        /// Holds the most recently created instance; GetInstance writes it on each call.
        /// </summary>
        static ParticipantsAPI Instance;
        /// <summary>
        /// Each call constructs a fresh client from the given parameters and replaces the stored
        /// instance, so every caller gets a client bound to the parameters it passed rather than
        /// one shared object.
        /// </summary>
        public static ParticipantsAPI GetInstance(DBManagerParams mParams)
        {
            Instance = new ParticipantsAPI(mParams);
            return Instance;
        }
        /// <summary>
        /// Private, so instances come only from GetInstance; the database client is built through a
        /// DatabaseFactory from the same parameters.
        /// </summary>
        ParticipantsAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
            platform = mParams.Platform;
        }
        /// <summary>
        /// Flattens the participant into form values, adds the auth token and posts them to the
        /// update endpoint as a plain form, so no image is uploaded through this overload.
        /// </summary>
        public async Task<ResponseModel> UpdateParticipantInfo(string authToken, Participant participantDetails, int eventId, byte[] imageBytes = null, string imageExtension = "")
        {
            var responseModel = new ResponseModel();
            try
            {
                var postParams = APIHelper.ToKeyValue(participantDetails);
                postParams.Add("auth", authToken);
                responseModel = await MakeRequest<ResponseModel>($"{BaseUrl}/Participant/UpdateMyParticipantInfo", "POST", postParams);
            }
            catch (Exception ex)
            {
                // Any failure, including network or deserialisation errors, is reported through
                // the returned model with Success false instead of reaching the caller as an
                // exception.
                responseModel.Success = false;
                responseModel.ErrorMessage = "Response required";
                Console.WriteLine("Ann Error Occured in UpdateParticipantInfo " + ex.Message);
            }
            return responseModel;
        }

        /// <summary>
        /// Fetches the signed-in participant's profile and writes it into the local store under the
        /// given event; when eventId is omitted, 0 is the event stamped on the stored rows.
        /// </summary>
        public async Task<Participant> GetMyParticipantInfo(string authToken, int eventId = 0)
        {
            var responseModel = new Participant();
            try
            {
                var postParams = new Dictionary<string, string>();
                postParams.Add("auth", authToken);
                responseModel = await MakeRequest<Participant>($"{BaseUrl}/Participant/GetMyParticipantInfo", "POST", postParams);
                // The sync runs only after the request returns. If either step throws, the method
                // still returns: an empty Participant when the request failed, or the fetched one
                // when only the sync failed.
                await SynMyProfileToDB(responseModel, eventId);
            }                         
            catch (Exception ex)
            {
                Console.WriteLine("Ann Error Occured in GetMyParticipantInfo " + ex.Message);
                ex.Print();
            }
            return responseModel;
        }

        /// <summary>
        /// Replaces this participant's interest rows, and on non-Blazor platforms also the group
        /// rows, for the event, then upserts the participant record. Blazor paths pass explicit
        /// store names, while the Xamarin-only writes pass an empty string.
        /// </summary>
        async Task SynMyProfileToDB(Participant responseModel,int eventId)
        {
            // Set first so that the participant record written at the end carries this event.
            responseModel.EventId = eventId;
            // On Blazor, old interest rows are found by participant alone, across all events, and
            // removed by id. The other branch deletes by event and participant directly and also
            // clears the group rows.
            if (platform == Platform.BLAZOR)
            {
                var interests = await DBClient.GetRecords<ParticipantInterest>(x => x.ParticipantId == responseModel.Id, ConstantsHelper.ParticipantInterestStoreName);
                if (interests != null && interests.Any())
                    DBClient.DeleteRecordsByIds<ParticipantInterest>(interests.Select(x => x.Id).ToList(), ConstantsHelper.ParticipantInterestStoreName);
            }
            else
            {
                DBClient.DeleteRecordsWithoutChildren<ParticipantInterest>(x => x.EventId == eventId && x.ParticipantId == responseModel.Id);
                DBClient.DeleteRecordsWithoutChildren<ParticipantGroup>(x => x.EventId == eventId && x.ParticipantId == responseModel.Id);
            }

            // The ?? false treats a null Interests list the same as an empty one, so no interest
            // rows are written in either case.
            if (responseModel.Interests?.Any() ?? false)
            {
                var interestsToInsert = new List<ParticipantInterest>();
                foreach (var interest in responseModel.Interests)
                {
                    var intestModel = new ParticipantInterest() { EventId = eventId, ParticipantId = responseModel.Id, Title = interest };
                    interestsToInsert.Add(intestModel);
                    // Blazor writes each interest as soon as it is built, while Xamarin collects
                    // them and writes one batch after the loop; any other platform value writes no
                    // interest rows here.
                    if (platform == Platform.BLAZOR)
                    {
                        DBClient.AddRecord(intestModel, ConstantsHelper.ParticipantInterestStoreName);
                    }
                }
                if (platform == Platform.XAMARIN)
                {
                    DBClient.AddRecords(interestsToInsert, "");
                }
            }

            if (responseModel.ParticipantGroups?.Any() ?? false)
            {
                // Groups are flattened with semicolons, e.g. ["A","B"] becomes "A;B", and this
                // string is kept on the participant on every platform.
                responseModel.ParticipantstringGroups = string.Join(";", responseModel.ParticipantGroups);
                // On non-Blazor platforms the joined string is split back into one
                // ParticipantGroup row per name, e.g. "A;B" yields rows for A and for B.
                if (platform != Platform.BLAZOR)
                {
                    var stringGroups = responseModel.ParticipantstringGroups.Split(";");
                    List<ParticipantGroup> groupsToInsert = new List<ParticipantGroup>();
                    foreach (var group in stringGroups)
                    {
                        var grp = new ParticipantGroup() { EventId = eventId, Name = group, ParticipantId = responseModel.Id };
                        groupsToInsert.Add(grp);
                    }
                    DBClient.AddRecords(groupsToInsert, "");
                }
            }
            // If the participant is already stored, its locally held favourite flag and note are
            // copied onto the response before the update, so the write keeps those values instead
            // of taking them from the response.
            var isPartExist = await DBClient.GetRecordById<Participant>(responseModel.Id, ConstantsHelper.ParticipantStoreName);
            if (isPartExist != null)
            {
                responseModel.IsFavorite = isPartExist.IsFavorite;
                responseModel.Note = isPartExist.Note;
                DBClient.UpdateRecord(responseModel, ConstantsHelper.ParticipantStoreName);
            }
            else
            {
                DBClient.AddRecord(responseModel, ConstantsHelper.ParticipantStoreName);
            }
            // On Xamarin a participant–event link row is added only when none exists, so syncing
            // the profile again for the same event adds no second link.
            if (platform == Platform.XAMARIN)
            {
                //inserting participantevent relation
                if (DBClient.GetRecordWithoutChildren<ParticipantEventRelation>(x => x.EventId == eventId && x.ParticipantId == responseModel.Id, "") == null)
                {
                    DBClient.AddRecord(new ParticipantEventRelation() { EventId = eventId, ParticipantId = responseModel.Id }, "");
                }
            }
        }

        /// <summary>
        /// Runs an incremental list sync for the event, then returns the event's participants from
        /// the local store rather than from the raw response, so records synced on earlier calls
        /// are included.
        /// </summary>
        public async Task<List<Participant>> GetParticipants(string authToken, int eventId)
        {
            var result = new List<Participant>();
            try
            {
                var postParams = new Dictionary<string, string>
                {
                    { "auth", authToken }
                };
                // On the first call for an event no timestamp row exists, so modifiedSince is not
                // sent and the full list is requested.
                var modifiedTime = string.Empty;
                var times = await DBClient.GetRecordById<RequestedTimeUtility>(eventId, ConstantsHelper.RequestedTimeUtilityStoreName);
                if (times != null)
                {
                    // The "u" format is the universal sortable pattern ending in Z, so the string
                    // is never blank once a row exists, and modifiedSince is then always added.
                    modifiedTime = times.ParticipantDateTime.ToString("u");
                    if (!string.IsNullOrWhiteSpace(modifiedTime))
                    {
                        postParams.Add("modifiedSince", modifiedTime);
                    }
                }
                var participants = await MakeRequest<RootParticipantsObject>($"{BaseUrl}/Participant/Index", "POST", postParams);
                await SyncParticipantsToDB(participants, eventId);
                // Only this event's records with a non-empty first name are returned, ordered by
                // first name and then last name; e.g. (A, Z) comes before (B, A), and (A, B)
                // before (A, Z).
                return (await DBClient.GetRecords<Participant>(x => x.EventId == eventId && x.FirstName != null && x.FirstName != "", ConstantsHelper.ParticipantStoreName)).OrderBy(x => x.FirstName).ThenBy(x => x.LastName).ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ann Error Occured in GetParticipants " + ex.Message);
                ex.Print();
                // Unlike the other public methods, this one returns null on failure, so callers
                // must check for null before using the list.
                return null;
            }
        }
        /// <summary>
        /// Posts only the auth token. On an exception the error is logged and the fresh
        /// ResponseModel is returned with its fields at their defaults.
        /// </summary>
        public async Task<ResponseModel> ClearMyParticipantData(string authToken)
        {
            var response = new ResponseModel();
            try
            {
                var postParams = new Dictionary<string, string>
                {
                    { "auth", authToken }
                };
                response = await MakeRequest<ResponseModel>($"{BaseUrl}/Participant/ClearMyParticipantData", "POST", postParams);
            }
            catch (Exception ex)
            {
                ex.Print();
                Console.WriteLine("Ann Error Occured in ClearMyParticipantData " + ex.Message);
            }
            return response;
        }

        /// <summary>
        /// Calls the V2 existence endpoint with the auth token; on an exception the default
        /// ResponseModel is returned after logging.
        /// </summary>
        public async Task<ResponseModel> CheckIfParticipantExists(string authToken)
        {
            var response = new ResponseModel();
            try
            {
                var postParams = new Dictionary<string, string>
                {
                    { "auth", authToken }
                };
                response = await MakeRequest<ResponseModel>($"{BaseUrl}/Participant/CheckIfParticipantExistsV2", "POST", postParams);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ann Error Occured in CheckIfParticipantExists " + ex.Message);
            }
            return response;
        }

        /// <summary>
        /// Applies a list response to the local store in three steps: deletions, then an interest
        /// refresh and upsert for each participant, then the event's request timestamp. Unlike the
        /// three-argument overload, it writes no group rows and keeps groups only as the joined
        /// string.
        /// </summary>
        async Task SyncParticipantsToDB(RootParticipantsObject rootParticipantObject, int eventId)
        {
            if (rootParticipantObject.DeletedParticipants?.Any() ?? false)
            {
                if (platform == Platform.XAMARIN)
                {

                    // On Xamarin, the event's stored participants are filtered in memory to the
                    // deleted ids and removed together with their child rows. Other platforms
                    // delete by id from both the participant and the chat participant stores.
                    var participant = (await DBClient.GetRecords<Participant>(x => x.EventId == eventId, ConstantsHelper.ParticipantStoreName))
                        .Where(x => rootParticipantObject.DeletedParticipants.Contains(x.Id));
                    if (participant != null && participant.Any())
                    {
                        DBClient.DeleteRecordsWithChildren(participant, ConstantsHelper.ParticipantStoreName);
                    }
                }
                else
                {
                    DBClient.DeleteRecordsByIds<Participant>(rootParticipantObject.DeletedParticipants, ConstantsHelper.ParticipantStoreName);
                    DBClient.DeleteRecordsByIds<ChatParticipant>(rootParticipantObject.DeletedParticipants, ConstantsHelper.ChatParticipantStoreName);
                }
            }
            if (rootParticipantObject.Participants?.Any() ?? false)
            {
                // All known interests are loaded once before the loop; each participant's interest
                // titles are resolved to ids against this list.
                var interests = await DBClient.GetRecords<Interest>(ConstantsHelper.InterestStoreName);
                foreach (var participant in rootParticipantObject.Participants)
                {
                    if (platform == Platform.BLAZOR)
                    {
                        // Blazor clears every interest row of the participant regardless of event,
                        // while the other branch limits the delete to this event.
                        var interest = await DBClient.GetRecords<ParticipantInterest>(x => x.ParticipantId == participant.Id, ConstantsHelper.ParticipantInterestStoreName);
                        DBClient.DeleteRecordsByIds<ParticipantInterest>(interest.Select(x => x.Id).ToList(), ConstantsHelper.ParticipantInterestStoreName);
                    }
                    else
                    {
                        DBClient.DeleteRecordsWithoutChildren<ParticipantInterest>(x => x.EventId == eventId && x.ParticipantId == participant.Id);
                    }
                    if (participant.ParticipantGroups?.Any() ?? false)
                    {
                        // Joined with semicolons, the same separator the profile sync uses.
                        participant.ParticipantstringGroups = string.Join(";", participant.ParticipantGroups);
                    }
                    participant.EventId = eventId;
                    if (participant.Interests?.Any() ?? false)
                    {
                        var participantinterests = new List<ParticipantInterest>();

                        foreach (var interest in participant.Interests)
                        {
                            // Titles are matched ignoring case, e.g. "Music" matches a stored
                            // "music". With no match, FirstOrDefault leaves InterestId at the
                            // default value of the Id type.
                            var intestModel = new ParticipantInterest() { InterestId = interests.Where(x => x.Name.ToLower().Equals(interest.ToLower())).Select(x => x.Id).FirstOrDefault(),
                                EventId = eventId, ParticipantId = participant.Id, Title = interest };
                            participantinterests.Add(intestModel);
                            if (platform == Platform.BLAZOR)
                            {
                                DBClient.AddRecord(intestModel, ConstantsHelper.ParticipantInterestStoreName);
                            }
                        }
                        // The device store takes the interest rows in one batch, after the old
                        // rows of this participant and event were cleared above.
                        if (platform == Platform.XAMARIN)
                        {
                            DBClient.AddRecords(participantinterests, "");
                        }
                    }                   
                    // Favourite and note are carried over from the stored record exactly as in the
                    // profile sync.
                    var isPartExist = await DBClient.GetRecordById<Participant>(participant.Id, ConstantsHelper.ParticipantStoreName);
                    if (isPartExist != null)
                    {
                        participant.IsFavorite = isPartExist.IsFavorite;
                        participant.Note = isPartExist.Note;
                        // On Xamarin an existing record is replaced together with its children,
                        // while other platforms do a plain update in the participant store.
                        if (platform == Platform.XAMARIN)
                        {
                            DBClient.InsertOrReplaceRecordWithChildren(participant, "");
                        }
                        else
                        {
                            DBClient.UpdateRecord(participant, ConstantsHelper.ParticipantStoreName);
                        }
                    }
                    else
                    {
                        DBClient.AddRecord(participant, ConstantsHelper.ParticipantStoreName);
                    }
                }
            }
            // The response's request time is normalised through the runtime-aware helper and saved
            // for the event; GetParticipants sends it back as modifiedSince on the next call.
            var requestedDT = DateTimeFormatHelper.CorrectRequestedDateTimeFormat(rootParticipantObject.RequestTime.ToString(), runtime);
            var requestedTimes = await DBClient.GetRecordById<RequestedTimeUtility>(Convert.ToInt32(eventId), ConstantsHelper.RequestedTimeUtilityStoreName);
            // A row counts as existing only if it was found and holds a positive eventid;
            // otherwise a fresh row for this event is written with insert-or-replace.
            if (requestedTimes != null && requestedTimes.eventid > 0)
            {
                requestedTimes.ParticipantDateTime = requestedDT;
                DBClient.UpdateRecord(requestedTimes, ConstantsHelper.RequestedTimeUtilityStoreName);
            }
            else
            {
                var requestedTimeUtil = RequestedTimeUtility.Instanstiate();
                requestedTimeUtil.eventid = Convert.ToInt32(eventId);
                requestedTimeUtil.ParticipantDateTime = requestedDT;
                DBClient.InsertOrReplaceRecordWithChildren(requestedTimeUtil, ConstantsHelper.RequestedTimeUtilityStoreName);
            }
        }

        /// <summary>
        /// Fetches the list of interest names, replaces the local interest store with them and
        /// returns the store's contents; on any exception the result is an empty list.
        /// </summary>
        public async Task<List<Interest>> GetInterests(string authToken, int eventId)
        {
            var interests = new List<Interest>();
            try
            {
                var postParams = new Dictionary<string, string>
                {
                    { "auth", authToken }
                };
                var list = await MakeRequest<List<string>>($"{BaseUrl}/Participant/ListAllInterests", "POST", postParams);

                // Runs synchronously, so the store read below sees the rows it has just written.
                SynInterestsToDB(list, eventId);
                interests = await DBClient.GetRecords<Interest>(ConstantsHelper.InterestStoreName);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in GetInterests " + ex.Message);
            }
            return interests;
        }

        /// <summary>
        /// Clears the whole interest store, not only this event's rows, then adds one Interest per
        /// name. Null or whitespace names are stored as empty strings.
        /// </summary>
        void SynInterestsToDB(List<string> interests, int eventId)
        {
            DBClient.DeleteRecords<Interest>(ConstantsHelper.InterestStoreName);
            foreach (var item in interests)
            {
                var interest = new Interest()
                {
                    EventId = eventId,
                    Name = !string.IsNullOrWhiteSpace(item) ? item : string.Empty,
                };
                DBClient.AddRecord(interest, ConstantsHelper.InterestStoreName);
            }
        }

        /// <summary>
        /// Flattens the request model into form values, adds the auth token and posts them. No
        /// local rows change here, so stored interests update only on a later profile or list sync.
        /// </summary>
        public async Task<ResponseModel> SetParticipantInterests(string authToken, InterestsSetRequestModel segmentsSetModel, int eventId)
        {
            var responseModel = new ResponseModel();
            try
            {
                var postParams = APIHelper.ToKeyValue(segmentsSetModel);
                postParams.Add("auth", authToken);
                responseModel = await MakeRequest<ResponseModel>($"{BaseUrl}/Participant/SetParticipantInterests", "POST", postParams);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in SetParticipantInterests " + ex.Message);
            }
            return responseModel;
        }

        /// <summary>
        /// Uploads multipart form data only when the image bytes are non-empty and an extension is
        /// given; e.g. bytes with a null extension fall back to the plain form post, and the image
        /// is not sent.
        /// </summary>
        public async Task<ResponseModel> UpdateParticipantInfo(string authToken, Participant participantDetails, byte[] imageBytes = null, string imageExtension = null)
        {
            var responseModel = new ResponseModel();
            try
            {
                var postParams = APIHelper.ToKeyValue(participantDetails);
                postParams.Add("auth", authToken);
                if (imageBytes?.Any() == true && !string.IsNullOrEmpty(imageExtension))
                {
                    responseModel = await MakeRequestWithMultipartFormData<ResponseModel>($"{BaseUrl}/Participant/UpdateMyParticipantInfo", "POST", imageBytes, imageExtension, postParams);
                }
                else
                {
                    responseModel = await MakeRequest<ResponseModel>($"{BaseUrl}/Participant/UpdateMyParticipantInfo", "POST", postParams);
                }
            }
            catch (Exception ex)
            {
                responseModel.Success = false;
                responseModel.ErrorMessage = "Response required";
                Console.WriteLine("Ann Error Occured in UpdateParticipantInfo " + ex.Message);
                ex.Print();
            }
            return responseModel;
        }

        /// <summary>
        /// Sends the same incremental request as the list overload, but passes the caller's own
        /// participant id to the sync and returns nothing; failures are only printed.
        /// </summary>
        public async Task GetParticipants(string authToken, int eventId, int participantId)
        {

            try
            {
                var postParams = new Dictionary<string, string>
                {
                    { "auth", authToken }
                };
                var modifiedTime = string.Empty;
                var times = await DBClient.GetRecordById<RequestedTimeUtility>(eventId, ConstantsHelper.RequestedTimeUtilityStoreName);
                if (times != null)
                {
                    modifiedTime = times.ParticipantDateTime.ToString("u");
                    if (!string.IsNullOrWhiteSpace(modifiedTime))
                    {
                        postParams.Add("modifiedSince", modifiedTime);
                    }
                }
                var participants = await MakeRequest<RootParticipantsObject>($"{BaseUrl}/Participant/Index", "POST", postParams);
                await SyncParticipantsToDB(participants, eventId, participantId);
            }
            catch (Exception ex)
            {
                ex.Print();
            }
        }

        /// <summary>
        /// Works like the two-argument sync, with three differences: on Xamarin it also removes the
        /// relation, interest and group rows of deleted participants; it rewrites group rows on
        /// every non-Blazor platform; and it adds a participant–event link on every platform.
        /// </summary>
        async Task SyncParticipantsToDB(RootParticipantsObject rootParticipantObject, int eventId, int myParticipantId)
        {
            if (rootParticipantObject.DeletedParticipants?.Any() ?? false)
            {
                if (platform == Platform.XAMARIN)
                {
                    // The caller's own id is removed first, so the current user's local record is
                    // not deleted even when the response lists it as deleted. This changes the
                    // list held by the response object.
                    rootParticipantObject.DeletedParticipants.RemoveAll(x => x == myParticipantId);
                    DBClient.DeleteRecordsByIds<Participant>(rootParticipantObject.DeletedParticipants, ConstantsHelper.ParticipantStoreName);
                    foreach (var participant in rootParticipantObject.DeletedParticipants)
                    {
                        // For each deleted id, only that participant's child rows for this event
                        // are removed.
                        DBClient.DeleteRecordsWithoutChildren<ParticipantEventRelation>(x => x.EventId == eventId && x.ParticipantId == participant);
                        DBClient.DeleteRecordsWithoutChildren<ParticipantInterest>(x => x.EventId == eventId && x.ParticipantId == participant);
                        DBClient.DeleteRecordsWithoutChildren<ParticipantGroup>(x => x.EventId == eventId && x.ParticipantId == participant);
                    }
                }
                else
                {
                    DBClient.DeleteRecordsByIds<Participant>(rootParticipantObject.DeletedParticipants, ConstantsHelper.ParticipantStoreName);
                    DBClient.DeleteRecordsByIds<ChatParticipant>(rootParticipantObject.DeletedParticipants, ConstantsHelper.ChatParticipantStoreName);
                }
            }
            if (rootParticipantObject.Participants?.Any() ?? false)
            {
                var interests = await DBClient.GetRecords<Interest>(ConstantsHelper.InterestStoreName);
                foreach (var participant in rootParticipantObject.Participants)
                {
                    if (platform == Platform.BLAZOR)
                    {
                        var interest = await DBClient.GetRecords<ParticipantInterest>(x => x.ParticipantId == participant.Id, ConstantsHelper.ParticipantInterestStoreName);
                        DBClient.DeleteRecordsByIds<ParticipantInterest>(interest.Select(x => x.Id).ToList(), ConstantsHelper.ParticipantInterestStoreName);
                    }
                    else
                    {
                        // Groups are cleared here as well as interests, so the rows added below
                        // replace the earlier ones instead of adding to them.
                        DBClient.DeleteRecordsWithoutChildren<ParticipantGroup>(x => x.EventId == eventId && x.ParticipantId == participant.Id);
                        DBClient.DeleteRecordsWithoutChildren<ParticipantInterest>(x => x.EventId == eventId && x.ParticipantId == participant.Id);
                    }
                    if (participant.ParticipantGroups?.Any() ?? false)
                    {
                        if (platform == Platform.BLAZOR)
                        {
                            // Blazor joins groups with a comma here, while the other syncs use a
                            // semicolon, so the separator in the stored string depends on which
                            // path wrote it last.
                            participant.ParticipantstringGroups = string.Join(",", participant.ParticipantGroups);
                        }
                        else
                        {
                            // Group rows are built straight from the list, with no join and split
                            // round trip.
                            List<ParticipantGroup> groupsToInsert = new List<ParticipantGroup>();

                            foreach (var group in participant.ParticipantGroups)
                            {
                                var grp = new ParticipantGroup() { EventId = eventId, Name = group, ParticipantId = participant.Id };
                                groupsToInsert.Add(grp);
                            }
                            DBClient.AddRecords(groupsToInsert, "");
                        }
                    }
                    participant.EventId = eventId;
                    if (participant.Interests?.Any() ?? false)
                    {
                        var participantinterests = new List<ParticipantInterest>();
                        foreach (var interest in participant.Interests)
                        {
                            var intestModel = new ParticipantInterest()
                            {
                                InterestId = interests.Where(x => x.Name.ToLower().Equals(interest.ToLower())).Select(x => x.Id).FirstOrDefault(),
                                EventId = eventId,
                                ParticipantId = participant.Id,
                                Title = interest,
                            };
                            participantinterests.Add(intestModel);
                            if (platform == Platform.BLAZOR)
                            {
                                DBClient.AddRecord(intestModel, ConstantsHelper.ParticipantInterestStoreName);
                            }
                        }
                        if (platform == Platform.XAMARIN)
                        {
                            DBClient.AddRecords(participantinterests, "");
                        }
                    }
                    // Unlike the two-argument sync, an existing record gets a plain update on
                    // every platform.
                    var isPartExist = await DBClient.GetRecordById<Participant>(participant.Id, ConstantsHelper.ParticipantStoreName);
                    if (isPartExist != null)
                    {
                        participant.IsFavorite = isPartExist.IsFavorite;
                        participant.Note = isPartExist.Note;
                        DBClient.UpdateRecord(participant, ConstantsHelper.ParticipantStoreName);
                    }
                    else
                    {
                        DBClient.AddRecord(participant, ConstantsHelper.ParticipantStoreName);
                    }
                    //inserting participantevent relation
                    if (DBClient.GetRecordWithoutChildren<ParticipantEventRelation>(x => x.EventId == eventId && x.ParticipantId == participant.Id, "") == null)
                    {
                        // Reached only when no link row exists for this event and participant, so
                        // repeated syncs add at most one link; unlike the profile sync, this check
                        // is not limited to Xamarin.
                        DBClient.AddRecord(new ParticipantEventRelation() { EventId = eventId, ParticipantId = participant.Id }, "");
                    }
                }
            }
            // The timestamp is handled the same way as in the two-argument sync, so both
            // GetParticipants overloads share one per-event modifiedSince value.
            var requestedDT = DateTimeFormatHelper.CorrectRequestedDateTimeFormat(rootParticipantObject.RequestTime.ToString(), runtime);
            var requestedTimes = await DBClient.GetRecordById<RequestedTimeUtility>(Convert.ToInt32(eventId), ConstantsHelper.RequestedTimeUtilityStoreName);
            if (requestedTimes != null && requestedTimes.eventid > 0)
            {
                requestedTimes.ParticipantDateTime = requestedDT;
                DBClient.UpdateRecord(requestedTimes, ConstantsHelper.RequestedTimeUtilityStoreName);
            }
            else
            {
                var requestedTimeUtil = RequestedTimeUtility.Instanstiate();
                requestedTimeUtil.eventid = Convert.ToInt32(eventId);
                requestedTimeUtil.ParticipantDateTime = requestedDT;
                DBClient.InsertOrReplaceRecordWithChildren(requestedTimeUtil, ConstantsHelper.RequestedTimeUtilityStoreName);
            }
        }
    }
}
