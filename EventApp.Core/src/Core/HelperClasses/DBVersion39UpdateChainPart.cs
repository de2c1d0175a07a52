using System;
using EventApp.Models;
using RenleDex.Standard.Model;
using SQLite;

namespace EventApp.Core.HelperClasses;

/// <summary>
/// Version 39 step: adds the virtual meeting columns to CustomCategories and creates the virtual
/// meeting and VOD detail tables.
/// </summary>
internal class DBVersion39UpdateChainPart : IDBVersionUpdateChainPart
{
    public void Execute(string dbPath)
    {
        // BBB Support and VOD playback in 39.0 release
        using var database = new SQLiteConnection(dbPath);
        try
        {
            // The tables come first, so a column add that fails, for example on a column left by
            // a partly finished earlier run, does not keep them from being created.
            // add new table VirtualMeetingEventDetails
            database.CreateTable<InfoVirtualMeetingDetails>();

            // add new table VODEventDetails
            database.CreateTable<InfoVODDetails>();

            // add new column Virtual-Meeting Type
            database.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingType TEXT");

            // add new column Virtual-Meeting Link
            database.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingLink TEXT");

            // add new column Virtual-Meeting Code
            database.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingCode TEXT");

            // add new column Base Url for Virtual-Meeting
            database.Query<CustomCategories>(
                "ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingAdminBaseUrl TEXT");
        }
        catch (Exception exception)
        {
            Console.Write(exception.Message);
        }
    }
}
