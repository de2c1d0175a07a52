/*
 * Adds three columns to Dialogue and then sets NotificationDatetime in every Utility row to one
 * fixed value; any exception writes its message to the console and skips the remaining steps.
 */
using System;
using EventApp.Models;
using SQLite;

namespace EventApp.Core.HelperClasses;

internal class DBVersion42UpdateChainPart : IDBVersionUpdateChainPart
{
    public void Execute(string dbPath)
    {
        // PublishedUTCDate Fix in 42.0 release
        using var database = new SQLiteConnection(dbPath);
        try
        {
            // Existing rows take the default value given here.
            database.Query<Dialogue>("ALTER TABLE Dialogue ADD COLUMN PublishedUTCDate DATETIME DEFAULT 20000101");
            database.Query<Dialogue>("ALTER TABLE Dialogue ADD COLUMN ShowCorrectFeedbackToClients INTEGER DEFAULT 0");
            database.Query<Dialogue>("ALTER TABLE Dialogue ADD COLUMN NotificationCorrectOption TEXT");
            database.Execute("UPDATE Utility SET NotificationDatetime = 20000101");
        }
        catch (Exception exception)
        {
            Console.Write(exception.Message);
        }
    }
}
