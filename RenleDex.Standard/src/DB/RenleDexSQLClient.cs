/*
 * Wraps one process-wide sqlite-net connection with generic get, add, update and delete helpers
 * built on SQLiteNetExtensions, which the feature clients extend. The connection is a static field
 * shared by this class and every subclass. Each GetInstance creates an instance when either it or
 * the connection is null, and the constructor opens a connection only if none is open. Every
 * operation locks on the connection object so calls run one at a time, and the static Dispose
 * takes the same lock before closing it. Most reads load related children recursively, while the
 * WithoutChildren variants read plain table rows.
 */
using RenleDex.Standard.DB;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLiteNetExtensions;
using SQLite;
using RenleDex.Standard.HelperClasses;

namespace RenleDex.Standard.DB
{
    /// <summary>
    /// This class is used to manage all CRUD operations and any SQLite operation which we want to run.
    /// A global instance of this class should be reused in all the app unless and until we need to dispose the database 
    /// </summary>
    public class RenleDexSQLClient : IRenleDexDBRepo
    {
        /// <summary>
        /// This field is shared by every subclass because it is static here. It is null before the
        /// first construction, after a failed open and after Dispose. Locking on null throws, so a
        /// fresh GetInstance call is needed before any use after Dispose.
        /// </summary>
        protected static SQLiteConnection conn;
        /// <summary>
        /// Only this base class uses this field; each subclass keeps its own static instance.
        /// </summary>
        private static RenleDexSQLClient Instance;

        public static RenleDexSQLClient GetInstance(DBManagerParams dbParams)
        {
            if (Instance == null || conn == null)
            {
                Instance = new RenleDexSQLClient(dbParams);
            }
            return Instance;
        }
        private protected RenleDexSQLClient(DBManagerParams dbParams)
        {
            try
            {
                // Later constructions, including those of subclasses, reuse the open connection
                // instead of opening another.
                if (conn == null)
                {
                    // Convert.ToInt32 throws on a non-numeric AppCode. The catch below logs it,
                    // and conn stays null.
                    DBFactory.CurrentAppId = Convert.ToInt32(dbParams.AppCode);
                    // Create makes the database file when it is missing, and FullMutex opens
                    // SQLite in serialized mode. The trailing true stores DateTime values as
                    // ticks.
                    conn = new SQLiteConnection(DBFactory.GetDBPath(dbParams.operatingSystem),
                                    SQLiteOpenFlags.ReadWrite |
                                    SQLiteOpenFlags.Create |
                                    SQLiteOpenFlags.FullMutex, true);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, so GetInstance still returns an instance whose
                // connection is null, and the next GetInstance call tries again.
                Console.WriteLine("An Exception occured in RenleDexSQLClient " + e.Message);
                Console.WriteLine("Stack Trace: " + e.StackTrace);
            }
        }
        #region GetModule

        public async Task<List<T>> GetRecords<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            lock (conn)
            {
                // The recursive flag loads children of children as well. A null predicate returns
                // every row.
                return conn.GetAllWithChildren<T>(predicate, true);
            }
        }
        public List<T> GetRecordsWithChildren<T>(Expression<Func<T, bool>> predicate, string storename = "") where T : new()
        {
            lock (conn)
            {
                return conn.GetAllWithChildren<T>(predicate, true);

            }
        }
        public async Task<List<T>> GetRecords<T>(string storename = "") where T : new()
        {
            lock (conn)
            {
                // Only table rows come back here; relationships are not loaded.
                return conn.Table<T>().ToList();
            }
        }
        public async Task<T> GetRecordById<T>(int id, string storename = "") where T : new()
        {
            try
            {
                lock (conn)
                {
                    // Any failure is logged and turned into default(T), which is null for
                    // reference types.
                    return conn.FindWithChildren<T>(id, true);
                }
            }
            catch (Exception e)
            {
                e.PrintWithDetails();
                return default(T);
            }
        }

        public Task<List<T>> GetRecordsByIndex<T>(string storename, string indexName, string queryValue) where T : new()
        {
            return null;
        }
        public async Task<T> GetRecordByIndex<TInput, T>(string storename, string indexName, TInput queryValue) where T : new()
        {
            lock (conn)
            {
                // Both identifiers are quoted and the value is bound as the ? parameter. The first
                // matching row is returned, or default when none matches.
                return conn.FindWithQuery<T>("select * from " + QuoteIdentifier(storename) + " where " + QuoteIdentifier(indexName) + " = ?", queryValue);
            }
        }
        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in double quotes and doubles any quote inside it, so my"t becomes
            // "my""t". A null name becomes an empty quoted identifier.
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
        #endregion
        #region AddModule
        /// <summary>
        /// Adds a new record. If the record already exists, an exception is raised
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="record"></param>
        /// <param name="storeName"></param>
        public void AddRecord<T>(T record, string storeName = "")
        {
            lock (conn)
            {
                // The recursive flag inserts related child objects along with the record.
                conn.InsertWithChildren(record, true);
                return;
            }
        }

        /// <summary>
        /// Adds records to the store specified. If the records already exist, an exception is raised
        /// </summary>
        public void AddRecords<T>(IEnumerable<T> records, string storeName = "")
        {
            lock (conn)
            {
                conn.InsertAllWithChildren(records, true);
                return;
            }
        }
        #endregion
        #region UpdateModule
        public void InsertOrReplaceAllRecordsWithChildren<T>(List<T> records, string storeName = "")
        {
            lock (conn)
            {
                // Rows whose keys already exist are overwritten instead of raising, and children
                // are written recursively.
                conn.InsertOrReplaceAllWithChildren(records, true);
                return;
            }
        }
        public void InsertOrReplaceRecordWithChildren<T>(T record, string storeName = "")
        {
            lock (conn)
            {
                conn.InsertOrReplaceWithChildren(record, true);
                return;
            }

        }
        #endregion
        #region DeleteModule

        public void DeleteRecords<T>(string storename = "")
        {
            lock (conn)
            {
                // This empties the whole table for T without touching related tables.
                conn.DeleteAll<T>();
            }
        }

        public void DeleteRecordsWithChildren<T>(IEnumerable<T> objectsList, string storename = "")
        {
            lock (conn)
            {
                conn.DeleteAll(objectsList, true);
            }
        }
        public void DeleteRecordsWithChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            lock (conn)
            {
                // The matches are loaded with children and then passed to the list overload. The
                // nested lock works because Monitor locks are reentrant on the same thread. An
                // empty match deletes nothing, and a null predicate deletes every row.
                var items = conn.GetAllWithChildren<T>(predicate, true);
                if (items != null && items.Any())
                {
                    DeleteRecordsWithChildren<T>(items);
                }
                return;
            }
        }
        public void DeleteRecordsWithoutChildren<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            lock (conn)
            {
                // This runs one DELETE on the table, and related child rows are not visited.
                conn.Table<T>().Delete(predicate);
            }
        }
        public void DeleteRecordsByIds<T>(List<int> id, string storename = "")
        {
            lock (conn)
            {
                try
                {
                    // The ids are boxed to object for the extension call. Any failure is logged
                    // and swallowed, so the caller gets no signal.
                    conn.DeleteAllIds<T>(id.Cast<Object>());
                    return;
                }
                catch (Exception ex)
                {
                    ex.PrintWithDetails();
                    return;
                }
            }
        }
        public void DeleteRecordById<T>(int id, string storename = "")
        {
            lock (conn)
            {
                conn.Delete<T>(id);
                return;
            }
        }
        public int DeleteRecord<T>(Expression<Func<T, bool>> predicate = null) where T : new()
        {
            lock (conn)
            {
                // GetRecord takes the same lock again on this thread. Only the first match is
                // deleted, and the row count from Delete is returned, or 0 when nothing matched.
                var record = GetRecord<T>(predicate);
                if (record != null)
                {
                    return conn.Delete(record);

                }
                return 0;
            }
        }
        public void DeleteRecord<T>(T record)
        {
            lock (conn)
            {
                conn.Delete(record, true);
                return;
            }
        }
        #endregion
        #region UpdateModule
        public void UpdateRecord<T>(T record, string storename = "")
        {
            lock (conn)
            {
                // The record's row and its relationship links are updated through the extension
                // method.
                conn.UpdateWithChildren(record);
                return;
            }
        }
        #endregion
        public void DisposeClient()
        {
        }

        /// <summary>
        /// This closes the shared connection for every client, once a call under way on it is done
        /// (closing under it crashes the process); the next GetInstance call on any client opens a
        /// new one.
        /// </summary>
        public static void Dispose()
        {
            // Taking a local copy makes the lock and Dispose act on the same object even though
            // conn is cleared afterwards.
            var old = conn;
            if (old != null)
            {
                lock (old)
                {
                    old.Dispose();
                }
            }
            // Clearing conn makes the next GetInstance call on any client construct a new instance
            // and reopen the database.
            conn = null;
            Instance = null;
        }
        public T GetRecord<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            lock (conn)
            {
                try
                {
                    // Every match is loaded with its children and only the first is kept. Errors
                    // are logged and give default(T).
                    return conn.GetAllWithChildren<T>(predicate, true).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    ex.PrintWithDetails();
                    return default(T);
                }
            }
        }
        /// <summary>
        /// Get first item from object without related child. This method ignores child.
        /// </summary>
        /// <returns>The record without child.</returns>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        /// <param name="predicate">Predicate.</param>
        /// <param name="storename">Storename.</param>
        public T GetRecordWithoutChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            lock (conn)
            {
                if (predicate == null)
                {
                    return conn.Table<T>().FirstOrDefault();
                }
                return conn.Table<T>().FirstOrDefault(predicate);
            }
        }
        public List<T> GetRecordsWithOutChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            lock (conn)
            {
                if (predicate == null)
                {
                    return conn.Table<T>().ToList();
                }
                return conn.Table<T>().Where(predicate).ToList();
            }
        }
        public int GetRecordsCount<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new()
        {
            lock (conn)
            {
                // With no predicate the whole table is counted; otherwise only the matching rows
                // are counted.
                if (predicate == null)
                    return conn.Table<T>().Count();
                return conn.Table<T>().Count(predicate);
            }
        }
    }
}
