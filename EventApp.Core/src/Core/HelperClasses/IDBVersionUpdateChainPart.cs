/*
 * Contract for one step of a database version update, run against the database file path.
 */
namespace EventApp.Core.HelperClasses
{
    interface IDBVersionUpdateChainPart
    {
        void Execute(string dbPath);
    }
}
