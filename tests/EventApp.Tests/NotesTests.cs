using Android.Content;
using AndroidStub;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// Issue 13: about the event and its map, a place on the map, my information, and my notes.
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
        Phone.Run("tap btn_JoinNow");
        return Phone.Run("wait");
    }

    [Fact]
    public void TheEventHeaderOpensTheEventsTextAddressAndMap()
    {
        JoinPartnerDay();

        var screen = Phone.Run("tap event_header");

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

    /// <summary>
    /// The map as a session's or an information item's location opens it (ProgramFragment,
    /// InformationFragment): coordinates, address and title as extras.
    /// </summary>
    private string OpenMap(double latitude, double longitude, string address)
    {
        var intent = new Intent(Host.Top, typeof(MapActivity));
        var bundle = new Android.OS.Bundle();
        bundle.PutDouble("Longitude", longitude);
        bundle.PutDouble("Latitude", latitude);
        bundle.PutString("Address", address);
        bundle.PutString("Title", "Roadmap session");
        intent.PutExtras(bundle);
        Host.StartActivity(intent, Host.Top);
        return Phone.Run("wait");
    }

    [Fact]
    public void ALocationOpensTheMapWithItsMarkerAndAPlaceWithoutCoordinatesNone()
    {
        JoinPartnerDay();
        Phone.Run("back");

        var screen = OpenMap(60.3951, 5.3220, "Bryggen 1, Hall B");

        Assert.StartsWith("== MapActivity ==", screen);
        Assert.Contains("txtProgramTitle (TextView): \"Map\"", screen);
        Assert.Contains("map at 60.3951, 5.322; marker Bryggen 1, Hall B (60.3951, 5.322)", screen);

        screen = Phone.Run("tap txtBackIcon");
        Assert.StartsWith("== BrandActivity ==", screen);

        // A place without coordinates: the map stays hidden.
        screen = OpenMap(0, 0, "Online");
        Assert.StartsWith("== MapActivity ==", screen);
        Assert.DoesNotContain("map at", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void MyInformationShowsTheRowsTheServerHasForTheParticipant()
    {
        JoinPartnerDay();

        var row = Phone.Run("screen").Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("| My Information"));
        var screen = Phone.Run("item recyclerView_menu " + row[1..row.IndexOf(']')]);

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
        // The Summit's rows are for Workshop A only; this participant picks Workshop B.
        var screen = SignUpWithoutPassword("Jon", "Berg");
        screen = screen.StartsWith("== AddEventActivity ==") ? screen : Phone.Run("wait");
        Assert.StartsWith("== AddEventActivity ==", screen);
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.Contains("Harbour Summit 2030"));
        Phone.Run("item eventListRecyclerView " + row[1..row.IndexOf(']')]);
        Phone.Run("tap btn_JoinNow");
        Phone.Run("item OptionsRecyclerView 1");
        Phone.Run("tap NextButtonLayout");
        Phone.Run("tap SkipButton");
        Phone.Run("item recyler 0");
        Phone.Run("tap btn_continue");
        screen = Phone.Run("wait");
        Assert.Contains("| My Information", screen);
        var item = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("| My Information"));

        screen = Phone.Run("item recyclerView_menu " + item[1..item.IndexOf(']')]);
        screen = screen.Contains("emptyList") ? screen : Phone.Run("wait");

        Assert.StartsWith("== MyInformationActivity ==", screen);
        Assert.Contains("emptyList (TextView): \"No information for you yet.\"", screen);
        Assert.DoesNotContain("MyInfoListView", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void NotesAreAddedReadEditedAndDeletedAndAnEmptyNoteIsNotKept()
    {
        JoinPartnerDay();

        var notes = Phone.Run("screen").Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("| Notes"));
        var screen = Phone.Run("item recyclerView_menu " + notes[1..notes.IndexOf(']')]);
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
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("Ask about the roadmap"));
        Phone.Run("item NotesListView " + row[1..row.IndexOf(']')]);
        Phone.Run("type txtAnswer Ask about the Q3 roadmap");
        screen = Phone.Run("tap txtShare");
        Assert.Contains("sent to another app: Intent { act=android.intent.action.CHOOSER of Intent { act=android.intent.action.SEND typ=text/plain text=\"Ask about the Q3 roadmap\"", screen);
        screen = Phone.Run("back");
        Assert.Contains("Ask about the Q3 roadmap", screen);
        Phone.Run("item NotesListView 0");
        Phone.Run("tap txtDelete");
        screen = Phone.Run("tap positive");

        Assert.StartsWith("== NotesActivity ==", screen);
        Assert.Contains("NotesListView (ListView): 1 rows", screen);
        Assert.Contains("Partner dinner at 19:00", screen);
        Assert.DoesNotContain("! crash", screen);
    }
}
