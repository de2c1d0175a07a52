/*
 * Version 3 of the IndexedDB schema: reopens the app database at version 3 to add a store for
 * usage data.
 */
using Microsoft.JSInterop;
using System.Threading.Tasks;
using TG.Blazor.IndexedDB;
using RenleDex.Standard.DB;
using RenleDex.Standard.BaseRepo;
using System.Collections.Generic;
using RenleDex.Standard.HelperClasses;

namespace RenleDex.Standard.Migrations
{
    public class Migration3 : MigrationOperation
    {
        public Migration3(DBManagerParams dbParams) : base(dbParams)
        {
        }

        /// <summary>
        /// One above Migration2, so opening at this version triggers the upgrade.
        /// </summary>
        public override int DBVersion => 3;

        public override async Task DoMigrations()
        {
            await AddStore();
        }

        /// <summary>
        /// Puts version 3 and the usage store on DbStore before the manager is built from it, then
        /// waits for OpenDb.
        /// </summary>
        private async Task AddStore()
        {
            //add store
            DbStore.Version = DBVersion;
            foreach (StoreSchema schema in GetStoreSchemas())
            {
                DbStore.Stores.Add(schema);
            }
            DbManager = new IndexedDBManager(DbStore, JsRuntime);
            await DbManager.OpenDb();
        }

        List<StoreSchema> GetStoreSchemas()
        {
            var storeSchemaList = new List<StoreSchema>
            {
                new StoreSchema()
                {
                    // Usage records get generated ids, since Auto is true, and an appid index to
                    // find them by application.
                    Name = ConstantsHelper.UsageDataStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true },
                    Indexes = new List<IndexSpec>
                    {
                        new IndexSpec { Name = "appid", KeyPath = "appid", Auto = false }
                    }
                }
            };
            return storeSchemaList;
        }
    }
}
