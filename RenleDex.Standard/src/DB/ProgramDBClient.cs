/*
 * Reads the stored program schedule for an event and supports the per-item "my program" flag, all
 * through the program items store. The schedule comes back ordered by start date, then track, then
 * title. The flag is changed by reading the item by id, setting the flag and writing the item
 * back. The constructor uses the same set-up pattern as the other DB clients.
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
    public class ProgramDBClient : RenleDexDBRepo, IProgramClient
    {
        public ProgramDBClient(DBManagerParams dbParams) :base(dbParams) 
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
        public async Task<List<ProgramItems>> GetProgramItems(string auth, string eventId)
        {
            // `eventId` must be numeric text, because `Convert.ToInt32` throws `FormatException`
            // otherwise.
            var schedule = await GetRecords<ProgramItems>(x => x.EventId == Convert.ToInt32(eventId), ConstantsHelper.ProgramItemsStoreName);
            // Items that start at the same time are grouped by `Track`, then ordered
            // alphabetically by `Title` within each track.
            return schedule.OrderBy(x => x.StartDate).ThenBy(x => x.Track).ThenBy(x => x.Title).ToList();
        }

        public async Task MarkMyProgram(int programId, bool isMyProgram, int eventId)
        {
            // The item is found by `programId` alone, and the whole record is written back with
            // only `MyProgram` changed.
            var myProgramItem = await GetRecordById<ProgramItems>(programId, ConstantsHelper.ProgramItemsStoreName);
            myProgramItem.MyProgram = isMyProgram;
            UpdateRecord(myProgramItem, ConstantsHelper.ProgramItemsStoreName);
        }

        /// <summary>
        /// Looks up the item in ConstantsHelper.ProgramItemsStoreName.
        /// </summary>
        public async Task<ProgramItems> GetCurrentProgramItem(int programId)
        {
            return await GetRecordById<ProgramItems>(programId, ConstantsHelper.ProgramItemsStoreName);
        }
    }
}
