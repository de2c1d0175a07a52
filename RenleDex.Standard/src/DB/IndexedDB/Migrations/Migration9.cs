/*
 * Moves the IndexedDB schema to version 9. It first adds a chat channel store and opens the
 * database, then removes the chat message store from the schema and opens the database again. Both
 * steps share the base class's DbStore and replace its DbManager with a new manager built from the
 * updated schema.
 */
using RenleDex.Standard.BaseRepo;
using RenleDex.Standard.HelperClasses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TG.Blazor.IndexedDB;

namespace RenleDex.Standard.DB.IndexedDB.Migrations
{
    public class Migration9 : MigrationOperation
    {
        public Migration9(DBManagerParams dbParams) : base(dbParams) { }

        public override int DBVersion => 9;

        public override async Task DoMigrations()
        {
            // The order matters: after the first open, the database has both chat stores; only the
            // second open, without the message store, leaves the final version 9 schema.
            await AddStore();
            await RemoveStore();
        }

        private async Task AddStore()
        {
            DbStore.Version = DBVersion;

            foreach (var schema in GetStoreSchemas())
                DbStore.Stores.Add(schema);

            DbManager = new IndexedDBManager(DbStore, JsRuntime);
            await DbManager.OpenDb();
        }

        private async Task RemoveStore()
        {
            DbStore.Version = DBVersion;

            string storeToRemove = ConstantsHelper.ChatMessageStoreName;

            // The removal happens only if the schema still lists the chat message store, so
            // running this against a schema without it changes nothing.
            if (DbStore.Stores.Exists(store => store.Name == storeToRemove))
            {
                DbStore.Stores.RemoveAll(store => store.Name == storeToRemove);
            }

            DbManager = new IndexedDBManager(DbStore, JsRuntime);
            await DbManager.OpenDb();            
        }

        private List<StoreSchema> GetStoreSchemas()
        {
            // The primary key is eventId with Auto off, so each chat channel record needs an
            // eventId of its own, and there is one record per event id. There is also a separate
            // index on the lowercase key path "eventid".
            List<StoreSchema> StoreSchema = new List<StoreSchema>() {
                new StoreSchema{
                    Name = ConstantsHelper.ChatChannelStoreName,
                    PrimaryKey = new IndexSpec {
                        Name = "eventId", KeyPath = "eventId", Auto = false
                    },
                    Indexes = new List<IndexSpec>{
                        new IndexSpec { Name = "eventid", KeyPath = "eventid", Auto = false }
                    }
                }
            };

            return StoreSchema;
        }        
    }
}
