using Xunit;

namespace EventApp.Tests;

/// <summary>
/// About the event and its map, a place on the map, my information, and my notes.
/// </summary>
public class NotesTests : AppTest
{
    public NotesTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Signs up and joins the seed's Partner Day (found by its code; notes and my information
    /// enabled); returns the home screen, its menu open.
    /// </summary>
    private string JoinPartnerDay()
    {
        var screen = SignUpWithoutPassword();
        screen = screen.StartsWith("== AddEventActivity ==") ? screen : Phone.Run("wait");
        Assert.StartsWith("== AddEventActivity ==", screen);
        Phone.Run("type event_code_edittext PARTNER-7Q4");
        Phone.Run("tap eventSearchButton");
        Phone.Run("wait");
        Phone.Run("tap btn_JoinNow");
        return Phone.Run("wait");
    }

    [Fact]
    public void TheEventHeaderOpensTheEventsTextAddressAndMap()
    {
        JoinPartnerDay();

        Phone.Run("tap event_header");
        var screen = Phone.Run("wait");

        Assert.StartsWith("== AboutTheEventActivity ==", screen);
        Assert.Contains("lblHeader (TextView): \"Partner Day\"", screen);
        Assert.Contains("lblSubheader (TextView): \"Invitation only: roadmap and partner sessions.\"", screen);
        Assert.Contains("lblLocation (TextView): \"LOCATION\"", screen);
        Assert.Contains("txtAddress (TextView): \"Strandkaien 4\"", screen);
        Assert.Contains("txtLocation (TextView): \"Bergen\"", screen);
        Assert.Contains("map at 60.3947, 5.3211; marker Strandkaien 4 (60.3947, 5.3211)", screen);

        // Back on this drawer screen opens the menu rather than leaving it.
        screen = Phone.Run("back");
        Assert.StartsWith("== AboutTheEventActivity ==", screen);
        Assert.Contains("recyclerView_menu (RecyclerView)", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void AnInformationItemsLocationOpensTheMapAndAPlaceWithoutCoordinatesDoesNot()
    {
        var screen = JoinSummit("Jon", "Berg");
        // A pinned folder opened before the event's information has arrived may list nothing yet
        // (the fetch it starts is not awaited); on the app's next start it lists the items.
        Phone.Run("item recyclerView_menu " + Row(screen, "| Venue"));
        Phone.Run("wait");
        screen = StartAgain();
        Phone.Run("item recyclerView_menu " + Row(screen, "| Venue"));
        Phone.Run("wait");
        Phone.Run("item InformationListView 1");
        Phone.Run("wait");

        screen = Phone.Run("tap addressTitle");

        Assert.StartsWith("== MapActivity ==", screen);
        Assert.Contains("txtProgramTitle (TextView): \"Map\"", screen);
        Assert.Contains("map at 60.3975, 5.3237; marker Bryggen 1 (60.3975, 5.3237)", screen);

        screen = Phone.Run("tap txtBackIcon");
        Assert.Contains("InformationHeaderTitle (TextView): \"Getting there\"", screen);

        // The parking has an address but no coordinates: no map.
        screen = Phone.Run("swipe viewPager left");
        Assert.Contains("InformationHeaderTitle (TextView): \"Parking\"", screen);
        screen = Phone.Run("tap addressTitle");
        Assert.StartsWith("== InformationDetailsSlideActivity ==", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void MyInformationShowsTheRowsTheServerHasForTheParticipant()
    {
        var screen = JoinPartnerDay();

        Phone.Run("item recyclerView_menu " + Row(screen, "| My Information"));
        screen = Phone.Run("wait");

        Assert.StartsWith("== MyInformationActivity ==", screen);
        Assert.Contains("MyInfoListView (ListView): 3 rows", screen);
        Assert.Matches(@"\[0\] Badge \| Ada Lovelace, partner no\. \d+", screen);
        Assert.Contains("[1] Hotel | Hotel Norge, Nedre Ole Bulls plass 4", screen);
        Assert.Contains("[2] Meeting room | Room 3, first floor", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void MyInformationWithNoRowsForTheParticipantShowsTheEmptyLabel()
    {
        // The Summit's rows are for Workshop A only.
        var screen = JoinSummit("Jon", "Berg");
        Assert.Contains("| My Information", screen);

        Phone.Run("item recyclerView_menu " + Row(screen, "| My Information"));
        screen = Phone.Run("wait");

        Assert.StartsWith("== MyInformationActivity ==", screen);
        Assert.Contains("emptyList (TextView): \"No information for you yet.\"", screen);
        Assert.DoesNotContain("MyInfoListView", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void NotesAreAddedReadEditedAndDeletedAndAnEmptyNoteIsNotKept()
    {
        var screen = JoinPartnerDay();

        screen = Phone.Run("item recyclerView_menu " + Row(screen, "| Notes"));
        Assert.StartsWith("== NotesActivity ==", screen);
        Assert.Contains("emptyList (TextView): \"No notes yet. Tap + to write one.\"", screen);

        Phone.Run("tap txtAddNote");
        Phone.Run("type txtAnswer Ask about the roadmap");
        screen = Phone.Run("tap txtAddNotes");
        Assert.Contains("txtDelete (TextView)", screen);
        Phone.Run("back");
        // A new note left empty is not kept.
        Phone.Run("tap txtAddNote");
        screen = Phone.Run("back");
        Assert.Contains("NotesListView (ListView): 1 rows", screen);
        Phone.Run("tap txtAddNote");
        Phone.Run("type txtAnswer Partner dinner at 19:00");
        screen = Phone.Run("back");

        Assert.Contains("NotesListView (ListView): 2 rows", screen);
        Assert.Matches(@"\[0\] .* \| Unread \| Partner dinner at 19:00", screen);
        Assert.Matches(@"\[1\] .* \| Unread \| Ask about the roadmap", screen);

        // Opening a note marks it read; emptying its text by mistake keeps the text it had.
        screen = Phone.Run("item NotesListView 1");
        Assert.StartsWith("== AddNotesActivity ==", screen);
        Assert.Contains("txtAnswer (EditText): \"Ask about the roadmap\"", screen);
        Phone.Run("type txtAnswer");
        screen = Phone.Run("back");
        Assert.Matches(@"\] [^|]* \| [^|]* \| Ask about the roadmap", screen);

        // Edited, then deleted.
        Phone.Run("item NotesListView " + Row(screen, "Ask about the roadmap"));
        Phone.Run("type txtAnswer Ask about the Q3 roadmap");
        screen = Phone.Run("tap txtShare");
        Assert.Contains("sent to another app: Intent { act=android.intent.action.CHOOSER of Intent { act=android.intent.action.SEND typ=text/plain text=\"Ask about the Q3 roadmap\"", screen);
        screen = Phone.Run("back");
        Assert.Contains("Ask about the Q3 roadmap", screen);
        Phone.Run("item NotesListView 0");
        // The delete dialog: the question in its body, the action and Cancel on its buttons.
        screen = Phone.Run("tap txtDelete");
        Assert.Contains("(hint: Delete note\nDo you want to delete this note?)", screen);
        Assert.Contains("buttons: positive \"Delete\" | negative \"Cancel\"", screen);
        screen = Phone.Run("tap positive");

        Assert.StartsWith("== NotesActivity ==", screen);
        Assert.Contains("NotesListView (ListView): 1 rows", screen);
        Assert.Contains("Partner dinner at 19:00", screen);
        Assert.DoesNotContain("! crash", screen);
    }
}
