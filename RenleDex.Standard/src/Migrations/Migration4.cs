/*
 * Version 4 of the IndexedDB schema: reopens the app database at version 4 and adds stores for
 * notifications, notification options and per-event user state.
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
    public class Migration4 : MigrationOperation
    {
        public Migration4(DBManagerParams dbParams) : base(dbParams)
        {
        }

        /// <summary>
        /// Higher than Migration3's 3, so the browser runs this upgrade on open.
        /// </summary>
        public override int DBVersion => 4;

        public override async Task DoMigrations()
        {
            await AddStore();
        }

        /// <summary>
        /// Follows the shared order: set version 4, add the schemas to DbStore, build the manager
        /// from it, then await OpenDb.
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
                    // Notifications keep their own ids and get an eventid index, options get
                    // generated ids, and user state is keyed directly by eventid, so it holds at
                    // most one entry per event.
                    Name = ConstantsHelper.NotificationsStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = false },
                    Indexes = new List<IndexSpec>
                    {
                        new IndexSpec { Name = "eventid", KeyPath = "eventid", Auto = false }
                    }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.NotificationsOptionsStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.UserStateStoreName,
                    PrimaryKey = new IndexSpec { Name = "eventid", KeyPath = "eventid", Auto = false }
                }
            };
            return storeSchemaList;
        }
    }
}
