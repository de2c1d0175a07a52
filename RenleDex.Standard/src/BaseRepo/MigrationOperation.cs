/*
 * Holds the state each numbered migration fills in: a DbStore named from the app code, the JS
 * runtime and the IndexedDBManager a migration opens. The constructor only names the store. A
 * subclass reports its DBVersion, and its DoMigrations sets that version, adds stores and opens
 * the database.
 */
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;
using TG.Blazor.IndexedDB;
using RenleDex.Standard.DB;

namespace RenleDex.Standard.BaseRepo
{
    /// <summary>
    /// Base for the numbered migrations. Each app code gets its own database, named "RenleDex-"
    /// plus the code.
    /// </summary>
    public class MigrationOperation
    {
        public DbStore DbStore;
        public IndexedDBManager DbManager;
        public IJSRuntime JsRuntime;

        public virtual int DBVersion { get; }

        public static string DbConnectionPrefix { get { return "RenleDex-"; } }



        public virtual async Task DoMigrations() { }

        /// <summary>
        /// Replaces JsRuntime and DbStore with a fresh store at the given version and no stores,
        /// and returns a manager for it without assigning DbManager.
        /// </summary>
        public IndexedDBManager GetLatestIndexedDbManager(DBManagerParams dbParams, int DbVersion)
        {
            JsRuntime = dbParams.JSRuntime;
            DbStore = new DbStore()
            {
                DbName = DbConnectionPrefix + dbParams.AppCode,
                Version = DbVersion
            };
            
            return new IndexedDBManager(DbStore, JsRuntime);
        }
        public MigrationOperation(DBManagerParams dbParams)
        {
            JsRuntime = dbParams.JSRuntime;
            DbStore = new DbStore()
            {
                DbName = DbConnectionPrefix + dbParams.AppCode
            };
        }

        /// <summary>
        /// Needs DbManager set first, as a migration's DoMigrations does, because the message
        /// includes DbManager.CurrentVersion.
        /// </summary>
        public void ConsoleOperation(string message)
        {
            System.Console.WriteLine("DB-{" + DbStore.DbName + "-" + DbManager.CurrentVersion.ToString() + "}" + message);
        }
    }
}
