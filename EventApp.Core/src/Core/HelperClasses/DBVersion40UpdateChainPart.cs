/*
 * Drops column FrPNameDen from ChatMessage in the database at the given path; if that fails, as
 * when the column is already gone, the message goes to the console.
 */
using System;
using EventApp.Models;
using SQLite;

namespace EventApp.Core.HelperClasses;

internal class DBVersion40UpdateChainPart : IDBVersionUpdateChainPart
{
    public void Execute(string dbPath)
    {
        // ChatMessage remove column FrPNameDen in 40.1 release
        using var database = new SQLiteConnection(dbPath);
        try
        {
            database.Query<CustomCategories>("ALTER TABLE ChatMessage DROP COLUMN FrPNameDen;");
        }
        catch (Exception exception)
        {
            Console.Write(exception.Message);
        }
    }
}
