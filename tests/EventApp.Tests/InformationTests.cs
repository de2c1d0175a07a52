using AndroidStub;
using System.Text.Json.Nodes;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The event's information as a user reaches it - menu Information with its folders and
/// items, a folder's list and the pager of pages, pinned folders in the drawer, links, files and
/// places, and the views counted.
/// </summary>
public class InformationTests : AppTest
{
    public InformationTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Signs up from the first start and returns the event list; a slow sign-up is waited for, and its
    /// segment questions answered when they come after the wait.
    /// </summary>
    private string EventList()
    {
        var screen = SignUpWithoutPassword();
        for (int i = 0; i < 4 && !screen.StartsWith("== AddEventActivity =="); i++)
        {
            if (screen.StartsWith("== SegmentActivity ==") && screen.Contains("recyclerview (RecyclerView): 3 rows"))
            {
                screen = AnswerSegments(screen);
                continue;
            }
            screen = Phone.Run("wait");
        }
        return screen;
    }

    /// <summary>Signs up, joins the seed's Community Meetup and opens menu Information.</summary>
    private string MeetupInformation()
    {
        var screen = EventList();
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.Contains("Community Meetup"));
        Phone.Run("item eventListRecyclerView " + row[1..row.IndexOf(']')]);
        Phone.Run("tap btn_JoinNow");
        Phone.Run("wait");
        return Phone.Run("item recyclerView_menu 1");
    }

    [Fact]
    public void MenuInformationShowsFoldersAndItemsAFolderItsListAndTheItemsSwipeOn()
    {
        var screen = MeetupInformation();

        Assert.StartsWith("== InformationListingActivity ==", screen);
        Assert.Contains("folderRecyclerView (RecyclerView): 3 rows", screen);
        Assert.Contains("Partners", screen);
        Assert.Contains("Speakers", screen);
        Assert.Contains("itemsRecyclerView (RecyclerView): 3 rows", screen);
        Assert.Contains("| Welcome", screen);

        // The crew's notes are for the crew's group only.
        screen = Phone.Run("item folderRecyclerView 2");

        Assert.StartsWith("== InformationSpeakerActivity ==", screen);
        Assert.Contains("lblMainHeaderTitle (TextView): \"Speakers\"", screen);
        Assert.Contains("InformationListView (ListView): 2 rows", screen);
        Assert.DoesNotContain("Backstage notes", screen);

        screen = Phone.Run("item InformationListView 0");

        Assert.StartsWith("== InformationDetailsSlideActivity ==", screen);
        Assert.Contains("InformationHeaderTitle (TextView): \"Ada Byron\"", screen);
        Assert.Contains("SpeakerTittle (TextView): \"Compiler engineer\"", screen);
        Assert.Contains("SpeakerCompany (TextView): \"Harbour Labs\"", screen);

        screen = Phone.Run("swipe viewPager left");

        Assert.Contains("InformationHeaderTitle (TextView): \"Grace Hopper\"", screen);

        // The last page: a further swipe stays on it.
        screen = Phone.Run("swipe viewPager left");

        Assert.Contains("InformationHeaderTitle (TextView): \"Grace Hopper\"", screen);
        screen = Phone.Run("swipe viewPager right");

        Assert.Contains("InformationHeaderTitle (TextView): \"Ada Byron\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void FoldersPinnedToTheDrawerOpenTheirListTheirOneItemOrNothingForOtherGroups()
    {
        var screen = JoinSummit();

        Assert.Contains("| Venue", screen);
        Assert.Contains("| Wi-Fi", screen);
        Assert.Contains("| Workshop A room", screen);

        // Several items: the folder's list, with the item for this participant's workshop (B).
        screen = OpenMenu(screen, "Venue");

        Assert.StartsWith("== InformationSpeakerActivity ==", screen);
        Assert.Contains("lblMainHeaderTitle (TextView): \"Venue\"", screen);
        Assert.Contains("InformationListView (ListView): 4 rows", screen);
        Assert.Contains("Workshop B room", screen);

        // One item: its page at once.
        screen = Phone.Run("tap txtBackIcon");
        screen = OpenMenu(screen, "Wi-Fi");

        Assert.StartsWith("== InformationDetailsSlideFromMenuActivity ==", screen);
        Assert.Contains("InformationHeaderTitle (TextView): \"Wi-Fi\"", screen);
        Assert.Contains("Network: summit-guest", screen);

        // Only for Workshop A: an empty list here.
        screen = Phone.Run("tap txtBackIcon");
        screen = OpenMenu(screen, "Workshop A room");

        Assert.StartsWith("== InformationSpeakerActivity ==", screen);
        Assert.Contains("InformationListView (ListView): 0 rows", screen);
        Assert.Contains("emptyList (TextView):", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void LinksOpenInThePageOrGoToTheirAppAndTheViewsAreCounted()
    {
        MeetupInformation();

        var screen = Phone.Run("item itemsRecyclerView 1");

        Assert.Contains("ProgramImgTitle (TextView): \"Code of conduct\"", screen);
        Assert.Contains("webView1 (WebView): https://meetup.example/code-of-conduct", screen);

        screen = Phone.Run("tap txtGlobeIcon");

        Assert.Contains("sent to another app: Intent { act=android.intent.action.CHOOSER of Intent { act=android.intent.action.SEND typ=text/plain text=\"https://meetup.example/code-of-conduct\"", screen);

        // A link of another app's scheme is offered to that app; this phone has none for it.
        screen = Phone.Run("swipe viewPager left");

        Assert.Contains("ProgramImgTitle (TextView): \"Remote room\"", screen);
        Assert.Contains("Do you want to open this url in external application?", screen);

        screen = Phone.Run("tap positive");

        Assert.Contains("toast: No app on this phone can open this link.", screen);

        // The first item's video goes to the phone's player.
        Phone.Run("swipe viewPager right");
        screen = Phone.Run("swipe viewPager right");

        Assert.Contains("InformationHeaderTitleWitLinkIcon (TextView): \"Welcome\"", screen);

        screen = Phone.Run("item gridview 0");

        Assert.Contains("sent to another app: Intent { act=android.intent.action.VIEW dat=https://files.example/meetup/last-year.mp4 typ=video/* }", screen);

        // The drawer's refresh sends the views to the settings' address.
        Phone.Run("tap txtBackIcon");
        ((DrawerBaseActivity)Host.Top).CheckTimer();
        using var http = new HttpClient();
        var views = new JsonArray();
        for (int i = 0; i < 50 && views.Count < 3; i++)
        {
            Thread.Sleep(200);
            views = JsonNode.Parse(http.GetStringAsync(Server.Url + "/_test/usage?type=Information").Result).AsArray();
        }
        var ids = views.Select(v => (string)v["ItemId"]).ToList();
        Assert.Contains("7001", ids);
        Assert.Contains("7002", ids);
        Assert.Contains("7003", ids);
    }

    [Fact]
    public void AFileGoesToThePhonesViewerAndAPlaceToTheMap()
    {
        var screen = JoinSummit();
        OpenMenu(screen, "Venue");

        screen = Phone.Run("item InformationListView 0");

        Assert.Contains("ProgramImgTitle (TextView): \"Venue map\"", screen);
        Assert.Contains("pdfLblTxt (TextView): \"Open the document\"", screen);

        screen = Phone.Run("tap pdfImageLayout");

        Assert.Contains("dat=https://files.example/summit/venue-map.pdf typ=application/pdf", screen);

        // Share or open the document: Cancel does neither.
        screen = Phone.Run("tap SharePdf");

        Assert.Contains("[2] Cancel", screen);

        screen = Phone.Run("item dialog 2");

        Assert.DoesNotContain("sent to another app", screen);

        screen = Phone.Run("swipe viewPager left");

        Assert.Contains("addressTitle (TextView): \"Bryggen 1, Bergen\"", screen);

        screen = Phone.Run("tap addressTitle");

        Assert.StartsWith("== MapActivity ==", screen);
        Assert.Contains("marker Bryggen 1 (60.3975, 5.3237)", screen);

        // Without its coordinates a place is not on the map.
        Phone.Run("back");
        Phone.Run("swipe viewPager left");
        screen = Phone.Run("tap addressTitle");

        Assert.StartsWith("== InformationDetailsSlideActivity ==", screen);
        Assert.Contains("addressTitle (TextView): \"Torget 1, Bergen\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void AnItemLinkedFromASessionOpensOnItsOwn()
    {
        MeetupInformation();
        Phone.Run("tap txtBackIcon");
        Phone.Run("item recyclerView_menu 0");
        Phone.Run("wait");
        var screen = Phone.Run("item recyclerView 1");

        Assert.Contains("txt_programInformationTitle (TextView): \"Welcome and introductions\"", screen);
        Assert.Contains("listView_linkedInfo (NonScrollableListView): 1 rows", screen);

        screen = Phone.Run("item listView_linkedInfo 0");

        Assert.StartsWith("== InformationDetailsSingleActivity ==", screen);
        Assert.Contains("InformationHeaderTitle (TextView): \"Grace Hopper\"", screen);
        Assert.Contains("SpeakerTittle (TextView): \"Language designer\"", screen);

        screen = Phone.Run("tap txtBackIcon");

        Assert.Contains("txt_programInformationTitle (TextView): \"Welcome and introductions\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }
}
