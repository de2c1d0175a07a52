/*
 * Reads custom category items for one event from the local custom category store and returns them
 * ordered by `SortOrder`. It can return either every item for the event or only the items in one
 * folder. The constructor uses the same set-up pattern as the other DB clients.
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
    public class CustomCategoryDBClient : RenleDexDBRepo, ICustomCategoryClient
    {        
        public CustomCategoryDBClient(DBManagerParams dbParams):base(dbParams)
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
        public async Task<List<CustomCategoryItem>> GetInformationItems(string auth, string eventId)
        {

            // `eventId` must be numeric text, because `Convert.ToInt32` throws `FormatException`
            // otherwise. A null string converts to 0. LINQ `OrderBy` is stable, so items with
            // equal `SortOrder` keep the order they came back from the store.
            var categoryItems = await GetRecords<CustomCategoryItem>(x => x.EventId == Convert.ToInt32(eventId), ConstantsHelper.CustomCategoryStoreName);
            return categoryItems.OrderBy(x => x.SortOrder).ToList();

        }
        public async Task<List<CustomCategoryItem>> GetInformationItemForFolder(string auth, string eventId, int folderId)
        {
            // The null check on `CategoryFolder` comes first, so items without a folder are
            // skipped before `Id` is read. For example, `folderId` 3 matches only items whose
            // folder `Id` is 3.
            var categoryItems = await GetRecords<CustomCategoryItem>(x => x.EventId == Convert.ToInt32(eventId) && x.CategoryFolder != null && x.CategoryFolder.Id==folderId, ConstantsHelper.CustomCategoryStoreName);
            categoryItems = categoryItems.OrderBy(x => x.SortOrder).ToList();
            return categoryItems;

        }
    }
}
