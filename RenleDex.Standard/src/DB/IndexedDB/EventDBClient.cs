/*
 * Supplies the event list, reading events from the local Indexed DB events store first and asking
 * the events API only when that store gives back null or nothing. The constructor sets up
 * parameters and the database manager the same way as the other Indexed DB clients, and only when
 * an app code is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.Api;
using RenleDex.Standard.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.interfaces;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.DB.IndexedDB
{
    public class EventDBClient : RenleDexDBRepo, IEventClient
    {
        public EventDBClient(DBManagerParams dbParams) : base(dbParams)
        {
            // With a null or empty app code nothing is assigned here, so DBParams, jsRuntime and
            // DbManager keep whatever the base constructor set.
            if (!string.IsNullOrEmpty(dbParams.AppCode))
            {
                DBParams = dbParams;
                jsRuntime = dbParams.JSRuntime;
                if (DbManager == null)
                {
                    var dbChangeOperation = new MigrationOperation(DBParams);
                    DbManager = dbChangeOperation.GetLatestIndexedDbManager(DBParams, dbParams.DBVersion);
                }
            }
        }

        #region Public Methods

        public async Task<List<AllEvents>> GetAllEvents(string auth)
        {

            var evnts = await GetRecords<AllEvents>(ConstantsHelper.EventsStoreName);
            if (evnts == null || !evnts.Any())
            {
                evnts = await EventsAPI.GetInstance(DBParams).GetAllEvents(auth);
            }

            // Dated events come first, latest day first; ties and undated events sort by name
            // ignoring case, with a null name treated as empty. Undated "Alpha", "beta" on day 2
            // and "Gamma" on day 5 come out Gamma, beta, Alpha. Only the date part is compared, so
            // two events on the same day fall back to name order.
            return evnts
                .OrderByDescending(e => e.StartDate.HasValue)
                .ThenByDescending(e => e.StartDate.HasValue ? e.StartDate.Value.Date : DateTime.MinValue)
                .ThenBy(e => e.Name ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
        #endregion
    }
}
