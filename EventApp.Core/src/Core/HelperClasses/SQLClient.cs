using System.Collections.Generic;
using System.Linq;
using EventApp.Core.Model;
using EventApp.Models;
using RenleDex.Standard.DB;
using SQLite;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Shared connection to the current event's database file (DBFactory.DbPath) for the queued
    /// usage data and the user state rows.
    /// </summary>
    public partial class SQLClient
    {
        private static SQLClient Instance;
        private readonly SQLiteConnection conn;

        private SQLClient()
        {
            conn = new SQLiteConnection(DBFactory.DbPath);
            conn.CreateTable<UsageData>();
            conn.CreateTable<UserStateStore>();
            conn.CreateTable<Brand>();
            conn.CreateTable<BrandOptions>();
            conn.CreateTable<Utility>();
        }

        private static int CurrentEventId()
        {
            return SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
        }

        /// <summary>
        /// The current app's information record, or null before it was fetched.
        /// </summary>
        public RenleDex.Standard.Model.ApplicationInformation GetApplicationInformation()
        {
            int appId = SecureStorageWrapper.GetCurrentAppId().Result;
            return RenleDexSQLClient.GetInstance(DBFactory.DBManagerParams).GetRecordById<RenleDex.Standard.Model.ApplicationInformation>(appId).Result;
        }

        /// <summary>
        /// The start page items of the current event.
        /// </summary>
        public List<Brand> GetBrandList()
        {
            int eventId = CurrentEventId();
            lock (conn)
            {
                return conn.Table<Brand>().Where(x => x.eventId == eventId).OrderBy(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// The current event's start page item with this brand id, or null.
        /// </summary>
        public Brand GetItemFromBrandList(int brandId)
        {
            int eventId = CurrentEventId();
            lock (conn)
            {
                return conn.Table<Brand>().Where(x => x.eventId == eventId && x.brandId == brandId).FirstOrDefault();
            }
        }

        /// <summary>
        /// The choices of the item, in the server's order.
        /// </summary>
        public List<BrandOptions> GetBrandOptionItem(int brandId)
        {
            lock (conn)
            {
                return conn.Table<BrandOptions>().Where(x => x.brandId == brandId).OrderBy(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// Keeps the text answer typed for the current event's item (not yet sent, or "" once sent).
        /// </summary>
        public void IsTextAnswerBrand(int brandId, string answer)
        {
            int eventId = CurrentEventId();
            lock (conn)
            {
                conn.Execute("UPDATE Brand SET TextAnswer = ? WHERE eventId = ? AND brandId = ?", answer, eventId, brandId);
            }
        }

        /// <summary>
        /// Marks this choice of the item as the picked one and every other choice as not picked.
        /// </summary>
        public void IsSelectedSingleBrandOption(int brandId, int subBrandId)
        {
            lock (conn)
            {
                conn.Execute("UPDATE BrandOptions SET IsSelected = CASE WHEN subBrandId = ? THEN 1 ELSE 0 END WHERE brandId = ?", subBrandId, brandId);
            }
        }

        /// <summary>
        /// Marks one choice of the item as picked (1) or not (0); the others stay as they are.
        /// </summary>
        public void IsSelectedMultipleBrandOption(int brandId, int subBrandId, int isSelected)
        {
            lock (conn)
            {
                conn.Execute("UPDATE BrandOptions SET IsSelected = ? WHERE brandId = ? AND subBrandId = ?", isSelected, brandId, subBrandId);
            }
        }

        /// <summary>
        /// Replaces the event's start page items and their choices with those just fetched.
        /// </summary>
        internal void SaveBrandList(int eventId, List<Brand> brands, List<BrandOptions> options)
        {
            lock (conn)
            {
                // Read before the transaction, so it starts with a write: a transaction that reads
                // first can't wait for another connection's write and fails with "database is locked".
                var old = conn.Table<Brand>().Where(x => x.eventId == eventId).Select(x => x.brandId).ToList();
                conn.RunInTransaction(() =>
                {
                    conn.Execute("DELETE FROM Brand WHERE eventId = ?", eventId);
                    foreach (var id in old.Concat(options.Select(x => x.brandId)).Distinct())
                    {
                        conn.Execute("DELETE FROM BrandOptions WHERE brandId = ?", id);
                    }
                    conn.InsertAll(brands);
                    conn.InsertAll(options);
                });
            }
        }

        /// <summary>
        /// Removes every start page item and choice (all events).
        /// </summary>
        public void deleteAllBrand()
        {
            lock (conn)
            {
                conn.DeleteAll<BrandOptions>();
                conn.DeleteAll<Brand>();
            }
        }

        /// <summary>
        /// The sync times of the current event (none before its first fetch).
        /// </summary>
        public List<Utility> GetUtility()
        {
            int eventId = CurrentEventId();
            lock (conn)
            {
                return conn.Table<Utility>().Where(x => x.eventId == eventId).ToList();
            }
        }

        /// <summary>
        /// The sync times of the given event (none before its first fetch).
        /// </summary>
        public List<Utility> GetUtility(int eventId)
        {
            lock (conn)
            {
                return conn.Table<Utility>().Where(x => x.eventId == eventId).ToList();
            }
        }

        /// <summary>
        /// Stores an event's sync times, replacing the ones kept.
        /// </summary>
        public void SaveUtility(Utility utility)
        {
            lock (conn)
            {
                conn.InsertOrReplace(utility);
            }
        }

        /// <summary>
        /// Records when the current event's start page items were fetched.
        /// </summary>
        public void UpdateBrandDatetime(DateTime time)
        {
            int eventId = CurrentEventId();
            lock (conn)
            {
                var row = conn.Find<Utility>(eventId) ?? new Utility { eventId = eventId };
                row.BrandDatetime = time;
                conn.InsertOrReplace(row);
            }
        }

        /// <summary>
        /// Opens the connection on first use; after DisposeSQLClient the next call opens a new one,
        /// on the file name current at that time.
        /// </summary>
        public static SQLClient getInstance()
        {
            if (Instance == null)
            {
                Instance = new SQLClient();
            }
            return Instance;
        }

        /// <summary>
        /// Drops the shared instance; with closeConnection the open connection is closed too, as
        /// needed before its file is moved or deleted.
        /// </summary>
        public static void DisposeSQLClient(bool closeConnection = false)
        {
            var instance = Instance;
            Instance = null;
            if (closeConnection && instance != null)
            {
                lock (instance.conn)
                {
                    instance.conn.Close();
                }
            }
        }

        /// <summary>
        /// Closes the shared connection and deletes the app's database file.
        /// </summary>
        public void DeleteDatabaseFile(string appId)
        {
            DisposeSQLClient(true);
            DBFactory.DeleteDatabaseFile(appId);
        }

        /// <summary>
        /// The oldest fifty queued rows with their ids, or null when nothing is queued.
        /// </summary>
        internal UsageDataContainer Fetch50UsageData()
        {
            lock (conn)
            {
                var rows = conn.Table<UsageData>().OrderBy(x => x.Id).Take(50).ToList();
                if (rows.Count == 0)
                    return null;
                return new UsageDataContainer { UsageData = rows.ToArray(), Ids = rows.Select(x => x.Id).ToArray() };
            }
        }

        internal void RemoveUsageData(IEnumerable<int> ids)
        {
            lock (conn)
            {
                conn.RunInTransaction(() =>
                {
                    foreach (var id in ids)
                        conn.Delete<UsageData>(id);
                });
            }
        }

        internal void SaveUsageData(UsageData usageData)
        {
            lock (conn)
            {
                conn.Insert(usageData);
            }
        }

        /// <summary>
        /// The stored state of the event, or null when none was saved.
        /// </summary>
        public UserStateStore getUserStateStore(int eventId)
        {
            lock (conn)
            {
                return conn.Find<UserStateStore>(eventId);
            }
        }

        public void SetUserStateStore(UserStateStore userStateStore)
        {
            lock (conn)
            {
                conn.InsertOrReplace(userStateStore);
            }
        }
    }
}
