/*
 * Reads the notifications stored for one event and returns them ordered by `SortOrder`. Any
 * failure during the read is written to the console and turned into a null result. The constructor
 * uses the same set-up pattern as the other DB clients.
 */
using RenleDex.Standard.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.BaseRepo;
using RenleDex.Standard.DBInterface;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB
{
    public class DialogueDBClient : RenleDexDBRepo, IDialogueClient
    {
        public DialogueDBClient(DBManagerParams dbParams):base(dbParams)
        {
            if (!string.IsNullOrEmpty(dbParams.AppCode))
            {
                DBParams = dbParams;
                jsRuntime = dbParams.JSRuntime;
                if (DbManager == null)
                {
                    MigrationOperation migration = new MigrationOperation(DBParams);
                    DbManager = migration.GetLatestIndexedDbManager(DBParams, dbParams.DBVersion);
                }
            }
        }
        public async Task<List<Notification>> GetDialogueItems(string auth, string eventId)
        {
            try
            {
                // The filter uses the lowercase `eventId` field of `Notification`. The `eventId`
                // argument must be numeric text for `Convert.ToInt32`.
                List<Notification> notifications = await GetRecords<Notification>(x => x.eventId == Convert.ToInt32(eventId), ConstantsHelper.NotificationsStoreName);
                return notifications.OrderBy(x => x.SortOrder).ToList();
            }
            catch(Exception ex)
            {
                // Callers receive null rather than an empty list on any exception, including a
                // non-numeric `eventId`, so they must check for null.
                Console.WriteLine("An exception occured in GetDialogueItems " + ex.Message);
                return null;
            }

        }
    }
}
