/*
 * Runs schema and data upgrade steps against the SQLite database at dbPath, one class per database
 * version number, each implementing IDBVersionUpdateChainPart through a single Execute method.
 * Each step opens its own SQLiteConnection, which the using declaration disposes when Execute
 * returns. The steps add columns with ALTER TABLE, create or drop tables through sqlite-net,
 * delete rows, and set Utility datetime columns to the fixed value 20000101. Steps 18 to 38 wrap
 * their work in a try/catch that swallows or prints errors, while steps 2 to 17 let exceptions
 * propagate to the caller. Apart from the database file, only steps 32 and 33 touch shared state:
 * secure storage, the state management service and Utils.SyncStateWithStateManagement.
 */
using SQLite;

using EventApp.Core.Model;
using EventApp.Models;
using ChatMessage = RenleDex.Standard.Model.ChatMessage;
using ChatParticipant = RenleDex.Standard.Model.ChatParticipant;
using RecentActivityCount = RenleDex.Standard.Model.RecentActivityCount;
using ProgramQuestionResponse = EventApp.Core.Model.ProgramQuestionResponse;
using Microsoft.Maui.Networking;

using RenleDex.Standard.HelperClasses;

using UserStateManagement.Standard.Model;
using UserStateManagement.Standard.Interfaces;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Adds two TEXT columns to CustomCategories that default to an empty string for existing rows,
    /// then resets Utility.customCategoryDatetime.
    /// </summary>
    internal class DBVersion38UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // Query<T> executes the statement and maps any returned rows to T. ALTER returns
                // no rows, so the type argument does not choose the table; the SQL names
                // CustomCategories. If this column already exists, SQLite raises a
                // duplicate-column error, the empty catch swallows it, and the two statements
                // below do not run.
                db.Query<ParticipantInfo>(@"ALTER TABLE CustomCategories ADD COLUMN LinkedParticipantsIds TEXT DEFAULT ''");
                db.Query<CustomCategories>(@"ALTER TABLE CustomCategories ADD COLUMN ParticipantGroups TEXT DEFAULT ''");
                // With no WHERE clause, every row of Utility receives the integer 20000101.
                db.Execute(@"UPDATE Utility SET customCategoryDatetime = 20000101");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion37UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // All five statements share one try, so a failure partway through leaves the
                // earlier columns added and skips the rest, including the ProgramDatetime reset.
                db.Query<ParticipantInfo>(@"ALTER TABLE ParticipantInfo ADD COLUMN ParticipantGroups TEXT DEFAULT ''");
                db.Query<Participants>(@"ALTER TABLE Participants ADD COLUMN ParticipantGroups TEXT DEFAULT ''");
                db.Query<Programs>(@"ALTER TABLE Programs ADD COLUMN ParticipantGroups TEXT DEFAULT ''");
                // TrackColor has no DEFAULT, so existing ProgramTrack rows read it as NULL.
                db.Query<ProgramTrack>(@"ALTER TABLE ProgramTrack ADD COLUMN TrackColor TEXT");

                db.Execute(@"UPDATE Utility SET ProgramDatetime = 20000101");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion36UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // sqlite-net CreateTable creates the table when it is absent and otherwise adds
                // only the columns the model has and the table lacks, so running it again is
                // harmless.
                db.CreateTable<VirtualMeetingEventDetails>();
                db.CreateTable<VODEventDetails>();
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion35UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                db.CreateTable<VirtualMeetingDetails>();
                db.CreateTable<VODDetails>();
                // UserHash has no DEFAULT, so existing participants read NULL; if the CreateTable
                // calls above throw, this column is not added.
                db.Query<ParticipantInfo>(@"ALTER TABLE ParticipantInfo ADD COLUMN UserHash TEXT");

            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion34UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // Removes every row from the chat message table but keeps the table itself. Unlike
                // the empty catches in the neighbouring steps, a failure here is written to the
                // console.
                db.DeleteAll<ChatMessage>();
            }
            catch (Exception e)
            {
                Console.WriteLine($"Exception occured in DBVersion34UpdateChainPart : {e}");
            }
        }
    }
    internal class DBVersion33UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // Chat rows are cleared before the app id lookup, so they are gone even when the
                // method returns early below.
                db.DeleteAll<ChatMessage>();
                var newGuid = Guid.NewGuid().ToString();
                // .Result blocks the calling thread until the secure storage task completes; a
                // failure inside the task surfaces as an AggregateException and is handled by the
                // catch.
                int? currentAppId = SecureStorageWrapper.GetCurrentAppId().Result;
                // This return leaves Execute entirely, so the SyncStateWithStateManagement
                // assignment after the try block is skipped. That assignment runs only when the
                // try completes or an exception is caught.
                if (currentAppId == null)
                    return;

                // Keys are scoped to the current app id through GetFormattedKey; LastKey is
                // cleared and ClientGuid receives the GUID generated above.
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(currentAppId.Value, "LastKey"), string.Empty);
                SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(currentAppId.Value, "ClientGuid"), newGuid);
            }
            catch (Exception ex)
            {
                ex.Print();
            }
            // Placed after the try/catch, so it also runs when clearing the chat rows or writing
            // to secure storage throws.
            Utils.SyncStateWithStateManagement = false;
        }
    }
    internal class DBVersion32UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // The UserStateStore table is created before any lookups, so it exists even when
                // one of the early returns below is taken.
                db.CreateTable<UserStateStore>();

                //sync user state that stored in the user state db to state management service of the new implementation
                int? currentAppId = SecureStorageWrapper.GetCurrentAppId().Result;
                // Each of the three lookups below ends the step early when its value is missing,
                // and in that case nothing is posted to the server.
                if (currentAppId == null)
                    return;

                int? currentEventId = SecureStorageWrapper.GetEventId(currentAppId.Value).Result;
                if (currentEventId == null)
                    return;

                var authToken = SecureStorageWrapper.Get(SecureStorageWrapper
                    .GetFormattedKey(currentAppId.Value, "AuthToken")).Result;

                if (string.IsNullOrEmpty(authToken))
                    return;

                // The post runs only with internet access and a positive event id. An id of 0 or
                // less, or no connectivity, skips it without any error.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet && !string.IsNullOrEmpty(authToken)
                    && currentEventId > 0)
                {
                    // A new StateManager is built just for this call, over a UserStateLocalDB and
                    // the URL from AppSettings.Current.
                    IUserStateManagement stateManagement = new UserStateManagement.Standard.Helpers.StateManager(
                        new StateManagerParams(new UserStateAPI.UserStateLocalDB(),
                            AppSettings.Current.StateManagementUrl, "YOUR_STATE_MANAGEMENT_APP_ID"));
                    // The return value of PostStateEntityToServer, if it has one, is not used.
                    stateManagement.PostStateEntityToServer(authToken, currentEventId.Value);
                }
            }
            catch (Exception e)
            {
                e.Print();
            }
        }
    }
    internal class DBVersion31UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // Existing ApplicationInfo rows get AppId 0.
                db.Query<ApplicationInfo>(@"ALTER TABLE ApplicationInfo ADD COLUMN AppId INTEGER DEFAULT 0");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion30UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // The four TEXT columns have no DEFAULT and read as NULL in existing programs,
                // while HideEndTimeDuration starts at 0.
                db.Query<Programs>(@"ALTER TABLE Programs ADD COLUMN VirtualMeetingType TEXT");
                db.Query<Programs>(@"ALTER TABLE Programs ADD COLUMN VirtualMeetingLink TEXT");
                db.Query<Programs>(@"ALTER TABLE Programs ADD COLUMN VirtualMeetingCode TEXT");
                db.Query<Programs>(@"ALTER TABLE Programs ADD COLUMN VirtualMeetingAdminBaseUrl TEXT");
                db.Query<Programs>(@"ALTER TABLE Programs ADD COLUMN HideEndTimeDuration INTEGER DEFAULT 0");
                // If any Programs ALTER above fails, this reset and the MenuEvents column below
                // are both skipped.
                db.Execute(@"UPDATE Utility SET ProgramDatetime = 20000101");

                // Existing menu events start with IsTicketScannable set to 0.
                db.Query<MenuEvents>(@"ALTER TABLE MenuEvents ADD COLUMN IsTicketScannable INTEGER DEFAULT 0");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion29UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // Both time zone columns have no default and read as NULL until they are written.
                db.Query<MenuEvents>(@"ALTER TABLE MenuEvents ADD COLUMN TimeZoneIanaName TEXT");
                db.Query<MenuEvents>(@"ALTER TABLE MenuEvents ADD COLUMN TimeZoneDotNetId TEXT");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion28UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // The table is created first, so it exists even if the NotificationOptions ALTER
                // below fails.
                db.CreateTable<ScaleStatementDimensions>();

                // Existing notification options get -1 here rather than 0.
                db.Query<NotificationOptions>(@"ALTER TABLE NotificationOptions ADD COLUMN GivenScaleValue INTEGER DEFAULT -1");
                // Runs after the column is added; a duplicate-column failure above skips it.
                db.Execute(@"UPDATE Utility SET NotificationDatetime = 20000101");

            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion27UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // CreateTable leaves an existing LiveStreaming table in place and adds only
                // missing columns.
                db.CreateTable<LiveStreaming>();
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion26UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // Both rank columns default to 0, and the NotificationDatetime reset runs only if
                // both ALTERs succeed.
                db.Query<NotificationOptions>(@"ALTER TABLE NotificationOptions ADD COLUMN NotificationItemInitialRank INTEGER DEFAULT 0");
                db.Query<NotificationOptions>(@"ALTER TABLE NotificationOptions ADD COLUMN NotificationItemGivenRank INTEGER DEFAULT 0");
                db.Execute(@"UPDATE Utility SET NotificationDatetime = 20000101");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion25UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // LogoUriDarkMode has no default, so existing rows read it as NULL.
                db.Query<ApplicationInfo>(@"ALTER TABLE ApplicationInfo ADD COLUMN LogoUriDarkMode TEXT");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion24UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // The three question tables are created before the Programs column that follows.
                db.CreateTable<ProgramQuestion>();
                db.CreateTable<ProgramQuestionOption>();
                db.CreateTable<ProgramQuestionResponse>();

                // PQIDs has no default, so existing programs read it as NULL; the ProgramDatetime
                // reset below shares the same try block.
                db.Query<Programs>(@"ALTER TABLE Programs ADD COLUMN PQIDs TEXT");
                db.Execute(@"UPDATE Utility SET ProgramDatetime = 20000101");
            }
            catch (Exception e)
            {
            }
        }
    }

    internal class DBVersion23UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // Existing custom categories start unpinned, with 0.
                db.Query<CustomCategories>(@"ALTER TABLE CustomCategories ADD COLUMN PinnedToMenu INTEGER DEFAULT 0");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion22UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // The gamification flag is added to three tables, each defaulting to 0.
                db.Query<ApplicationInfo>(@"ALTER TABLE ApplicationInfo ADD COLUMN EnableGamification INTEGER DEFAULT 0");
                db.Query<AllEvents>(@"ALTER TABLE AllEvents ADD COLUMN EnableGamification INTEGER DEFAULT 0");
                db.Query<MenuEvents>(@"ALTER TABLE MenuEvents ADD COLUMN EnableGamification INTEGER DEFAULT 0");

                // These DATETIME columns default to the integer 20000101, the same value that
                // later steps write into the Utility datetime columns.
                db.Query<AllEvents>(@"ALTER TABLE AllEvents ADD COLUMN GamificationLastModifiedDate DATETIME DEFAULT 20000101");
                db.Query<MenuEvents>(@"ALTER TABLE MenuEvents ADD COLUMN GamificationLastModifiedDate DATETIME DEFAULT 20000101");

                // Adds a GamificationDateTime column to Utility with the same 20000101 default.
                db.Query<Utility>(@"ALTER TABLE Utility ADD COLUMN GamificationDateTime DATETIME DEFAULT 20000101");

                // If any ALTER above fails, none of these five tables is created by this step.
                db.CreateTable<LeaderboardParticipant>();
                db.CreateTable<EventGamificationRule>();
                db.CreateTable<MyGamificationRank>();
                db.CreateTable<EventLeaderboard>();
                db.CreateTable<ParticipantGamificationPoint>();
            }
            catch (Exception e)
            {

            }
        }
    }
    internal class DBVersion21UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // The table is created before its Utility datetime column is added.
                db.CreateTable<MyInformation>();

                // Default 20000101 for the new Utility column.
                db.Query<Utility>(@"ALTER TABLE Utility ADD COLUMN MyInformationDateTime DATETIME DEFAULT 20000101");

                // Existing programs get IsManuallyAdded 0.
                db.Query<Programs>(@"ALTER TABLE Programs ADD COLUMN IsManuallyAdded INTEGER DEFAULT 0");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion20UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // Existing dialogues get IsAllowNoResponse 0.
                db.Query<Dialogue>(@"ALTER TABLE Dialogue ADD COLUMN IsAllowNoResponse INTEGER DEFAULT 0");

                // EnableAppRatingFeature defaults to 1, so existing ApplicationInfo rows start
                // with it set, unlike the other INTEGER flag columns in this file, which default
                // to 0.
                db.Query<ApplicationInfo>(@"ALTER TABLE ApplicationInfo ADD COLUMN EnableAppRatingFeature INTEGER DEFAULT 1");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion19UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // The same column is added to both event tables.
                db.Query<AllEvents>(@"ALTER TABLE AllEvents ADD COLUMN EnableParticipantSelfCheckIn INTEGER DEFAULT 0");
                db.Query<MenuEvents>(@"ALTER TABLE MenuEvents ADD COLUMN EnableParticipantSelfCheckIn INTEGER DEFAULT 0");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion18UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            try
            {
                // Both Dialogue columns default to 0; the column name IndentityId is used exactly
                // as written.
                db.Query<Dialogue>(@"ALTER TABLE Dialogue ADD COLUMN ParentQuestionnaireId INTEGER DEFAULT 0");
                db.Query<Dialogue>(@"ALTER TABLE Dialogue ADD COLUMN IndentityId INTEGER DEFAULT 0");

                // ShowFeatureImageBelowTitle goes to both Programs and CustomCategories.
                db.Query<Programs>(@"ALTER TABLE Programs ADD COLUMN ShowFeatureImageBelowTitle INTEGER DEFAULT 0");
                db.Query<CustomCategories>(@"ALTER TABLE CustomCategories ADD COLUMN ShowFeatureImageBelowTitle INTEGER DEFAULT 0");
            }
            catch (Exception e)
            {
            }
        }
    }
    internal class DBVersion17UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // From this version down, steps have no try/catch, so an error such as the column
            // already existing propagates out of Execute to the caller.
            db.Query<Dialogue>(@"ALTER TABLE Dialogue ADD COLUMN IsRespondOnlyOnce INTEGER DEFAULT 0");
        }
    }
    internal class DBVersion16UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // Creates the recent activity count table if it is absent.
            db.CreateTable<RecentActivityCount>();
        }
    }
    internal class DBVersion15UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // MenuEvents was already created in step 13; CreateTable leaves an existing table and
            // only adds missing columns.
            db.CreateTable<AllEvents>();
            db.CreateTable<MenuEvents>();
        }
    }
    internal class DBVersion14UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // Creates ParticipantInfo, which later steps alter by adding columns.
            db.CreateTable<ParticipantInfo>();
        }
    }
    internal class DBVersion13UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            db.CreateTable<MenuEvents>();
        }
    }
    internal class DBVersion12UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // Both chat tables are created before the columns below, so a failing ALTER leaves
            // them in place.
            db.CreateTable<ChatMessage>();
            db.CreateTable<ChatParticipant>();

            // OwningUserId has no default in either table, so existing rows read NULL.
            db.Query<Participants>(@"ALTER TABLE Participants ADD COLUMN OwningUserId TEXT");
            db.Query<ParticipantInfo>(@"ALTER TABLE ParticipantInfo ADD COLUMN OwningUserId TEXT");
            // Messaging starts disabled, with 0, for existing ApplicationInfo rows.
            db.Query<ApplicationInfo>(@"ALTER TABLE ApplicationInfo ADD COLUMN EnableMessaging INTEGER DEFAULT 0");
        }
    }
    internal class DBVersion11UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // Creates the two tag tables if they are absent.
            db.CreateTable<ApplicationInstanceTags>();
            db.CreateTable<ProgramTags>();
        }
    }
    internal class DBVersion10UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // ChatParticipant is also created in step 12, and the repeat call is harmless.
            db.CreateTable<UsageData>();
            db.CreateTable<ChatParticipant>();
        }
    }
    internal class DBVersion9UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // If AllEvents already has this column, the exception stops the step before MenuEvents
            // is altered.
            db.Query<AllEvents>(@"ALTER TABLE AllEvents ADD COLUMN RequireEventCheckIn INTEGER DEFAULT 0");
            db.Query<MenuEvents>(@"ALTER TABLE MenuEvents ADD COLUMN RequireEventCheckIn INTEGER DEFAULT 0");
        }
    }
    internal class DBVersion8UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // HasTicket defaults to 0 in both event tables.
            db.Query<AllEvents>(@"ALTER TABLE AllEvents ADD COLUMN HasTicket INTEGER DEFAULT 0");
            db.Query<MenuEvents>(@"ALTER TABLE MenuEvents ADD COLUMN HasTicket INTEGER DEFAULT 0");
            // Dropping and then recreating Utility discards every Utility row and rebuilds the
            // table from the Utility mapping. This runs only if both ALTERs above succeed.
            db.DropTable<Utility>();
            db.CreateTable<Utility>();
            // MyTicket is created after the Utility rebuild in the same step.
            db.CreateTable<MyTicket>();
        }
    }
    internal class DBVersion7UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // IsFavorite defaults to 0, while Note has no default and reads as NULL.
            db.Query<Participants>(@"ALTER TABLE Participants ADD COLUMN IsFavorite INTEGER DEFAULT 0");
            db.Query<Participants>(@"ALTER TABLE Participants ADD COLUMN Note TEXT");
        }
    }
    internal class DBVersion6UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // Creates the PinnedFolder table if it is absent.
            db.CreateTable<PinnedFolder>();
        }
    }
    internal class DBVersion5UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // The statement alters ApplicationInfo even though the type argument is
            // ProgramCustomCategories; only the SQL text decides which table changes.
            db.Query<ProgramCustomCategories>(@"ALTER TABLE ApplicationInfo ADD COLUMN DisplayPoweredByRenleDex INTEGER DEFAULT 0");
        }
    }
    internal class DBVersion4UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            // Only opens and disposes a connection; this step changes neither schema nor data.
            using var db = new SQLiteConnection(dbPath);
        }
    }
    internal class DBVersion3UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            // Like step 4, this step opens and disposes a connection with no other effect.
            using var db = new SQLiteConnection(dbPath);
        }
    }
    internal class DBVersion2UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using var db = new SQLiteConnection(dbPath);
            // Drops the table mapped to the Program type; Programs, a separate mapping, is created
            // below.
            db.DropTable<Program>();
            // AllEvents is dropped before it is created again, so it comes back empty with the
            // columns of its current mapping.
            db.DropTable<AllEvents>();
            db.CreateTable<AllEvents>();
            db.CreateTable<Programs>();
            // The evaluation tables are created last, after the event and program tables.
            db.CreateTable<EvaluationQuestion>();
            db.CreateTable<EvaluationQuestionAnswer>();
        }
    }
}
