/*
 * Version 2 of the IndexedDB schema: opens the same app database at version 2 and adds one store
 * for custom categories.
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
    public class Migration2 : MigrationOperation
    {
        public Migration2(DBManagerParams dbParams) : base(dbParams)
        {
        }

        /// <summary>
        /// Higher than Migration1's 1, so opening at this version makes the browser run the
        /// upgrade.
        /// </summary>
        public override int DBVersion => 2;

        public override async Task DoMigrations()
        {
            await AddStore();
        }

        /// <summary>
        /// Sets version 2 and the new store on a DbStore that holds only this migration's schema,
        /// then builds the manager and awaits OpenDb.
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
                    // Category rows carry their own id and are indexed by eventid for lookups by
                    // event.
                    Name = ConstantsHelper.CustomCategoryStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = false },
                    Indexes = new List<IndexSpec>
                    {
                        new IndexSpec { Name = "eventid", KeyPath = "eventid", Auto = false }
                    }
                }
            };
            return storeSchemaList;
        }
    }
}
