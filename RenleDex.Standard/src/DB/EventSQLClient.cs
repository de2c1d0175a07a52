/*
 * Reads and deletes event records, live-streaming details and pinned folders through the shared
 * SQLite base client, and keeps one instance of itself for the process. Every query runs
 * synchronously under the base class lock, so the async methods hand back tasks that are already
 * complete. GetLanguageCodeForEvent builds on GetEventFromEventList, and GetAllEvents returns its
 * list in display order.
 */
using RenleDex.Standard.DB.IndexedDB.interfaces;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace RenleDex.Standard.DB
{
    public class EventSQLClient : RenleDexSQLClient, IEventClient
    {
        /// <summary>
        /// This instance is kept apart from the base class's own and from other clients' instances,
        /// and it is rebuilt whenever the shared connection is null.
        /// </summary>
        private static EventSQLClient EventInstance;
        private EventSQLClient(DBManagerParams dbParams) : base(dbParams)
        {

        }
        public static EventSQLClient GetInstance(DBManagerParams dBManagerParams)
        {
            try
            {
                // After RenleDexSQLClient.Dispose the old instance is still here but conn is null,
                // so a new instance is built, and its base constructor opens a new connection.
                if (EventInstance == null || RenleDexSQLClient.conn == null)
                {
                    EventInstance = new EventSQLClient(dBManagerParams);
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Exception message: " + e.Message);
                Console.WriteLine("Exception stacktrace: " + e.StackTrace);
            }
            return EventInstance;
        }
        public async Task<List<AllEvents>> GetAllEvents(string auth)
        {
            var eventList = GetRecordsWithChildren<AllEvents>(x => true);
            if (eventList != null)
            {
                // Descending on a bool puts true first. For example, {A: false, 1}, {B: true, 5}
                // and {C: true, 2} come out as C, B, A.
                return eventList.OrderByDescending(x => x.RequiresApplicationCode).ThenBy(x => x.SortOrder).ToList();
            }
            // Reached only when the query gave null, so null is passed on.
            return eventList;
        }
        public async Task<AllEvents> GetEventFromEventList(int eventId)
        {
            try
            {
                // GetRecordById already catches its own failures, so a missing or failing lookup
                // comes back as null.
                return await GetRecordById<AllEvents>(eventId);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        public async Task<AllEvents> GetEventByEventCode(string eventCode)
        {
            // Returns the first event with that code, or null when none matches or the query
            // fails.
            return GetRecord<AllEvents>(x => x.EventCode == eventCode);
        }
        public void DeleteEvent(int eventId)
        {
            DeleteRecordsWithChildren<AllEvents>(x => x.Id == eventId);
        }
        public void DeleteAllEvents()
        {
            // A bare null would be ambiguous between the predicate and list overloads, so the cast
            // picks the predicate one. A null predicate matches every row, so every event and its
            // children are removed.
            DeleteRecordsWithChildren<AllEvents>((System.Linq.Expressions.Expression<Func<AllEvents, bool>>)null);
        }
        public async Task<LiveStreamingDto> GetLiveStreamingInfoForEvent(int eventId)
        {
            var data = await GetRecordById<LiveStreamingDto>(eventId);
            return data;
        }
        /// <summary>
        /// Gets folders for a particular event.
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public async Task<List<PinnedFolder>> GetPinnedFoldersForEvent(int eventId)
        {
            var pinnedFolders = await GetRecords<PinnedFolder>(x => x.EventId == eventId);
            return pinnedFolders.OrderBy(c => c.Name).ToList();
        }
        /// <summary>
        /// Gets the folder for the folderpin id.
        /// </summary>
        /// <returns>The pinned folder item.</returns>
        /// <param name="folderid">Folderid.</param>
        public PinnedFolder GetPinnedFolderItem(int folderId)
        {
            return GetRecord<PinnedFolder>(x => x.Id == folderId);
        }
        public string GetLanguageCodeForEvent(int eventId)
        {
            // Blocking on Result does not wait here, because the awaited base call runs
            // synchronously and its task is already complete.
            var eventDetails = GetEventFromEventList(eventId).Result;
            return eventDetails?.LanguageCode;
        }
    }
}
