/*
 * Version 6 of the IndexedDB schema: reopens the app database at version 6 to add one store for
 * participants' extra information.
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
    public class Migration6 : MigrationOperation
    {
        public Migration6(DBManagerParams dbParams) : base(dbParams)
        {
        }

        /// <summary>
        /// Above Migration5's 5, so opening at this version runs the upgrade.
        /// </summary>
        public override int DBVersion => 6;

        public override async Task DoMigrations()
        {
            await AddStore();
        }

        /// <summary>
        /// Sets version 6 and the new schema on DbStore before building the manager from it and
        /// awaiting OpenDb.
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
                    // Entries get generated ids, since Auto is true, and have no secondary index.
                    Name = ConstantsHelper.ParticipantExtraInformationStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                }
            };
            return storeSchemaList;
        }
    }
}
