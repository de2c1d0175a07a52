/*
 * Sets NotificationDatetime to DateTime.MinValue in every RequestedTimeUtility row of the database
 * at the given path and writes all rows back in one UpdateAll call.
 */
using System;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using SQLite;

namespace EventApp.Core.HelperClasses;

internal class ResetDailogueDateTimeChainPart : IDBVersionUpdateChainPart
{
    public void Execute(string dbPath)
    {
        using var database = new SQLiteConnection(dbPath);
        try
        {
            var dialogueUtility = database.Table<RequestedTimeUtility>().ToList();

            if (dialogueUtility != null && dialogueUtility.Count > 0)
            {
                foreach (var dialogue in dialogueUtility)
                {
                    dialogue.NotificationDatetime = DateTime.MinValue;
                }

                database.UpdateAll(dialogueUtility);
            }
        }
        catch (Exception exception)
        {
            // A failure in reading or updating is passed to Print and not rethrown.
            exception.Print();
        }
    }
}
