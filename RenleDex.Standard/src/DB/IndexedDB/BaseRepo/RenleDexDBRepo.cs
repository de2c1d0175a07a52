/*
 * Wraps a browser IndexedDB database as a repository, sending every read and write through one
 * static IndexedDBManager. The first configured instance builds that manager from a
 * MigrationOperation for its DBVersion. CreateDatabase runs pending migrations found by
 * reflection, then replaces the manager. Write methods wrap each entity in a StoreRecord tagged
 * with its store name and pass it to the manager. Queries either use a store index or load a whole
 * store and filter it in memory. Because the manager is static, replacing it in CreateDatabase
 * changes it for every instance.
 */
using RenleDex.Standard.BaseRepo;
using RenleDex.Standard.DB.IndexedDB.Migrations;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using TG.Blazor.IndexedDB;

namespace RenleDex.Standard.DB.IndexedDB.BaseRepo
{
    /// <summary>
    /// Base repository over a single IndexedDBManager shared by all instances through a static
    /// property.
    /// </summary>
    public class RenleDexDBRepo : IRenleDexDBRepo, IDisposable
    {
        /// <summary>
        /// Stays null when the constructor receives an empty AppCode, because assignment happens
        /// only inside the AppCode check.
        /// </summary>
        public IJSRuntime jsRuntime;
        /// <summary>
        /// Static, so every client reads and writes through whichever manager was set last,
        /// including the one set by CreateDatabase.
        /// </summary>
        public static IndexedDBManager DbManager { get; set; }
        /// <summary>
        /// CreateDatabase passes this to every migration constructor, so it must be set before
        /// migrations run. It also stays null for an empty AppCode.
        /// </summary>
        public DBManagerParams DBParams { get; set; }

        public RenleDexDBRepo(DBManagerParams dbParams)
        {
            // A null or empty AppCode leaves the instance without params, runtime or manager. A
            // null dbParams throws here because AppCode is read first.
            if (!string.IsNullOrEmpty(dbParams.AppCode))
            {
                DBParams = dbParams;
                jsRuntime = dbParams.JSRuntime;
                // Only the first configured instance builds the manager. Later instances reuse it
                // even when their DBVersion differs.
                if (DbManager == null)
                {
                    Standard.BaseRepo.MigrationOperation migrationOperation = new Standard.BaseRepo.MigrationOperation(DBParams);
                    DbManager = migrationOperation.GetLatestIndexedDbManager(DBParams, dbParams.DBVersion);
                }
            }
        }

        /// <summary>
        /// Runs every migration above presentVersion in ascending version order and returns the
        /// resulting version. With none pending it returns presentVersion unchanged.
        /// </summary>
        public async Task<int> CreateDatabase(int presentVersion)
        {
            // Migrations are found by reflection in assemblies whose name contains the namespace
            // prefix. A new migration class needs no registration.
            var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.Contains("RenleDex.Standard")).SelectMany(
                s => s.GetTypes().Where(t => typeof(MigrationOperation).IsAssignableFrom(t) && !t.IsInterface)
                );

            // Each type needs a constructor taking DBManagerParams, or Activator throws.
            var migrations = types.Select(hub => (MigrationOperation)Activator.CreateInstance(hub, DBParams)).Where(nHub => nHub != null && nHub.DBVersion > presentVersion).OrderBy(a => a.DBVersion);

            // For example, with presentVersion 2 and migrations for versions 1, 3 and 4, only 3
            // and then 4 run, and the method returns 4.
            foreach (MigrationOperation MigrationOperation in migrations)
            {
                // Migrations run one after another because each one extends the schema left by the
                // previous one.
                await MigrationOperation.DoMigrations();
            }

            if (migrations?.Any() ?? false)
            {
                // The query is lazy, so LastOrDefault builds new migration instances. Only their
                // DBVersion is read here.
                DbManager = migrations.LastOrDefault().GetLatestIndexedDbManager(DBParams, migrations.LastOrDefault().DBVersion);
                return (migrations.LastOrDefault().DBVersion);
            }
            else
            {
                // When nothing is pending, a base MigrationOperation still rebuilds the manager
                // for presentVersion. Each call therefore replaces DbManager either way.
                MigrationOperation MigrationOperation = new MigrationOperation(DBParams);
                DbManager = MigrationOperation.GetLatestIndexedDbManager(DBParams, presentVersion);
                return (presentVersion);
            }
        }

        public IndexedDBManager GetIndexedDbManager()
        {
            return DbManager;
        }

        #region Methods
        public void ForceAlert(string message)
        {
            // Opens the browser's confirm dialog through JS interop. The returned task is not
            // awaited, so this method returns before the user answers.
            jsRuntime.InvokeAsync<string>("confirm", message);
        }
        public void AddRecord<T>(T record, string storeName = "")
        {
            // The manager takes a StoreRecord, which pairs the entity with the name of the store
            // it goes into.
            StoreRecord<T> newRecord = new StoreRecord<T>
            {
                Storename = storeName,
                Data = record
            };
            DbManager.AddRecord(newRecord);
        }


        public void DeleteRecords<T>(string storename = "")
        {
            // Clears every record in the named store. The type parameter plays no part in choosing
            // the store.
            DbManager.ClearStore(storename);
        }

        public void DeleteRecordsByIds<T>(List<int> ids, string storeName = "")
        {
            // Deletes one primary key per manager call, in list order. An empty list deletes
            // nothing.
            foreach (int id in ids)
            {
                DbManager.DeleteRecord(storeName, id);
            }
        }

        public void DisposeClient()
        {

        }

        public async Task<List<T>> GetRecordsByIndex<T>(string storename, string indexName, string queryValue) where T : new()
        {
            // The query value is typed as string, so it is compared with the index's keys as a
            // string.
            var test = new StoreIndexQuery<string>
            {
                Storename = storename,
                IndexName = indexName,
                QueryValue = queryValue
            };
            // The manager's result is materialised into a new List with ToList.
            return (await DbManager.GetAllRecordsByIndex<string, T>(test)).ToList();
        }

        /// <summary>
        /// TInput lets callers query indexes whose keys are not strings. The manager's task is
        /// returned directly instead of being awaited here.
        /// </summary>
        public Task<T> GetRecordByIndex<TInput, T>(string storename, string indexName, TInput queryValue) where T : new()
        {
            var txt = new StoreIndexQuery<TInput>
            {
                Storename = storename,
                IndexName = indexName,
                QueryValue = queryValue
            };
            return DbManager.GetRecordByIndex<TInput, T>(txt);
        }

        public async Task<T> GetRecordById<T>(int id, string storename = "") where T : new()
        {
            // The id is used as the store's primary key, typed as int.
            return await DbManager.GetRecordById<int, T>(storename, id);
        }

        /// <summary>
        /// The whole store is loaded and filtered in memory, so the cost grows with store size, not
        /// with the number of matches.
        /// </summary>
        public async Task<List<T>> GetRecords<T>(Expression<Func<T, bool>> predicate, string storename = "") where T : new()
        {
            // Compiling turns the expression tree into a delegate, which then runs against each
            // loaded record. The predicate never reaches IndexedDB as a query.
            Func<T, bool> func = predicate.Compile();
            return (await DbManager.GetRecords<T>(storename)).Where(func).ToList();
        }

        public async Task<List<T>> GetRecords<T>(string storename = "") where T : new()
        {
            {
                // Returns the manager's list unfiltered.
                return await DbManager.GetRecords<T>(storename);
            }
        }

        public List<T> GetRecordsWithChildren<T>(Expression<Func<T, bool>> predicate, string storename = "") where T : new()
        {
            return null;
        }

        public void InsertOrReplaceAllRecordsWithChildren<T>(List<T> records, string storeName = "")
        {
            // Each record goes through the manager's UpdateRecord as its own call, in list order.
            // An empty list makes no calls.
            foreach (T record in records)
            {
                StoreRecord<T> record1 = new StoreRecord<T>
                {
                    Storename = storeName,
                    Data = record
                };
                DbManager.UpdateRecord(record1);
            }
        }

        public void InsertOrReplaceRecordWithChildren<T>(T record, string storeName = "")
        {
            StoreRecord<T> record1 = new StoreRecord<T>
            {
                Storename = storeName,
                Data = record
            };
            // Uses the same UpdateRecord path as the list version, for one record.
            DbManager.UpdateRecord(record1); 
        }
       

        /// <summary>
        /// Failures are logged and swallowed, so callers never see an error from an update.
        /// </summary>
        public void UpdateRecord<T>(T records, string storeName = "")
        {
            try
            {
                StoreRecord<T> record1 = new StoreRecord<T>
                {
                    Storename = storeName,
                    Data = records
                };
                DbManager.UpdateRecord(record1);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception Occured in UpdateRecord in RenleDexDBRepo " + ex.Message);
            }
        }

        public void Dispose()
        {
        }

        private void OnIndexedDbNotification(object sender, IndexedDBNotificationArgs args)
        {
        }
        #endregion

        #region methodsnotused
        /// <summary>
        /// Removes one record by primary key from the named store, through the same manager call
        /// that DeleteRecordsByIds repeats per id.
        /// </summary>
        public void DeleteRecordById<T>(int id, string storename = "")
        {
            DbManager.DeleteRecord(storename, id);
        }
        public void AddRecords<T>(IEnumerable<T> records, string storeName = "")
        {
            
        }
        public void DeleteRecordsWithChildren<T>(IEnumerable<T> objectsList, string storename = "")
        {

        }

        public void DeleteRecordsWithChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            
        }

        public void DeleteRecord<T>(T record)
        {
            
        }

        public List<T> GetRecordsWithOutChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            return null;
        }

        public void DeleteRecordsWithoutChildren<T>(Expression<Func<T, bool>> predicate = null) where T : new()
        {
            
        }

        public int DeleteRecord<T>(Expression<Func<T, bool>> predicate = null) where T : new()
        {
            int rowsDeleted = 0;
            return rowsDeleted;
        }

        public T GetRecord<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            return default(T);
        }

        public T GetRecordWithoutChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            return default(T);
        }

        public int GetRecordsCount<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            int count = 0;
            return count;
        }
        #endregion
    }
}
