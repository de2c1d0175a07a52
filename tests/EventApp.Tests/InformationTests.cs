using Xunit;

namespace EventApp.Tests;

/// <summary>
/// Issue 8: the event's information as a user reaches it - menu Information with its folders and
/// items, a folder's list and the pager of pages, pinned folders in the drawer, links, files and
/// places, and the views counted.
/// </summary>
public class InformationTests : AppTest
{
    public InformationTests(StandInServer server) : base(server)
    {
    }

    /// <summary>Signs up, joins the seed's Community Meetup and opens menu Information.</summary>
    private string MeetupInformation()
    {
        var screen = SignUpWithoutPassword();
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
        Assert.Contains("folderRecyclerView (RecyclerView): 2 rows", screen);
        Assert.Contains("Partners", screen);
        Assert.Contains("Speakers", screen);
        Assert.Contains("itemsRecyclerView (RecyclerView): 3 rows", screen);
        Assert.Contains("| Welcome", screen);

        // The crew's notes are for the crew's group only.
        screen = Phone.Run("item folderRecyclerView 1");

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
}
