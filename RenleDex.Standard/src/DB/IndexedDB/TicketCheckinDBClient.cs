/*
 * Finds the check-in ticket record for an event by reading every record in the ticket store and
 * matching on its event id. Any failure is logged to the console and reported as null.
 */
using RenleDex.Standard.DB.IndexedDB.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.interfaces;
using RenleDex.Standard.Model;
using RenleDex.Standard.HelperClasses;
using Microsoft.JSInterop;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB.IndexedDB
{
    public class TicketCheckinDBClient : RenleDexDBRepo, ITicketCheckinClient
    {
        public TicketCheckinDBClient(DBManagerParams dbParams) : base(dbParams)
        {
            if (!string.IsNullOrEmpty(dbParams.AppCode))
            {
                DBParams = dbParams;
                jsRuntime = dbParams.JSRuntime;
                if (DbManager == null)
                {
                    Standard.BaseRepo.MigrationOperation migrationOperation = new Standard.BaseRepo.MigrationOperation(DBParams);
                    DbManager = migrationOperation.GetLatestIndexedDbManager(DBParams, dbParams.DBVersion);
                }
            }
        }

        public async Task<TicketCheckIn> GetAllTicketData(string eventId)
        {
            try
            {
                var allTickets = await GetRecords<TicketCheckIn>(ConstantsHelper.TicketStoreName);
                // The string id is converted inside the filter, once for each ticket. A
                // non-numeric id therefore throws only if at least one ticket exists, and that
                // exception is caught below. A null id converts to 0. Only the first matching
                // ticket is returned.
                return allTickets.Where(a => a.EventId == Convert.ToInt32(eventId)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Console.WriteLine("An exception occured in GetAllTicketData " + ex.Message);
                return null;
            }
        }
    }
}
