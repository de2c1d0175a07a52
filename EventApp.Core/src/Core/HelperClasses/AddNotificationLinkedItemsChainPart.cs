/*
 * Opens the database at the given path and creates the NotificationLinkedItems table; any
 * exception is passed to Print and not rethrown to the caller.
 */
using System;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using SQLite;

namespace EventApp.Core.HelperClasses;

internal class AddNotificationLinkedItemsChainPart: IDBVersionUpdateChainPart
{
    public void Execute(string dbPath)
    {
        using var database = new SQLiteConnection(dbPath);
        try
        {
            database.CreateTable<NotificationLinkedItems>();
        }
        catch (Exception exception)
        {
            exception.Print();
        }
    }
}
