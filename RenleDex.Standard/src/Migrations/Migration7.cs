/*
 * Version 7 of the IndexedDB schema: reopens the app database at version 7 and adds a store for
 * tickets.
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
    public class Migration7 : MigrationOperation
    {
        public Migration7(DBManagerParams dbParams) : base(dbParams)
        {
        }

        /// <summary>
        /// Above Migration6's 6, so the browser applies this store on open.
        /// </summary>
        public override int DBVersion => 7;

        public override async Task DoMigrations()
        {
            await AddStore();
        }

        /// <summary>
        /// Same steps as the other migrations: version and schema go onto DbStore, then the manager
        /// is built from it and OpenDb awaited.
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
                    // Tickets get generated ids, and an extra index named id also reads the id key
                    // path.
                    Name = ConstantsHelper.TicketStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true },
                    Indexes = new List<IndexSpec>
                    {
                        new IndexSpec { Name = "id", KeyPath = "id", Auto = false }
                    }
                }
            };
            return storeSchemaList;
        }
    }
}
