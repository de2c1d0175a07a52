/*
 * Drives the app through Phone.Run text commands and asserts on the screen text each command
 * returns, covering the Community Meetup's agenda: the day listing and its tracks, the tag filter,
 * My Program, the session pager, reminders as alarms and notifications, and speaker links. Each
 * test starts from OpenAgenda. A screen names each view by id and type and lists rows as "[index]
 * ... |" lines. Most tests end by asserting there is no "! crash" line, so a crash is caught even
 * when the rest of the screen still matches.
 */
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The agenda (menu Program) of the seed's Community Meetup - its sessions by day, the
/// tag filter, My Program and its reminders.
/// </summary>
public class AgendaTests : AppTest
{
    public AgendaTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// A command's screen, with the narrow space some cultures put before AM / PM made plain.
    /// </summary>
    private string Do(string command) => Phone.Run(command).Replace('\u202f', ' ');

    /// <summary>
    /// Signs up, joins the Community Meetup and opens Program from the home screen's menu.
    /// </summary>
    private string OpenAgenda()
    {
        JoinMeetup();
        // Row 0 of the home menu is Program, and the screen returned is the one read after the
        // wait, not the tap's own.
        Phone.Run("item recyclerView_menu 0");
        return Do("wait");
    }

    [Fact]
    public void ProgramListsTheSessionsByDayWithTracksAndFiltersByTag()
    {
        var screen = OpenAgenda();

        Assert.StartsWith("== ProgramListingActivity ==", screen);
        Assert.Contains("txtHeading (TextView): \"Agenda\"", screen);
        // The eight rows are the two day headers at [0] and [5], four Tuesday sessions between
        // them and two Wednesday sessions after; tracks under Lightning talks and Workshops are
        // not rows until opened.
        Assert.Contains("recyclerView (RecyclerView): 8 rows", screen);
        Assert.Contains("[0] Tuesday, Sep 3, 2030", screen);
        Assert.Contains("| Welcome and introductions | 6:00 PM - 6:15 PM | Community |", screen);
        Assert.Contains("| Lightning talks | 6:15 PM | Show more (2) |", screen);
        Assert.Contains("| Pizza and networking | 8:30 PM |", screen);
        Assert.Contains("[5] Wednesday, Sep 4, 2030", screen);

        // A track opens under its row.
        screen = Do("item recyclerView 2");
        // Tapping row 2, Lightning talks, inserts its two tracks below it, so 8 rows become 10 and
        // every later row moves down by two.
        Assert.Contains("recyclerView (RecyclerView): 10 rows", screen);
        Assert.Contains("APIs that age well | 6:15 PM - 6:30 PM | APIs |", screen);
        Assert.Contains("| Design systems in practice | 6:30 PM - 6:45 PM | Community | Design |", screen);

        // The first day's Workshops, titled as the last track, opens and folds.
        screen = Do("item recyclerView 5");
        // Workshops was row 3 before the two tracks opened above it, hence row 5 now; each tap
        // flips its label between Show less and Show more (1), with no toast.
        Assert.Contains("[5] Workshops | 7:00 PM | Show less |", screen);
        Assert.DoesNotContain("toast", screen);
        Assert.Contains("[5] Workshops | 7:00 PM | Show more (1) |", Do("item recyclerView 5"));

        // Applying the filter with no tag ticked keeps the whole agenda.
        Phone.Run("tap txtFilterIcon");
        screen = Do("tap positive");
        // The tab keeps the title Agenda rather than Filtered, and the dialog is closed.
        Assert.Contains("tab_all (TabView): (tappable)\n  - (TextView): \"Agenda\"", screen);
        Assert.DoesNotContain("[dialog]", screen);

        Phone.Run("tap txtFilterIcon");
        Phone.Run("tap Design");
        screen = Do("tap positive");
        Assert.Contains("- (TextView): \"Filtered\"", screen);
        // With Design ticked the tab reads Filtered and the clear bar names the tag, with a
        // trailing space after it.
        Assert.Contains("txt_ClearFilter (TextView): \"Filtered by: Design \"", screen);
        Assert.Contains("recyclerView (RecyclerView): 4 rows", screen);
        Assert.Contains("| Design systems in practice |", screen);
        Assert.Contains("| Accessible design |", screen);
        Assert.DoesNotContain("Welcome and introductions", screen);

        screen = Do("tap txtclearAllFilters");
        // Clearing from the bar gives back the same 8 rows as at the start.
        Assert.Contains("recyclerView (RecyclerView): 8 rows", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void SessionsAddedToMyProgramShowUnderItsTab()
    {
        var screen = OpenAgenda();
        // The tab title carries the count of saved sessions, starting at zero.
        Assert.Contains("- (TextView): \"My Program (0)\"", screen);
        screen = Do("tap tab_my_program");
        Assert.Contains("emptyTextView (TextView): \"You have not added any sessions to My Program yet.", screen);

        Phone.Run("tap tab_all");
        Phone.Run("tap idTxtViewprgFav#0");
        screen = Do("tap idTxtViewprgFav#2");
        Assert.Contains("- (TextView): \"My Program (2)\"", screen);

        screen = Do("tap tab_my_program");
        // Four rows because the two saved sessions fall on different days, Sep 3 and Sep 4, each
        // under its own day header.
        Assert.Contains("rvProgram (RecyclerView): 4 rows", screen);
        Assert.Contains("| Welcome and introductions |", screen);
        Assert.Contains("| Morning walk along the harbour |", screen);

        // Taken off again in My Program, the session leaves the list.
        Phone.Run("tap idTxtViewprgFav#0");
        screen = Do("wait");
        Assert.Contains("- (TextView): \"My Program (1)\"", screen);
        // With one session left, two rows remain: its day header and the session.
        Assert.Contains("rvProgram (RecyclerView): 2 rows", screen);
        Assert.DoesNotContain("Welcome and introductions", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void ASessionOpensItsDetailAndSwipesToTheNext()
    {
        OpenAgenda();

        // Row 1 is the first Tuesday session, so the detail opens on Welcome and introductions.
        var screen = Do("item recyclerView 1");
        Assert.StartsWith("== ProgramDetailsSlideActivity ==", screen);
        Assert.Contains("txt_programInformationTitle (TextView): \"Welcome and introductions\"", screen);
        Assert.Contains("- (TextView): \"Community\"", screen);
        // The screen dump shows the line break between date and time as an escaped \n.
        Assert.Contains("txt_programTime (TextView): \"Tuesday, September 3, 2030 \\n6:00 PM - 6:15 PM\"", screen);
        Assert.Contains("txt_programAddress (TextView): \"Main hall, Kirkegata 10, Stavanger\"", screen);
        Assert.Contains("txt_programDescription (TextView): \"Who is here, what is planned, where the pizza is.\"", screen);

        // The pager holds the sessions without a track: the next is the pizza, the last the walk.
        screen = Do("swipe viewpager left");
        Assert.Contains("txt_programInformationTitle (TextView): \"Pizza and networking\"", screen);
        Assert.Contains("txt_programTime (TextView): \"Tuesday, September 3, 2030 \\n8:30 PM\"", screen);
        Do("swipe viewpager left");
        screen = Do("swipe viewpager left");
        Assert.Contains("txt_programInformationTitle (TextView): \"Morning walk along the harbour\"", screen);

        // Saved from its detail, the session counts in My Program; the calendar gets it to keep.
        Do("tap txt_program_favicon");
        Do("tap txt_program_addcalendaricon");
        // Adding to the calendar asks first; confirming hands an INSERT intent for the calendar's
        // events to another app.
        screen = Do("tap positive");
        Assert.Contains("sent to another app: Intent { act=android.intent.action.INSERT dat=content://com.android.calendar/events", screen);
        screen = Do("back");
        // Back returns to the listing, whose My Program tab now counts the session saved from its
        // detail.
        Assert.StartsWith("== ProgramListingActivity ==", screen);
        Assert.Contains("- (TextView): \"My Program (1)\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void SavingASessionSetsItsReminderAndTakingItOffCancelsIt()
    {
        OpenAgenda();
        Do("tap idTxtViewprgFav#0");
        Do("tap idTxtViewprgFav#2");

        // Five minutes before each start, in the event's time zone (Oslo, two hours ahead of UTC).
        var screen = Do("alarms");
        // Welcome starts at 6:00 PM in Oslo, UTC+2 in September: 18:00 less five minutes is 17:55
        // local, 15:55 UTC. The walk's 05:55 UTC is likewise 07:55 local, five minutes before an
        // 8:00 AM start.
        Assert.Contains("[alarm 0] 2030-09-03 15:55 UTC: AlarmReceiver (Welcome and introductions)", screen);
        Assert.Contains("[alarm 1] 2030-09-04 05:55 UTC: AlarmReceiver (Morning walk along the harbour)", screen);

        Do("tap idTxtViewprgFav#2");
        screen = Do("alarms");
        // Unsaving the walk cancels its alarm, and Welcome's alarm stays as alarm 0.
        Assert.Contains("[alarm 0] 2030-09-03 15:55 UTC: AlarmReceiver (Welcome and introductions)", screen);
        Assert.DoesNotContain("[alarm 1]", screen);
    }

    [Fact]
    public void TheReminderNotifiesAndATapOpensTheSessionAndAClockChangeSetsItAgain()
    {
        OpenAgenda();
        Do("tap idTxtViewprgFav#0");

        var screen = Do("alarm 0");
        Assert.Contains("[notification 0] Event reminder: The event Welcome and introductions is about to start.", screen);
        // Firing alarm 0 posts its notification and uses up the alarm, so none is left set.
        Assert.StartsWith("no alarm is set", Do("alarms"));

        screen = Do("notification 0");
        // Tapping the notification opens that session's detail and removes the notification.
        Assert.StartsWith("== ProgramDetailsSlideActivity ==", screen);
        Assert.Contains("txt_programInformationTitle (TextView): \"Welcome and introductions\"", screen);
        Assert.DoesNotContain("[notification", screen);

        // The clock was changed: the reminder of the session still to come is set again.
        Do("timeset");
        screen = Do("alarms");
        Assert.Contains("[alarm 0] 2030-09-03 15:55 UTC: AlarmReceiver (Welcome and introductions)", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void TheReminderOfASessionTheFilterHidesOpensTheFilteredAgenda()
    {
        OpenAgenda();
        Do("tap idTxtViewprgFav#0");
        Phone.Run("tap txtFilterIcon");
        Phone.Run("tap Design");
        Do("tap positive");

        Do("alarm 0");
        var screen = Do("notification 0");
        // Welcome has no Design tag, so with the filter on, the notification opens the filtered
        // listing instead of the session's detail, and the filter stays.
        Assert.StartsWith("== ProgramListingActivity ==", screen);
        Assert.Contains("txt_ClearFilter (TextView): \"Filtered by: Design \"", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void ASessionsSpeakerLeadsToAnotherSessionOpenedAlone()
    {
        OpenAgenda();
        Do("item recyclerView 1");
        var screen = Do("wait");
        // The Welcome session links a single person, Grace Hopper.
        Assert.Contains("listView_linkedInfo (NonScrollableListView): 1 rows", screen);
        Assert.Contains("| Grace Hopper |", screen);

        Do("item listView_linkedInfo 0");
        screen = Do("wait");
        Assert.StartsWith("== InformationDetailsSingleActivity ==", screen);
        Assert.Contains("| Design systems in practice | Tuesday, Sep 3, 2030 | 6:30 PM - 6:45 PM", screen);

        screen = Do("item LinkedProgramListView 1");
        // Row 1 of the speaker page's program list is Design systems in practice, which opens in
        // the single-session screen, not the swiping pager.
        Assert.StartsWith("== ProgramDetailsSingleActivity ==", screen);
        Assert.Contains("txt_programInformationTitle (TextView): \"Design systems in practice\"", screen);
        Assert.Contains("txt_programDescription (TextView): \"What a small team keeps in its design system.\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void OneTapOnASpeakerOpensOnePageOnTheFirstVisit()
    {
        OpenAgenda();
        Do("item recyclerView 1");
        Do("wait");
        Do("item listView_linkedInfo 0");
        Do("wait");
        // A single back from the speaker page reaches the session pager, so the one tap pushed
        // exactly one page.
        Assert.StartsWith("== ProgramDetailsSlideActivity ==", Do("back"));
    }
}
