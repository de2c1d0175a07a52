/*
 * Records app usage events in a local store and later uploads them in batches. The shared object
 * comes from Instance and must get Init with database parameters and an app id before anything
 * happens. Every Track and Sync method first checks that the event-hub base URL is non-empty and
 * the app id is non-zero, and otherwise returns without effect. Each Track method builds one
 * UsageData row (action, type, item id, app id, auth and UTC time) and adds it to the usage-data
 * store through the static repository client. SyncUsageDataToServer later drains that store to the
 * server through UsageDataAPI, fifty rows per post.
 */
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.Analytics
{
    /// <summary>
    /// Failures in the Track and Sync methods do not reach callers: each one catches every
    /// exception inside its guard and writes the message to the console.
    /// </summary>
    public class AnalyticsClient
    {
        #region Singleton Pattern
        /// <summary>
        /// Created on first access through Instance; the constructor also reads it to seed new
        /// objects with its settings.
        /// </summary>
        private static AnalyticsClient instance;
        /// <summary>
        /// Static, so Init on any object replaces the repository used by all of them; it stays null
        /// until the first Init.
        /// </summary>
        private static IRenleDexDBRepo DBClient;
        /// <summary>
        /// Per object and not copied by the constructor, so an object made with new after Init gets
        /// the copied settings and passes the guard, but DBParams stays null until its own Init.
        /// </summary>
        private DBManagerParams DBParams;
        public AnalyticsClient()
        {
            // When Instance builds the first object, instance is still null, so both fields keep
            // their defaults (null and 0) and every method does nothing until Init. A later object
            // copies the singleton's app id and base URL.
            if (instance != null)
            {
                _appId = instance._appId;
                _eventHubBaseurl = instance._eventHubBaseurl;
            }

        }
        /// <summary>
        /// Returns the same object on every call, even if Init has never been called on it.
        /// </summary>
        public static AnalyticsClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AnalyticsClient();
                }
                return instance;
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// In this class it is read only by the guards and the constructor copy, so it works here
        /// as an on/off switch and is not used as an address.
        /// </summary>
        private string _eventHubBaseurl;
        private int _appId;
        #endregion

        #region Public Methods

        /// <summary>
        /// Order matters: the guard fields become valid here, and DBClient must be in place before
        /// any Track call, because the guard will then pass. A dbParams with an empty
        /// EventHubBaseUrl, or appId 0, leaves every method a no-op even though DBClient is
        /// created. Calling Init again replaces all four values.
        /// </summary>
        public void Init(DBManagerParams dbParams, int appId)
        {
            _eventHubBaseurl = dbParams.EventHubBaseUrl;
            _appId = appId;
            DBParams = dbParams;
            DBClient = new DatabaseFactory(dbParams).RenleDexDbClient;
        }

        /// <summary>
        /// Reads every stored row, sends the first 50, deletes those by Id and reads again until a
        /// read comes back empty. Example: 120 stored rows go out as 50, 50 and 20, then the fourth
        /// read returns none and the loop ends. Rows that Track calls add in the meantime are sent
        /// in a later round.
        /// </summary>
        public async Task SyncUsageDataToServer(string authToken)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    var usageData = await DBClient.GetRecords<RenleDex.Standard.Model.UsageData>(ConstantsHelper.UsageDataStoreName);
                    while (usageData != null && usageData.Any())
                    {
                        // The batch is the first 50 rows in the order GetRecords returns them; the
                        // last batch can be smaller, as with the final 20 above.
                        var top50UsageDataItems = usageData.Take(50).ToList();
                        UsageDataContainer container = new UsageDataContainer();
                        container.UsageData = top50UsageDataItems;
                        // The post comes before the delete. If it throws, the catch ends the sync
                        // and the unsent batch stays stored for the next call, while batches
                        // already sent are gone from the store.
                        await UsageDataAPI.GetInstance(DBParams).PostAnalyticsUsageData(container, authToken);
                        var listOfIds = top50UsageDataItems.Select(x => x.Id).ToList();
                        // A void call that is not awaited. It has to remove the rows before the
                        // next read, or the loop would post the same rows again.
                        DBClient.DeleteRecordsByIds<UsageData>(listOfIds, ConstantsHelper.UsageDataStoreName);
                        usageData = await DBClient.GetRecords<RenleDex.Standard.Model.UsageData>(ConstantsHelper.UsageDataStoreName);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure ends the sync here, including one on the first read. The
                    // returned Task still completes normally, so a caller cannot tell a failed
                    // sync from a finished one.
                    Console.WriteLine("An Exception occured in SyncUsageDataToServer" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Logs a profile update. No item id is passed, so ItemId is the fixed text "not logged".
        /// </summary>
        public void TrackUserUpdate(string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    // Every Track method fills the same six fields; only Action, Type and ItemId
                    // differ between them.
                    UsageData usageData = new UsageData
                    {
                        Action = "Update",
                        AppId = _appId,
                        ItemId = "not logged",
                        Auth = auth,
                        Type = "User",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    // Only stores the row locally; nothing is sent until SyncUsageDataToServer
                    // runs.
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackUserUpdate " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Action View, Type Program. ItemId is the id as decimal text, so 42 becomes "42".
        /// </summary>
        public void TrackProgramView(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "View",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackProgramView " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The same as a program view, but with Type Information.
        /// </summary>
        public void TrackInfoView(int infoId, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "View",
                        AppId = _appId,
                        ItemId = infoId.ToString(),
                        Auth = auth,
                        Type = "Information",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackInfoView " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Action Change, Type Event; the id stored is the id of the event being switched to.
        /// </summary>
        public void TrackChangeEvent(int neweventId, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "Change",
                        AppId = _appId,
                        ItemId = neweventId.ToString(),
                        Auth = auth,
                        Type = "Event",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackChangeEvent " + ex.Message);
                }
            }
        }

        /// <summary>
        /// AddToMyProgram here and RemoveFromMyProgram in the next method differ only in Action;
        /// both use Type Program.
        /// </summary>
        public void TrackAddToMyProgram(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "AddToMyProgram",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackAddToMyProgram " + ex.Message);
                }
            }
        }

        public void TrackRemoveFromMyProgram(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "RemoveFromMyProgram",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackRemoveFromMyProgram " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The only asynchronous Track method. It builds and stores the row on a thread-pool thread
        /// through Task.Run and awaits it, so an exception thrown inside the delegate comes back
        /// through the await and is caught below. The guard runs on the caller's thread first, and
        /// the timestamp is taken when the delegate runs. The caller supplies Type; Action is
        /// always List.
        /// </summary>
        public async Task TrackViewAppear(string type, int eventId, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        UsageData usageData = new UsageData
                        {
                            Action = "List",
                            AppId = _appId,
                            ItemId = eventId.ToString(),
                            Auth = auth,
                            Type = type,
                            DateTimeUtc = DateTime.UtcNow
                        };
                        DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackViewAppear " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Type is fixed to VirtualMeetings. The caller may override Action, which defaults to the
        /// same text.
        /// </summary>
        public void TrackVirtualMeetingClick(int programId, string auth, string action = "VirtualMeetings")
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = action,
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "VirtualMeetings",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackVirtualMeetingClick " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Action View, with a Type the caller chooses that defaults to Dialogue.
        /// </summary>
        public void TrackDialogueView(int dialogueId, string auth, string type = "Dialogue")
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "View",
                        AppId = _appId,
                        ItemId = dialogueId.ToString(),
                        Auth = auth,
                        Type = type,
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackDialogueView " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Action View, Type Participant.
        /// </summary>
        public void TrackParticipantView(int participantId, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "View",
                        AppId = _appId,
                        ItemId = participantId.ToString(),
                        Auth = auth,
                        Type = "Participant",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackDialogueView " + ex.Message);
                }
            }
        }

        /// <summary>
        /// EvaluationQuestion here and ProgramQuestion in the next method both log against a
        /// program id with Type Program; they differ only in Action.
        /// </summary>
        public void TrackEvaluationQuestionClick(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "EvaluationQuestion",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackEvaluationQuestionClick " + ex.Message);
                }
            }
        }

        public void TrackProgramQuestionClick(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "ProgramQuestion",
                        AppId = _appId,
                        ItemId = programId.ToString(),
                        Auth = auth,
                        Type = "Program",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackProgramQuestionClick " + ex.Message);
                }
            }
        }

        /// <summary>
        /// ItemId is the platform string exactly as given, not a number, and a null platform is
        /// stored as null.
        /// </summary>
        public void TrackGetLinkPopupOpen(string platform, string auth)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "OpenGetLinkPopUp",
                        AppId = _appId,
                        ItemId = platform,
                        Auth = auth,
                        Type = "DirectLink",
                        DateTimeUtc = DateTime.UtcNow
                    };
                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackGetLinkPopupOpen " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Parameter order differs from the other Track methods: auth comes first, then eventId.
        /// eventId is already a string and is stored unchanged as ItemId.
        /// </summary>
        public void TrackActivityFeedLoading(string auth, string eventId)
        {
            if (!string.IsNullOrEmpty(_eventHubBaseurl) && _appId != 0)
            {
                try
                {
                    UsageData usageData = new UsageData
                    {
                        Action = "Loading",
                        AppId = _appId,
                        ItemId = eventId,
                        Auth = auth,
                        Type = "ActivityFeed",
                        DateTimeUtc = DateTime.UtcNow
                    };

                    DBClient.AddRecord(usageData, ConstantsHelper.UsageDataStoreName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in Class Analytics Client, TrackActivityFeedLoading " + ex.Message);
                }
            }
        }
        #endregion
       
    }
}
