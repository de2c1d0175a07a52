/*
 * Version 5 of the IndexedDB schema: reopens the app database at version 5 and adds stores for
 * participants, interests, chat, personal information and gamification data such as leaderboards,
 * rules, ranks and points.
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
    public class Migration5 : MigrationOperation
    {
        public Migration5(DBManagerParams dbParams) : base(dbParams)
        {
        }

        /// <summary>
        /// Above Migration4's 4, so opening at 5 lets IndexedDB add these stores.
        /// </summary>
        public override int DBVersion => 5;

        public override async Task DoMigrations()
        {
            await AddStore();
        }

        /// <summary>
        /// Same order as the earlier migrations: version and schemas go onto DbStore first, then
        /// the manager is built and OpenDb awaited.
        /// </summary>
        private async Task AddStore()
        {
            //add store
            DbStore.Version = DBVersion;
            // DbStore.Stores starts with no schemas here, so the earlier versions' stores are not
            // in this list.
            foreach (StoreSchema schema in GetStoreSchemas())
            {
                DbStore.Stores.Add(schema);
            }
            DbManager = new IndexedDBManager(DbStore, JsRuntime);
            await DbManager.OpenDb();
        }

        /// <summary>
        /// Stores keyed by eventid, such as the rank and leaderboard stores, hold at most one entry
        /// per event; those with Auto = true get generated ids; chat messages are keyed by their
        /// own key value; the rest take ids from the objects.
        /// </summary>
        List<StoreSchema> GetStoreSchemas()
        {
            var storeSchemaList = new List<StoreSchema>
            {
                new StoreSchema()
                {
                    // Participants carry their own ids and have an eventid index for per-event
                    // lookups.
                    Name = ConstantsHelper.ParticipantStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = false },
                    Indexes = new List<IndexSpec>
                    {
                        new IndexSpec { Name = "eventid", KeyPath = "eventid", Auto = false }
                    }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.InterestStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.ParticipantInterestStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.ChatMessageStoreName,
                    PrimaryKey = new IndexSpec { Name = "key", KeyPath = "key", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.ChatParticipantStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.MyInformationStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.LeaderboardParticipantStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.EventGamificationRuleStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.MyGamificationRankStoreName,
                    PrimaryKey = new IndexSpec { Name = "eventid", KeyPath = "eventid", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.EventLeaderboardStoreName,
                    PrimaryKey = new IndexSpec { Name = "eventid", KeyPath = "eventid", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.ParticipantGamificationPointStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                },
            };
            // The trailing comma after the last schema is allowed in a C# collection initializer
            // and adds no entry.
            return storeSchemaList;
        }
    }
}
