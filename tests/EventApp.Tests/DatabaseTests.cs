/*
 * Tests of the app's local storage: old SQLite files are migrated forward, the event client stores
 * and deletes events, and the IndexedDB client runs its migrations and looks up records. FreshHome
 * gives each test its own HOME folder, app id 7 and closed shared connections, so the expected
 * file name is EventApp_{version}_7.sqlite. The version tests write a file under an old version
 * name with legacy models, then call DBFactory.Database. They then open the current file directly
 * and compare its tables and rows with what the migration should produce.
 */
using System.Globalization;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.DB.IndexedDB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Platforms;
using SQLite;
using Xunit;
using Legacy = EventApp.Models;
using LegacyCore = EventApp.Core.Model;
using M = RenleDex.Standard.Model;
using DBFactory = EventApp.Core.HelperClasses.DBFactory;

// HOME, the secure storage file and the shared SQLite connections are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EventApp.Tests;

/// <summary>
/// Gives each test a fresh HOME (the app's data folder) holding app id 7, and closes the shared
/// SQLite connections on both sides so no test reads another's file.
/// </summary>
public abstract class FreshHome : IDisposable
{
    protected readonly string Home;
    /// <summary>
    /// Read during field initialisation, before the constructor changes HOME, so Dispose can put
    /// the caller's value back.
    /// </summary>
    private readonly string savedHome = Environment.GetEnvironmentVariable("HOME");

    protected FreshHome()
    {
        Home = Directory.CreateTempSubdirectory("eventapp-tests-").FullName;
        Environment.SetEnvironmentVariable("HOME", Home);
        // Closed before the new app id is stored, so no connection from an earlier test still
        // points at that test's file.
        CloseClients();
        // The constructor cannot await, so it blocks. The id 7 becomes the "_7" suffix of every
        // file name these tests build.
        SecureStorageWrapper.SetAppId(7).Wait();
    }

    public void Dispose()
    {
        // Connections are closed before the folder is deleted, so none of them holds a file that
        // is being removed.
        CloseClients();
        Environment.SetEnvironmentVariable("HOME", savedHome);
        Directory.Delete(Home, true);
    }

    private static void CloseClients()
    {
        // Both sides keep shared connections; each must be closed for the next test to open its
        // own file.
        RenleDexSQLClient.Dispose();
        SQLClient.DisposeSQLClient(true);
    }
}

public class DBVersionChainTests : FreshHome
{
    /// <summary>
    /// The tables the version 43 to 52 steps read: the schema a version 42 file has.
    /// </summary>
    private static readonly Type[] Version42Tables =
    {
        typeof(Legacy.ApplicationInfo), typeof(Legacy.Interests), typeof(LegacyCore.AllEvents), typeof(Legacy.MenuEvents),
        typeof(Legacy.VODEventDetails), typeof(Legacy.VirtualMeetingEventDetails), typeof(LegacyCore.LiveStreaming),
        typeof(LegacyCore.PinnedFolder), typeof(Legacy.EventAdvertisements), typeof(Legacy.Dialogue), typeof(Legacy.NotificationOptions),
        typeof(Legacy.ScaleStatementDimensions), typeof(Legacy.Utility), typeof(Legacy.CustomCategories), typeof(Legacy.InfoVirtualMeetingDetails),
        typeof(Legacy.InfoVODDetails), typeof(Legacy.CustomCategoryMedias), typeof(Legacy.LinkedPrograms), typeof(LegacyCore.Programs),
        typeof(LegacyCore.VirtualMeetingDetails), typeof(LegacyCore.VODDetails), typeof(Legacy.ApplicationInstanceTags),
        typeof(LegacyCore.ProgramMedia), typeof(LegacyCore.ProgramCustomCategories), typeof(LegacyCore.ProgramTrack), typeof(LegacyCore.ProgramTags),
        typeof(Legacy.EvaluationQuestion), typeof(Legacy.EvaluationQuestionAnswer), typeof(LegacyCore.ProgramQuestion),
        typeof(LegacyCore.ProgramQuestionOption), typeof(LegacyCore.ProgramQuestionResponse), typeof(Legacy.ParticipantInfo),
        typeof(Legacy.Participants), typeof(Legacy.ParticipantInterest), typeof(Legacy.EventLeaderboard), typeof(Legacy.MyGamificationRank),
        typeof(Legacy.LeaderboardParticipant), typeof(Legacy.ParticipantGamificationPoint)
    };

    /// <summary>
    /// Current tables the app's clients read; each must have every column of its model.
    /// </summary>
    private static readonly Type[] CurrentTables =
    {
        typeof(M.AllEvents), typeof(M.PinnedFolder), typeof(M.EventAdvertisements), typeof(M.LiveStreamingDto), typeof(M.ProgramItems),
        typeof(M.ProgramMedia), typeof(M.Notification), typeof(M.NotificationOption), typeof(M.RequestedTimeUtility), typeof(M.Participant),
        typeof(M.ParticipantEventRelation), typeof(M.CustomCategoryItem), typeof(M.TicketCheckIn), typeof(M.TicketType)
    };

    /// <summary>
    /// With app id 7 and a DBVersion of N, this is EventApp_N_7.sqlite in the test's HOME.
    /// </summary>
    private string CurrentFile => Path.Combine(Home, $"EventApp_{DBFactory.DBVersion}_7.sqlite");

    /// <summary>
    /// Only missing columns fail. A file may have extra columns that the current model no longer
    /// maps.
    /// </summary>
    private static void AssertCurrentTables(SQLiteConnection db)
    {
        foreach (var type in CurrentTables)
        {
            var map = db.GetMapping(type);
            var columns = db.GetTableInfo(map.TableName).Select(c => c.Name).ToList();
            Assert.All(map.Columns, column => Assert.Contains(column.Name, columns));
        }
    }

    /// <summary>
    /// Runs twice: once with no database at all, once with a version 1 file that holds only the
    /// legacy AllEvents table.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoFileOrAVersion1FileGivesAFileWithTheCurrentTables(bool version1File)
    {
        var oldFile = Path.Combine(Home, "EventApp_1_7.sqlite");
        if (version1File)
        {
            using var db = new SQLiteConnection(oldFile);
            db.CreateTable<LegacyCore.AllEvents>();
        }

        // Either way, the call must produce the current file and remove the version 1 file.
        DBFactory.Database();

        Assert.False(File.Exists(oldFile));
        using var current = new SQLiteConnection(CurrentFile);
        AssertCurrentTables(current);
        // The 002 clients' own tables come last in the list, so each earlier table was made too.
        Assert.All(new[] { "CustomBranding", "GroupSelections", "ProgramQuestionResponseIdWithClearTime" },
            table => Assert.NotEmpty(current.GetTableInfo(table)));
    }

    [Fact]
    public async Task AVersion42FileIsMovedToTheCurrentNameWithItsRowsInTheCurrentTables()
    {
        var oldFile = Path.Combine(Home, "EventApp_42_7.sqlite");
        using (var db = new SQLiteConnection(oldFile))
        {
            db.CreateTables(CreateFlags.None, Version42Tables);
            // Two list entries (ids 7 and 8) and one menu record for event 7, marked current.
            // Folders, ads, a poll with an option, a program with media, and a participant cover
            // each table the migration reads.
            db.InsertAll(new object[]
            {
                new LegacyCore.AllEvents { ListApplicationId = 7, Name = "Expo" },
                new LegacyCore.AllEvents { ListApplicationId = 8, Name = "Fair" },
                new Legacy.MenuEvents { Id = 7, Name = "Expo 2024", IsCurrent = true, TimeZoneIanaName = "Europe/Oslo" },
                new LegacyCore.PinnedFolder { Id = 3, Name = "Maps" },
                new Legacy.EventAdvertisements { AdvertisementsId = "15", BannerUrl = "banner.png" },
                new Legacy.Dialogue { NotificationId = 21, eventId = 7, Title = "Poll", NotificationType = "ChoiceAction", TextAnswer = "yes" },
                new Legacy.NotificationOptions { NotificationItemId = 31, NotificationId = 21, Text = "A", IsSelected = 1 },
                new LegacyCore.Programs { Id = 41, eventId = 7, Title = "Keynote" },
                new LegacyCore.ProgramMedia { ProgramMediaId = 51, ProgramId = 41, Url = "stage.jpg" },
                new Legacy.Participants { ParticipantId = 61, eventId = 7, FirstName = "Ada" }
            });
        }
        // The flag is static, so it is reset here. The assertion below then proves this call set
        // it.
        DBFactory.IsDBVersionChanged = false;

        DBFactory.Database();

        Assert.False(File.Exists(oldFile));
        Assert.True(DBFactory.IsDBVersionChanged);
        // The menu is made stale: its last refresh is put 30 minutes back (stored without seconds).
        var refreshed = DateTime.ParseExact(await SecureStorageWrapper.Get("7_LastRefreshMenuTime_"), "f", new CultureInfo("en-US"));
        // The range is 30 to 32 minutes because the stored "f" format drops seconds and the test
        // itself takes time.
        Assert.InRange(DateTime.Now - refreshed, TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(32));

        using var current = new SQLiteConnection(CurrentFile);
        AssertCurrentTables(current);
        // GetTableInfo returns no columns for a missing table, so each legacy table must be gone
        // from the migrated file.
        Assert.All(new[] { "MenuEvents", "Dialogue", "NotificationOptions", "Programs", "Participants" },
            oldTable => Assert.Empty(current.GetTableInfo(oldTable)));

        // The list entries become events; the current one takes the richer menu record.
        var events = current.Table<M.AllEvents>().OrderBy(e => e.Id).ToList();
        // The ids come from ListApplicationId: 7 and 8.
        Assert.Equal(new[] { 7, 8 }, events.Select(e => e.Id));
        // Event 7 takes "Expo 2024" and its time zone from the menu record, not the list entry's
        // "Expo".
        Assert.Equal(("Expo 2024", "Europe/Oslo"), (events[0].Name, events[0].IanaTimeZone));
        // Old folders and ads belong to the current event.
        Assert.Equal(("Maps", 7), current.Table<M.PinnedFolder>().Select(f => (f.Name, f.EventId)).Single());
        // The string AdvertisementsId "15" comes out as the integer id 15.
        Assert.Equal((15, "banner.png", 7), current.Table<M.EventAdvertisements>().Select(a => (a.id, a.BannerUrl, a.EventId)).Single());
        var poll = current.Table<M.Notification>().Single();
        // The poll carried a TextAnswer, so it comes out answered.
        Assert.Equal((21, 7, true), (poll.Id, poll.eventId, poll.IsAnswered));
        // The integer IsSelected = 1 becomes true.
        Assert.Equal((31, 21, true), current.Table<M.NotificationOption>().Select(o => (o.Id, o.NotificationId, o.IsSelected)).Single());
        Assert.Equal((41, 7, "Keynote"), current.Table<M.ProgramItems>().Select(p => (p.Id, p.EventId, p.Title)).Single());
        Assert.Equal((51, 41, "stage.jpg"), current.Table<M.ProgramMedia>().Select(m => (m.Id, m.ProgramId, m.Url)).Single());
        Assert.Equal((61, "Ada"), current.Table<M.Participant>().Select(p => (p.Id, p.FirstName)).Single());
        // The participant's eventId moves out into its own relation row: participant 61 to event
        // 7.
        Assert.Equal((61, 7), current.Table<M.ParticipantEventRelation>().Select(r => (r.ParticipantId, r.EventId)).Single());
    }

    [Fact]
    public void AVersion38FileWhoseColumnsAVersion39StepAddedKeepsItsInformationItems()
    {
        // A version 39 step that stopped part way: the meeting columns are there, its two tables are not.
        using (var db = new SQLiteConnection(Path.Combine(Home, "EventApp_38_7.sqlite")))
        {
            // The schema lacks the two Info tables, as a half-run version 39 step would leave it.
            // The migration must still carry the custom category row through.
            db.CreateTables(CreateFlags.None, Version42Tables.Except(new[] { typeof(Legacy.InfoVirtualMeetingDetails), typeof(Legacy.InfoVODDetails) }).ToArray());
            db.Insert(new Legacy.CustomCategories { customCategoryItemId = 71, eventId = 7, Name = "Venue" });
        }

        DBFactory.Database();

        using var current = new SQLiteConnection(CurrentFile);
        Assert.Equal((71, "Venue"), current.Table<M.CustomCategoryItem>().Select(c => (c.Id, c.Name)).Single());
    }
}

public class SQLClientTests : FreshHome
{
    [Fact]
    public async Task AnEventIsStoredReadAndDeletedWithItsChildren()
    {
        // The app creates its database first; the event client then opens that same file.
        DBFactory.Database();
        // Only after Database() has run does this client open the same current file.
        var client = EventSQLClient.GetInstance(DBFactory.DBManagerParams);

        client.AddRecord(new M.AllEvents
        {
            Id = 7,
            Name = "Expo",
            PinnedFolders = new List<M.PinnedFolder> { new M.PinnedFolder { Id = 1, Name = "Maps" }, new M.PinnedFolder { Id = 2, Name = "Info" } },
            Advertisements = new List<M.EventAdvertisements> { new M.EventAdvertisements { id = 15, BannerUrl = "banner.png" } },
            LiveStreamingDto = new M.LiveStreamingDto { EnableLiveStreaming = true, VirtualMeetingDetails = new M.EventVirtualMeetingDetails { VirtualMeetingStatus = 2 } }
        });
        // A second event with its own folder, so the delete below can be shown to touch event 7
        // alone.
        client.AddRecord(new M.AllEvents { Id = 8, PinnedFolders = new List<M.PinnedFolder> { new M.PinnedFolder { Id = 3, Name = "Other" } } });

        var stored = await client.GetEventFromEventList(7);
        // Neither folder set EventId; storing them under event 7 filled it in.
        Assert.Equal(new[] { (1, 7), (2, 7) }, stored.PinnedFolders.Select(f => (f.Id, f.EventId)).OrderBy(f => f));
        Assert.Equal((15, 7), stored.Advertisements.Select(a => (a.id, a.EventId)).Single());
        Assert.Equal(2, stored.LiveStreamingDto.VirtualMeetingDetails.VirtualMeetingStatus);
        // The folders come back Info before Maps, which is neither insertion order nor id order.
        Assert.Equal(new[] { "Info", "Maps" }, (await client.GetPinnedFoldersForEvent(7)).Select(f => f.Name));

        client.DeleteEvent(7);

        Assert.Null(await client.GetEventFromEventList(7));
        // Only folder 3, which belongs to event 8, survives the delete. Event 7's ads, live
        // streaming and meeting details all go.
        Assert.Equal(3, client.GetRecordsWithOutChildren<M.PinnedFolder>().Single().Id);
        Assert.Equal(0, client.GetRecordsCount<M.EventAdvertisements>());
        Assert.Equal(0, client.GetRecordsCount<M.LiveStreamingDto>());
        Assert.Equal(0, client.GetRecordsCount<M.EventVirtualMeetingDetails>());
    }
}

public class IndexedDBClientTests
{
    [Fact]
    public async Task AfterTheMigrationsAClientFindsRecordsByKeyAndByIndex()
    {
        // A fresh GUID-based name gives this run its own database. Platform.BLAZOR selects the
        // IndexedDB side.
        var dbParams = new DBManagerParams("idb-" + Guid.NewGuid().ToString("N"), null, Platform.BLAZOR, "http://127.0.0.1:9/", 0, "", "", "");
        var client = new GroupSelectionDBClient(dbParams);

        // Starting from version 0, the client runs its migrations and reports version 9.
        Assert.Equal(9, await client.CreateDatabase(0));

        var questions = ConstantsHelper.GroupSelectionQuestionStoreName;
        client.AddRecord(new M.GroupSelections { Id = 3, EventId = 7, Title = "Track", SortOrder = 2 }, questions);
        client.AddRecord(new M.GroupSelections { Id = 4, EventId = 7, Title = "Meal", SortOrder = 1 }, questions);
        client.AddRecord(new M.GroupSelections { Id = 5, EventId = 8, Title = "Hotel" }, questions);
        client.AddRecord(new M.Tags { Id = 9, TagName = "AI" }, ConstantsHelper.TagsStoreName);

        Assert.Equal("Track", (await client.GetRecordById<M.GroupSelections>(3, questions)).Title);
        Assert.Equal("AI", (await client.GetRecordById<M.Tags>(9, ConstantsHelper.TagsStoreName)).TagName);
        // The "eventid" index with value 8 finds only Hotel (id 5).
        Assert.Equal(5, (await client.GetRecordByIndex<int, M.GroupSelections>(questions, "eventid", 8)).Id);
        // Only event 7's questions come back, ordered by SortOrder: Meal (1) before Track (2), so
        // ids 4 then 3.
        Assert.Equal(new[] { 4, 3 }, (await client.GetGroupSelectionQuestions(7)).Select(q => q.Id));
    }
}
