/*
 * Reads the group selection questions stored for an event and returns them ordered by their sort
 * order. The constructor attaches to the shared IndexedDB manager and builds it on first use.
 */
using RenleDex.Standard.DB.IndexedDB.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.interfaces;
using RenleDex.Standard.Model;
using RenleDex.Standard.HelperClasses;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB.IndexedDB
{
    /// <summary>
    /// Client for group selection questions. It shares the static DbManager declared on
    /// RenleDexDBRepo, so only the first client created with an AppCode builds it.
    /// </summary>
    public class GroupSelectionDBClient : RenleDexDBRepo, IGroupSelectionClient
    {

        public GroupSelectionDBClient(DBManagerParams dbParams) : base(dbParams)
        {
            // When AppCode is empty, this constructor sets no fields and builds no manager, so
            // later reads depend on whatever the base constructor set up.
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

        public async Task<List<GroupSelections>> GetGroupSelectionQuestions(int eventId)
        {
            List<GroupSelections> result = await GetRecords<GroupSelections>(poll => poll.EventId == eventId, ConstantsHelper.GroupSelectionQuestionStoreName);

            if (result != null)
            {
                // OrderBy is a stable sort, so questions with the same SortOrder keep the order
                // the store returned them in. A null result is passed through unsorted.
                result = result.OrderBy(questions => questions.SortOrder).ToList();
            }

            return result;
        }

    }
}
