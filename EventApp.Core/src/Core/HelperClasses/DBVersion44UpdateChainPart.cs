/*
 * Adds an integer IsCheckedIn column to AllEvents, so existing rows read 0; any exception, such as
 * the column already existing, is swallowed without output.
 */
using System;
using EventApp.Core.Model;
using SQLite;

namespace EventApp.Core.HelperClasses;

internal class DBVersion44UpdateChainPart : IDBVersionUpdateChainPart
{
    public void Execute(string dbPath)
    {
        // IsCheckedIn fix in 44.0 release
        using var database = new SQLiteConnection(dbPath);
        try
        {
            database.Query<AllEvents>("ALTER TABLE AllEvents ADD COLUMN IsCheckedIn INTEGER DEFAULT 0");
        }
        catch (Exception)
        {
            // ignored
        }        
    }
}
