/*
 * Creates the NotificationLinkedItems and CustomMenuItemTranslations tables, then resets
 * NotificationDatetime to DateTime.MinValue in every RequestedTimeUtility row and writes the rows
 * back.
 */
using System;
using System.Linq;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using SQLite;

namespace EventApp.Core.HelperClasses;

internal class DBVersion46UpdateChainPart : IDBVersionUpdateChainPart
{
    public void Execute(string dbPath)
    {
        // Update Table Notification and Dialogue Here for the 46.0 release
        using var database = new SQLiteConnection(dbPath);
        try
        {
            // If either table creation throws, the reset below is skipped and the exception goes
            // to Print.
            database.CreateTable<NotificationLinkedItems>();
            database.CreateTable<CustomMenuItemTranslations>();

            var dialogueUtility = database.Table<RequestedTimeUtility>().ToList();

            if (dialogueUtility != null && dialogueUtility.Any())
            {
                foreach (var dialogue in dialogueUtility)
                {
                    dialogue.NotificationDatetime = DateTime.MinValue;
                }

                // Runs only when at least one row was read; an empty table leaves nothing to
                // write.
                database.UpdateAll(dialogueUtility);
            }
        }
        catch (Exception exception)
        {
            exception.Print();
        }
    }
}
