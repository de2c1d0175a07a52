using System.Collections.Generic;
using System.Linq;
using EventApp.Core.Model;
using SQLite;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Shared connection to the current event's database file (DBFactory.DbPath) for the queued
    /// usage data and the user state rows.
    /// </summary>
    public class SQLClient
    {
        private static SQLClient Instance;
        private readonly SQLiteConnection conn;

        private SQLClient()
        {
            conn = new SQLiteConnection(DBFactory.DbPath);
            conn.CreateTable<UsageData>();
            conn.CreateTable<UserStateStore>();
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
