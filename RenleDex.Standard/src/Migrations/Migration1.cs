/*
 * Version 1 of the IndexedDB schema: sets the store version to 1, adds the first set of object
 * stores and opens the database so the browser creates them. The later migrations use the same
 * database name, built from the app code.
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
    public class Migration1 : MigrationOperation
    {
        public Migration1(DBManagerParams dbParams) : base(dbParams)
        {
        }

        /// <summary>
        /// Copied into DbStore.Version by AddStore; IndexedDB only runs a schema upgrade when the
        /// database is opened at a version above the one it already holds.
        /// </summary>
        public override int DBVersion => 1;

        /// <summary>
        /// Its only step is AddStore, so awaiting this waits until the database is open.
        /// </summary>
        public override async Task DoMigrations()
        {
            await AddStore();
        }

        /// <summary>
        /// The version and schemas have to be on DbStore before the manager is built from it, since
        /// OpenDb is what opens the database with that store definition.
        /// </summary>
        private async Task AddStore()
        {
            //add store
            DbStore.Version = DBVersion;
            // DbStore came from the base constructor with only a name, so its store list holds
            // just the schemas added here.
            foreach (StoreSchema schema in GetStoreSchemas())
            {
                DbStore.Stores.Add(schema);
            }
            DbManager = new IndexedDBManager(DbStore, JsRuntime);
            // Awaited so the migration finishes only after the database is open.
            await DbManager.OpenDb();
        }

        /// <summary>
        /// Key paths name the property read from each stored object; Auto = true asks for generated
        /// keys, while false means each object must carry its own key value.
        /// </summary>
        List<StoreSchema> GetStoreSchemas()
        {
            var storeSchemaList=new List<StoreSchema>
            {
                new StoreSchema()
                {
                    // Applications are keyed by their appid and get a lookup index on code.
                    Name = ConstantsHelper.ApplicationStoreName,
                    PrimaryKey = new IndexSpec { Name = "appid", KeyPath = "appid", Auto = false },
                    Indexes = new List<IndexSpec>
                    {
                        new IndexSpec { Name = "code", KeyPath = "code", Auto = false }
                    }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.EventsStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true },
                    Indexes = new List<IndexSpec>
                    {
                        new IndexSpec { Name = "id", KeyPath = "id", Auto = false }
                    }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.ProgramItemsStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = false },
                    Indexes = new List<IndexSpec>
                    {
                        new IndexSpec { Name = "eventid", KeyPath = "eventid", Auto = false }
                    }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.EventsStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.TagsStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.TracksStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.ParticipantQuestionsStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.EvaluationQuestionsStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.RequestedTimeUtilityStoreName,
                    PrimaryKey = new IndexSpec { Name = "eventid", KeyPath = "eventid", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.ProgramEvaluationResponsesStoreName,
                    PrimaryKey = new IndexSpec { Name = "programid", KeyPath = "programid", Auto = false }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.ProgramQuestionResponseStoreName,
                    PrimaryKey = new IndexSpec { Name = "id", KeyPath = "id", Auto = true }
                },
                new StoreSchema()
                {
                    Name = ConstantsHelper.MyProgramStorename,
                    PrimaryKey = new IndexSpec { Name = "programid", KeyPath = "programid", Auto = false }
                }
            };
            return storeSchemaList;
        }
    }
}
