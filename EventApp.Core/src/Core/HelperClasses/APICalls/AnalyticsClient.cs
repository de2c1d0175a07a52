/*
 * Records app usage as rows in the local SQLClient store and later uploads them to the client API.
 * Each Track method builds one UsageData from fixed Action and Type strings, the id of the item
 * involved, the caller's auth, the app id and the current UTC time, then queues it with
 * SaveUsageData. PushData is called separately and sends the queued rows to the ClientApiUrl of
 * AppSettings. Because the base address is read from AppSettings.Current on every access, the
 * settings file is loaded the first time any method runs. No method returns a result to its
 * caller: errors are caught and logged, and the record or batch involved is simply not stored or
 * not removed.
 */
using System;
using System.Text;
using System.Net.Http;
using EventApp.Core.Model;
using System.Web;
using Newtonsoft.Json;
using System.Threading.Tasks;
using EventApp.Core.HelperClasses;

namespace EventApp.Core.HelperClasses.APICalls
{
    /// <summary>
    /// Collects usage events into the local database and uploads them in batches later; tracking
    /// never sends anything directly.
    /// </summary>
    public sealed class AnalyticsClient
    {
        /// <summary>
        /// The one shared instance, created by the Instance getter the first time it is read and
        /// kept for the life of the process.
        /// </summary>
        private static AnalyticsClient instance;
        // The client API address of the settings file.
        private static string _baseUrl => AppSettings.Current.ClientApiUrl;
        /// <summary>
        /// The base address is joined to this path as it is, with no slash trimming, unlike the
        /// TrimEnd in APIClient's BaseUrl.
        /// </summary>
        private const string EndPoint = "/analytics/reportUsageData";

        /// <summary>
        /// Private, so Instance is the only way to get an object of this class.
        /// </summary>
        AnalyticsClient()
        {

        }

        public static AnalyticsClient Instance
        {
            get
            {
                // Lazy creation is not locked, so two threads reaching this at once can each
                // create an instance.
                if (instance == null)
                {
                    instance = new AnalyticsClient();
                }
                return instance;
            }
        }

        /// <summary>
        /// The auth given here is used for the header of every batch sent in this call; the Auth
        /// field stored in each queued record is uploaded only as part of the JSON body.
        /// </summary>
        public async Task PushData(string auth)
        {
            // Every public method returns early when the base URL is empty, turning analytics into
            // a no-op.
            if (string.IsNullOrEmpty(_baseUrl))
            {
                // Rows already queued are left in the store untouched, so they can still be sent
                // by a later call once an address is configured.
                return;
            }

            try
            {
                // The stored credential is URL-decoded before it is used as the Basic
                // authorization value.
                var deccodedAuth = HttpUtility.UrlDecode(auth);
                string uri = _baseUrl + EndPoint;
                // One client is shared by every batch of this call, so the batches go out one
                // after another.
                var client = new HttpClient();

                // Holds the current batch: its UsageData list becomes the request body and its Ids
                // are the rows to delete once that batch is accepted.
                UsageDataContainer usageData; 

                // Drains the queue in batches of up to fifty until the fetch returns null. Rows
                // are removed only after a successful post, so a failed batch stays queued for the
                // next call.
                while((usageData = SQLClient.getInstance().Fetch50UsageData()) != null)
                {
                    // Only the list of records is serialized, as one JSON array; the row ids stay
                    // on the client.
                    HttpContent jsonContent = new StringContent(JsonConvert.SerializeObject(usageData.UsageData), Encoding.UTF8, "application/json");

                    var request = new HttpRequestMessage(new HttpMethod("POST"), uri);
                    // The header value is the decoded text, so a stored "abc%3D" is sent as "Basic
                    // abc=".
                    request.Headers.Add("Authorization", "Basic " + deccodedAuth);
                    request.Content = jsonContent;

                    // Awaited without ConfigureAwait(false), unlike the calls in APIClient, so the
                    // loop resumes on the caller's context when there is one.
                    var response = await client.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        // Removes exactly the ids of the batch that was sent; rows queued while
                        // the request was in flight are kept.
                        SQLClient.getInstance().RemoveUsageData(usageData.Ids);
                    }
                    else
                    {
                        // Stops on the first failed status so the same batch is not resent in a
                        // tight loop.
                        break;
                    }
                }
            }
            catch(Exception e)
            {
                // Network and serialization errors are logged only; batches already sent stay
                // removed and the rest remain queued.
                Logger.PrintErrorMessage("Push usage data Error : " + e);
            }
        }

        /// <summary>
        /// User records name no item, so they carry the fixed ItemId "not logged".
        /// </summary>
        public void TrackUserCreation(string auth, int appId)
        {
            // An app id of zero means no app is known, so nothing is recorded. The same guard
            // appears in every tracking method.
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                // With an app id of 0 the call returns before anything is queued, so this usage is
                // never recorded later either.
                return;
            }

            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "Create",
                    AppId = appId,
                    ItemId = "not logged",
                    Auth = auth,
                    Type = "User",
                    DateTimeUtc = DateTime.UtcNow
                };

                // Only queues the record; it leaves the device when PushData runs next. If the
                // save throws, the error is logged and the record is lost.
                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch(Exception e)
            {
                Logger.PrintErrorMessage("Track user creation Error : " + e);
            }
        }

        /// <summary>
        /// Builds the same record as TrackUserCreation; only the Action differs ("Update" instead
        /// of "Create").
        /// </summary>
        public void TrackUserUpdate(string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "Update",
                    AppId = appId,
                    ItemId = "not logged",
                    Auth = auth,
                    Type = "User",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track user update Error : " + e);
            }
        }

        /// <summary>
        /// The program id is stored as text, so program 42 is queued with ItemId "42", Type
        /// "Program" and Action "View".
        /// </summary>
        public void TrackProgramView(int programId, string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "View",
                    AppId = appId,
                    ItemId = programId.ToString(),
                    Auth = auth,
                    Type = "Program",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track program view Error : " + e);
            }
        }


        /// <summary>
        /// The record has the same shape as a program view, with Type "Information" and the info id
        /// as ItemId.
        /// </summary>
        public void TrackInfoView(int infoId, string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "View",
                    AppId = appId,
                    ItemId = infoId.ToString(),
                    Auth = auth,
                    Type = "Information",
                    DateTimeUtc = DateTime.UtcNow
                }; 

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track info view Error : " + e);
            }
        }

        /// <summary>
        /// The record has the same shape as a program view, with Type "Participant" and the
        /// participant's id as ItemId.
        /// </summary>
        public void TrackParticipantView(int participant, string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "View",
                    AppId = appId,
                    ItemId = participant.ToString(),
                    Auth = auth,
                    Type = "Participant",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track participant view Error : " + e);
            }
        }

        /// <summary>
        /// The record is stored with the given type ("Dialogue" by default).
        /// </summary>
        public void TrackDialogueView(int dialogueId, string auth, int appId, string type = "Dialogue")
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                // The caller's type is stored as it is given, so several kinds of item can share
                // the "View" action under their own Type.
                UsageData usage = new UsageData()
                {
                    Action = "View",
                    AppId = appId,
                    ItemId = dialogueId.ToString(),
                    Auth = auth,
                    Type = type,
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track dialogue view Error : " + e);
            }
        }

        /// <summary>
        /// ItemId is the id of the event being switched to; the event being left is not recorded.
        /// </summary>
        public void TrackChangeEvent(int neweventId, string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "Change",
                    AppId = appId,
                    ItemId = neweventId.ToString(),
                    Auth = auth,
                    Type = "Event",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track change event Error : " + e);
            }
        }

        /// <summary>
        /// Forms a pair with TrackRemoveFromMyProgram: both queue Type "Program" with the program
        /// id, and only the Action tells adding from removing.
        /// </summary>
        public void TrackAddToMyProgram(int programId, string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "AddToMyProgram",
                    AppId = appId,
                    ItemId = programId.ToString(),
                    Auth = auth,
                    Type = "Program",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track add to my program Error : " + e);
            }
        }

        public void TrackRemoveFromMyProgram(int programId, string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "RemoveFromMyProgram",
                    AppId = appId,
                    ItemId = programId.ToString(),
                    Auth = auth,
                    Type = "Program",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track remove to my program Error : " + e);
            }
        }
        
        /// <summary>
        /// ItemId here is the event whose feed loaded, not a post.
        /// </summary>
        public void TrackActivityFeedLoading(string auth, int eventId, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "Loading",
                    AppId = appId,
                    ItemId = eventId.ToString(),
                    Auth = auth,
                    Type = "ActivityFeed",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track activity feed view Error : " + e);
            }
        }

        public void TrackOpeningPost(string auth, int eventId, string postId, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                // The item joins the event and the post with a bar: event 12 and post "abc" give
                // "12|abc". Opening a post uses the same Type "ActivityFeed" as loading the feed,
                // and the Action "View" tells the two apart.
                UsageData usage = new UsageData()
                {
                    Action = "View",
                    AppId = appId,
                    ItemId = eventId.ToString() + "|" + postId,
                    Auth = auth,
                    Type = "ActivityFeed",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track activity feed view Error : " + e);
            }
        }

        /// <summary>
        /// This is the only tracking method that returns a Task. That Task completes after the
        /// record has been saved or the failure has been logged, so an awaiting caller never sees
        /// an exception from it.
        /// </summary>
        public async Task TrackViewAppear(string type, int eventId, string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            
            try
            {
                // The save runs on a thread-pool thread. Because it is awaited inside the try,
                // failures are caught and logged here.
                await Task.Run(() => {
                // The timestamp is taken inside the thread-pool work, so it records when that work
                // runs rather than the moment TrackViewAppear was called.
                UsageData usage = new UsageData()
                {
                    Action = "List",
                    AppId = appId,
                    ItemId = eventId.ToString(),
                    Auth = auth,
                    Type = type,
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
                });
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track TrackViewAppear Error : " + e);
            }
        }

        /// <summary>
        /// The action defaults to "VirtualMeetings" but callers can pass a different one; the type
        /// is always "VirtualMeetings".
        /// </summary>
        public void TrackVirtualMeetingClick(int programId, string auth, int appId, string action = "VirtualMeetings")
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            try
            {
                // The caller's action is stored unchanged, so one method can record different
                // actions under the single Type "VirtualMeetings".
                UsageData usage = new UsageData()
                {
                    Action = action,
                    AppId = appId,
                    ItemId = programId.ToString(),
                    Auth = auth,
                    Type = "VirtualMeetings",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("Track Virtual meeting click Error : " + e);
            }
        }

        /// <summary>
        /// Records a tap on a program's evaluation question as Action "EvaluationQuestion" with
        /// Type "Program" and the program id as ItemId.
        /// </summary>
        public void TrackEvaluationQuestionClick(int programId, string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "EvaluationQuestion",
                    AppId = appId,
                    ItemId = programId.ToString(),
                    Auth = auth,
                    Type = "Program",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch(Exception e)
            {
                // Unlike the other tracking methods, this one writes only the message to the
                // console and does not use the logger.
                Console.WriteLine("Error in Class Analytics Client, TrackEvaluationQuestionClick " + e.Message);
            }
        }
        /// <summary>
        /// Same as TrackEvaluationQuestionClick, with Action "ProgramQuestion".
        /// </summary>
        public void TrackProgramQuestionClick(int programId, string auth, int appId)
        {
            if (string.IsNullOrEmpty(_baseUrl) || appId == 0)
            {
                return;
            }
            
            try
            {
                UsageData usage = new UsageData()
                {
                    Action = "ProgramQuestion",
                    AppId = appId,
                    ItemId = programId.ToString(),
                    Auth = auth,
                    Type = "Program",
                    DateTimeUtc = DateTime.UtcNow
                };

                SQLClient.getInstance().SaveUsageData(usage);
            }
            catch(Exception e)
            {
                // As in TrackEvaluationQuestionClick, only the exception message is written to the
                // console, so the stack trace is not kept.
                Console.WriteLine("Error in Class Analytics Client, TrackProgramQuestionClick " + e.Message);
            }
        }
    }
}
