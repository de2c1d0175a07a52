using AndroidStub;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The ticket and its QR code, check-in and web access with the scanner (the device's
/// camera shows it a code), and the in-app browser.
/// </summary>
public class TicketTests : AppTest
{
    /// <summary>
    /// Web-access codes for the scanner: the first signs in Partner Day's page, and the second
    /// belongs to Harbour Summit 2030 and must be refused here.
    /// </summary>
    const string PartnerDayWebPage = "5d1f0c3a-7b2e-4c11-9a55-2e8f6b7d9012";
    const string SummitWebPage = "9b7e4a10-3c6d-4f2a-8e91-0d5c2b4f6a37";

    public TicketTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Signs up as Ada Lovelace and joins Partner Day (found by its code), whose menu has Check In,
    /// My Tickets and Web Access; returns its home screen with the drawer open.
    /// </summary>
    string JoinPartnerDay()
    {
        var screen = SignUpWithoutPassword();
        // When sign-up does not land on the event search screen, one wait moves it on to the next
        // screen.
        if (!screen.StartsWith("== AddEventActivity =="))
        {
            screen = Phone.Run("wait");
        }
        if (screen.StartsWith("== SegmentActivity =="))
        {
            // Reached only after the sign-up screen's own wait: the segment questions as SignUpWithoutPassword answers them.
            Phone.Run("type UserResponse Harbour Labs");
            Phone.Run("item UserSelection 1");
            Phone.Run("item UserSelection#1 1");
            Phone.Run("tap buttonNext");
            Phone.Run("wait");
        }
        // Partner Day is found by its code, not picked from a list.
        Phone.Run("type event_code_edittext PARTNER-7Q4");
        Phone.Run("tap eventSearchButton");
        Phone.Run("tap btn_JoinNow");
        screen = Phone.Run("wait");
        Assert.StartsWith("== BrandActivity ==", screen);
        return screen;
    }

    /// <summary>Taps the drawer's menu row with this title.</summary>
    string Menu(string screen, string title)
    {
        // Takes the first trimmed line ending in "| " plus the title and reads the index between
        // its leading '[' and the first ']': "[2] ... | Check In" gives "2". First throws when the
        // drawer has no such row.
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("| " + title));
        Phone.Run("item recyclerView_menu " + row[1..row.IndexOf(']')]);
        return Phone.Run("wait");
    }

    [Fact]
    public void MyTicketShowsItsQrCodeAndTicketTypesAndChecksIn()
    {
        var home = JoinPartnerDay();

        var screen = Menu(home, "My Tickets");

        Assert.StartsWith("== TicketActivity ==", screen);
        Assert.Contains("_eventNameTextView (TextView): \"Partner Day\"", screen);
        // The ticket code is TICKET-302-, then digits, then eight uppercase hex characters.
        Assert.Matches("_qrImageView \\(ImageView\\): QR code \"TICKET-302-\\d+-[0-9A-F]{8}\"", screen);
        Assert.Contains("_ticketsRecyclerView (RecyclerView): 2 rows", screen);
        Assert.Contains("[0] 1 x Partner pass", screen);
        Assert.Contains("[1] 2 x Dinner voucher", screen);

        // The server has the participant checked in: the scanner's check-in now finds it done.
        Phone.Run("back");
        // The current screen is read again after back, so Menu searches the drawer rows that are
        // now shown.
        screen = Menu(Phone.Run("screen"), "Check In");
        screen = Phone.Run("scan CHECKIN-PARTNER-DAY");
        Assert.Contains("You were already checked in.", screen);
    }

    [Fact]
    public void CheckInTakesTheEventsCodeAndRefusesAnother()
    {
        var screen = Menu(JoinPartnerDay(), "Check In");
        Assert.StartsWith("== QRScannerActivity ==", screen);
        Assert.Contains("txtHeading (TextView): \"Check In\"", screen);

        // Scanning another event's check-in code gives an error dialog, and ok dismisses it before
        // the next scan.
        screen = Phone.Run("scan CHECKIN-SUMMIT-2030");
        Assert.Contains("\"CHECKIN-SUMMIT-2030\" is not the check-in code of Partner Day.", screen);
        Phone.Run("tap ok");

        screen = Phone.Run("scan CHECKIN-PARTNER-DAY");
        // The right code checks in, and ok returns to the home screen.
        Assert.Contains("You are checked in. Welcome!", screen);
        screen = Phone.Run("tap ok");
        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void WebAccessSignsInThePageOfThisEventOnly()
    {
        var screen = Menu(JoinPartnerDay(), "Web Access");
        Assert.StartsWith("== QRScannerActivity ==", screen);

        screen = Phone.Run("scan " + SummitWebPage);
        Assert.Contains("This code opens Harbour Summit 2030 on the big screen", screen);
        Phone.Run("tap ok");

        // The code for this event closes the scanner and signs the page in as the user.
        screen = Phone.Run("scan " + PartnerDayWebPage);
        // Back on the home screen, which shows its OK dialog for a closed scanner.
        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.Contains("[dialog]", screen);
        Assert.Equal("Ada Lovelace", WebPageSignedInAs(PartnerDayWebPage));
        // The other event's page stays signed out: the endpoint's non-success answer becomes null.
        Assert.Null(WebPageSignedInAs(SummitWebPage));
    }

    [Fact]
    public void TheInAppBrowserShowsPagesFollowsLinksAndHandsDownloadsToTheDevice()
    {
        JoinPartnerDay();
        // Back leaves the drawer that JoinPartnerDay returns with, so BrandTable's rows can be
        // tapped.
        Phone.Run("back");

        var screen = Phone.Run("item BrandTable 0");
        Assert.StartsWith("== WebviewActivity ==", screen);
        Assert.Contains("txtHeading (TextView): \"Welcome\"", screen);
        Assert.Contains($"InformationWebView (WebView): {Server.Url}/Pages/welcome \"Welcome to Harbour Events\" text: \"Welcome Good to have you here.", screen);

        // Back with no page before it does nothing.
        screen = Phone.Run("tap imgViewBack");
        Assert.Contains($"{Server.Url}/Pages/welcome", screen);

        // Taps the page's first link; imgViewBack then returns to welcome because it is now in the
        // history.
        screen = Phone.Run("tap InformationWebView 0");
        Assert.Contains($"{Server.Url}/Pages/venue \"Venue and travel\" text: \"Venue and travel Partner Day is at Strandkaien 4", screen);
        screen = Phone.Run("tap imgViewBack");
        Assert.Contains($"{Server.Url}/Pages/welcome", screen);

        // The second link is a download, which is handed to the device and not opened in the
        // WebView.
        screen = Phone.Run("tap InformationWebView 1");
        Assert.Contains("toast: Downloading File", screen);
        // The wait lets the download finish before the file under the phone's data directory is
        // read.
        Phone.Run("wait");
        var file = Path.Combine(Phone.DataDir, "sdcard", "Download", "partner-day.ics");
        Assert.Contains("SUMMARY:Partner Day", File.ReadAllText(file));
        // After the download the WebView still shows the welcome page.
        Assert.Contains($"{Server.Url}/Pages/welcome", Phone.Run("screen"));
    }

    [Fact]
    public void AViewersPercentEncodedPdfLinkIsDecodedAndOtherLinksStayAsTheyAre()
    {
        // A url parameter that decodes to a .pdf link is decoded in place, and the rest of the
        // query stays as it was.
        Assert.Equal("https://viewer.example/v?url=https://files.example/a b.pdf&embedded=true",
            Core.Utils.AdjustPdfUrl("https://viewer.example/v?url=https%3A%2F%2Ffiles.example%2Fa%20b.pdf&embedded=true"));
        // A url parameter that is not a PDF stays percent-encoded, and a direct PDF link is
        // returned unchanged.
        Assert.Equal("https://site.example/?url=https%3A%2F%2Fother.example%2Fpage", Core.Utils.AdjustPdfUrl("https://site.example/?url=https%3A%2F%2Fother.example%2Fpage"));
        Assert.Equal("https://files.example/guide.pdf", Core.Utils.AdjustPdfUrl("https://files.example/guide.pdf"));
    }

    [Fact]
    public void OfflineTheTicketSavedOnThePhoneIsShown()
    {
        var home = JoinPartnerDay();
        // Opening My Tickets while online saves the ticket on the phone, and the offline view
        // below depends on that copy.
        Menu(home, "My Tickets");
        Phone.Run("back");

        Host.Online = false;
        try
        {
            var screen = Menu(Phone.Run("screen"), "My Tickets");

            Assert.Contains("No internet connection: this is the ticket saved on the phone.", screen);
            Assert.DoesNotContain("Loading...", screen);
            Assert.Matches("_qrImageView \\(ImageView\\): QR code \"TICKET-302-", screen);
            Assert.Contains("_ticketsRecyclerView (RecyclerView): 2 rows", screen);
            Assert.Contains("[1] 2 x Dinner voucher", screen);
        }
        finally
        {
            // Going back online in finally keeps a failed assertion from leaving later tests
            // offline.
            Host.Online = true;
        }
    }

    string WebPageSignedInAs(string guid)
    {
        using var http = new HttpClient();
        // Blocks on the test endpoint, which is asked which user the page with this guid is signed
        // in as.
        var response = http.GetAsync(Server.Url + "/_test/webaccess?guid=" + guid).Result;
        // The body is the signed-in name, or null when the status is not a success.
        return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : null;
    }
}
