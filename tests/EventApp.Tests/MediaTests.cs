using System.Net.Http;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The image gallery, the live streams and their players (the device's player shows what it plays and its
/// state; picture-in-picture is a small window the device names), virtual meetings, and the media of sessions and
/// information.
/// </summary>
public class MediaTests : AppTest
{
    public MediaTests(StandInServer server) : base(server)
    {
    }

    /// <summary>Signs up and joins the event found by its code; returns its home screen.</summary>
    string Join(string code)
    {
        var screen = SignUpWithoutPassword();
        // Sign-up may end on another screen first; one wait lets it reach the event-code screen,
        // and nothing checks that it did, so later steps would act on whatever screen is shown.
        if (!screen.StartsWith("== AddEventActivity =="))
        {
            Phone.Run("wait");
        }
        Phone.Run("type event_code_edittext " + code);
        Phone.Run("tap eventSearchButton");
        Phone.Run("tap btn_JoinNow");
        // The join's result arrives asynchronously, so the home screen is read only after a wait;
        // the assert stops the test at the join rather than later in the menu lookup.
        screen = Phone.Run("wait");
        Assert.StartsWith("== BrandActivity ==", screen);
        return screen;
    }

    /// <summary>Taps the drawer's menu row with this title.</summary>
    string Menu(string screen, string title)
    {
        // Menu rows appear in the screen text only while the drawer is open, so a closed drawer is
        // opened first and its new screen is searched instead.
        if (!screen.Contains("recyclerView_menu"))
        {
            screen = Phone.Run("tap txtSliderIcon");
        }
        // Rows render as "[index] ... | title"; the text between the leading bracket and the first
        // ']' is the list position, so "[4] icon | Watch Live" gives "4". First throws when no row
        // ends with the title, which fails the test at this lookup.
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("| " + title));
        Phone.Run("item recyclerView_menu " + row[1..row.IndexOf(']')]);
        // The chosen entry loads its screen asynchronously, so the text returned is read after a
        // wait.
        return Phone.Run("wait");
    }

    [Fact]
    public void GalleryShowsTheEventsImagesAndOpensThemZoomableTurnedToTheirShape()
    {
        var screen = Menu(Join("HARBOUR-LIVE"), "Image Gallery");

        Assert.StartsWith("== ImageGalleryActivity ==", screen);
        Assert.Contains("galleryGridView (GridView): 3 rows", screen);
        Assert.Contains("[0] The quay at dusk", screen);
        Assert.Contains("[1] The lighthouse", screen);

        // A wide image turns the viewer to landscape, a tall one keeps it portrait.
        screen = Phone.Run("item galleryGridView 0");
        Assert.StartsWith("== ZoomImgActivity (landscape) ==", screen);
        Assert.Matches("\\(TouchImageView\\): http://127\\.0\\.0\\.1:\\d+/gallery/304/quay\\.bmp", screen);
        Phone.Run("back");
        screen = Phone.Run("item galleryGridView 1");
        Assert.StartsWith("== ZoomImgActivity ==", screen);
        Assert.Contains("/gallery/304/lighthouse.bmp", screen);
    }

    [Fact]
    public void AnEventWithoutImagesShowsAnEmptyGallery()
    {
        var screen = Menu(Join("REMOTE-WORKSHOP"), "Image Gallery");

        Assert.Contains("galleryGridView (GridView): 0 rows", screen);
        Assert.Contains("txtNoImages (TextView): \"No images yet.\"", screen);
    }

    [Fact]
    public void LiveStreamPlaysInTheDevicesPlayerGoesToPictureInPictureAndClosesWhenTheEventChanges()
    {
        var screen = Menu(Join("HARBOUR-LIVE"), "Watch Live");

        Assert.StartsWith("== PictureinPictureActivity ==", screen);
        Assert.Contains("videoView (VideoView): playing HLS stream https://stream.example/harbour-live/index.m3u8", screen);
        // Each tap toggles the player, so the second tap returns it to playing.
        Assert.Contains("paused HLS stream", Phone.Run("tap play_pauseControl"));
        Assert.Contains("playing HLS stream", Phone.Run("tap play_pauseControl"));

        // Back shrinks the player to its small window; the device opens it again.
        screen = Phone.Run("back");
        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.Contains("[picture-in-picture] PictureinPictureActivity: videoView (VideoView): playing HLS stream", screen);
        // The pip command brings the small window back to full screen.
        Assert.StartsWith("== PictureinPictureActivity ==", Phone.Run("pip"));
        Phone.Run("tap play_pictureinpicture");

        // Joining another event sends the kill broadcast: the player's receiver closes it.
        Phone.Run("tap txtSliderIcon");
        Phone.Run("tap change_eventTitle");
        // The inherited two-argument Join picks the named event from the event-choice screen that
        // change_eventTitle opened.
        Join(Phone.Run("wait"), "Community Meetup");
        screen = Phone.Run("wait");
        Assert.Contains("Community Meetup", screen);
        Assert.DoesNotContain("[picture-in-picture]", screen);
    }

    [Fact]
    public void AStreamNotStartedYetTellsWhenItStartsAndPlaysNothing()
    {
        var screen = Menu(Join("HARBOUR-KEYNOTE"), "Watch Live");

        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.Contains("The stream starts ", screen);
        // Dismissing the start-time notice opens no player.
        Assert.DoesNotContain("VideoPlayerFloatingActivity", Phone.Run("tap positive"));
    }

    [Fact]
    public void SessionVideoPlaysInTheFloatingPlayer()
    {
        JoinMeetup();
        Phone.Run("item recyclerView_menu 0");
        Phone.Run("wait");
        // These list positions lead from the programme to one session and depend on the order of
        // the seed's data.
        Phone.Run("item recyclerView 2");
        Phone.Run("item recyclerView 4");
        var screen = Phone.Run("wait");
        Assert.Contains("txt_programInformationTitle (TextView): \"Design systems in practice\"", screen);

        screen = Phone.Run("tap txt_playIcon");
        Assert.StartsWith("== VideoPlayerFloatingActivity ==", screen);
        Assert.Contains("mWebview (WebView): file:///android_asset/youtubeplayer.html?videoId=ds-in-practice-2030 \"YouTube player\"", screen);

        // The close button stops it (the page is blanked) and leaves the player.
        screen = Phone.Run("tap txtVideoClose");
        Assert.StartsWith("== ProgramDetailsSlideActivity ==", screen);
        Assert.DoesNotContain("[picture-in-picture]", screen);
    }

    [Fact]
    public void VirtualMeetingJoinsOnThePhoneOrSignsInAComputerByItsCode()
    {
        var home = Join("REMOTE-WORKSHOP");
        var screen = Menu(home, "Watch Webinar");

        Assert.StartsWith("== VirtualMeetingHelperActivity ==", screen);
        Assert.Contains("phonetxt (TextView): \"Join on this phone\"", screen);
        Assert.Contains("computertxt (TextView): \"Join on a computer: scan its QR code\"", screen);

        // On this phone: the meeting's link in the in-app browser, the helper closed.
        screen = Phone.Run("tap phonetxt");
        Assert.StartsWith("== WebviewActivity ==", screen);
        Assert.Contains("https://meet.example/j/8812345", screen);
        Phone.Run("back");

        // On a computer: the scanner signs in the page showing the meeting's code.
        screen = Menu(Phone.Run("screen"), "Watch Webinar");
        screen = Phone.Run("tap computertxt");
        Assert.StartsWith("== QRScannerActivity ==", screen);
        Assert.Contains("txtHeading (TextView): \"Online events\"", screen);
        Phone.Run("scan 7e3b9d21-5a4c-4f08-b6e2-1c9a8d7f3e54");
        using var http = new HttpClient();
        Assert.Contains("Lovelace", http.GetStringAsync(Server.Url + "/_test/webaccess?guid=7e3b9d21-5a4c-4f08-b6e2-1c9a8d7f3e54").Result);
    }

    [Fact]
    public void SessionAndInformationMediaOpenFullViewOrTheVideoApp()
    {
        JoinMeetup();
        Phone.Run("item recyclerView_menu 0");
        Phone.Run("wait");
        Phone.Run("item recyclerView 2");
        Phone.Run("item recyclerView 3");
        var screen = Phone.Run("wait");
        Assert.Contains("gridViewProgramMedia (GridViewNoScroll): 2 rows", screen);

        screen = Phone.Run("item gridViewProgramMedia 0");
        Assert.StartsWith("== MediaFullViewActivity ==", screen);
        Assert.Contains("txtImageTitle (TextView): \"The API timeline\"", screen);
        Assert.Contains("imageView (TouchImageView): https://files.example/meetup/api-timeline.png", screen);
        Phone.Run("back");
        screen = Phone.Run("item gridViewProgramMedia 1");
        // A video medium is not played inside the app but handed to another app as a VIEW intent
        // with a video type.
        Assert.Contains("sent to another app: Intent { act=android.intent.action.VIEW dat=https://files.example/meetup/api-demo.mp4 typ=video/* }", screen);

        // The information page Welcome: its image medium.
        Phone.Run("back");
        // Two backs leave the media and session screens before menu row 1 opens the information
        // pages.
        Phone.Run("back");
        Phone.Run("item recyclerView_menu 1");
        Phone.Run("wait");
        Phone.Run("item itemsRecyclerView 0");
        Phone.Run("wait");
        screen = Phone.Run("item gridview 1");
        Assert.StartsWith("== MediaFullViewActivity ==", screen);
        Assert.Contains("txtImageTitle (TextView): \"The crowd\"", screen);
    }
}
