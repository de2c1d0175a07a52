/*
 * Adds two UTC date columns to LiveStreaming, which are NULL in existing rows; failures only write
 * their message to the console.
 */
using System;
using EventApp.Core.Model;
using SQLite;

namespace EventApp.Core.HelperClasses;
internal class DBVersion41UpdateChainPart : IDBVersionUpdateChainPart
{
    public void Execute(string dbPath)
    {
        // liveStreaming Start-EndDate UTC Fix in 41.0 release
        using var database = new SQLiteConnection(dbPath);
        try
        {
            database.Query<LiveStreaming>("ALTER TABLE LiveStreaming ADD COLUMN LiveStreamingStartDateUtc DATETIME DEFAULT NULL");
            // Reached only if the first add succeeded, so a start column that already exists keeps
            // this column from being added.
            database.Query<LiveStreaming>("ALTER TABLE LiveStreaming ADD COLUMN LiveStreamingEndDateUtc DATETIME DEFAULT NULL");
        }
        catch (Exception exception)
        {
            Console.Write(exception.Message);
        }
    }
}
