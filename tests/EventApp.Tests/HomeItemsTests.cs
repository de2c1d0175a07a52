using AndroidStub;
using EventApp.Core.HelperClasses;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The home screen's items (text, single choice, multiple choice, plain) opened from the
/// joined event's home, their answers posted to the stand-in server and shown again.
/// </summary>
public class HomeItemsTests : AppTest
{
    // Font Awesome marks of the option rows: a picked single choice shows a dot, a picked multiple choice a check.
    private const string Dot = "\uf111", Check = "\uf00c";

    public HomeItemsTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Signs up and joins the seed's Community Meetup, closes the drawer and returns the home screen.
    /// </summary>
    private string Home()
    {
        JoinMeetup();
        return Phone.Run("back");
    }

    private static string Row(string screen, string text) => screen.Split('\n').Single(l => l.Contains("] ") && l.EndsWith(text));

    private static string Auth() => SecureStorageWrapper.GetAuthToken(SecureStorageWrapper.GetCurrentAppId().Result);

    [Fact]
    public void EachItemTypeOpensItsScreen()
    {
        var screen = Home();
        Assert.Contains("BrandTable (ListView): 9 rows", screen);

        screen = Phone.Run("item BrandTable 1");
        Assert.StartsWith("== BrandTextActionActivity ==", screen);
        Assert.Contains("txtTitle (TextView): \"What brings you here?\"", screen);
        Assert.Contains("txt_anony (TextView): \"Anonymous\"", screen);
        Assert.DoesNotContain("ViewResponce", screen);

        Phone.Run("back");
        screen = Phone.Run("item BrandTable 2");
        Assert.StartsWith("== BrandChoiceActionActivity ==", screen);
        Assert.Contains("ListItem (NestedListView): 3 rows", screen);
        Assert.Contains("ViewResponce (TextView): \"View results\"", screen);

        Phone.Run("back");
        screen = Phone.Run("item BrandTable 8");
        Assert.StartsWith("== BrandMultipleChoiceActionActivity ==", screen);
        Assert.Contains("ListDialogItem (NestedListView): 3 rows", screen);
        Assert.DoesNotContain("ViewResponce", screen);

        // A plain item: links in its description; one without a description shows just its title.
        Phone.Run("back");
        screen = Phone.Run("item BrandTable 3");
        Assert.StartsWith("== BrandNoActionActivity ==", screen);
        Assert.Contains("links: [0] \"+4751000000\" [1] \"info@harbour.example\"", screen);
        Phone.Run("back");
        screen = Phone.Run("item BrandTable 4");
        Assert.Contains("txtTitle (TextView): \"Thank you to our partners\"", screen);
        Assert.DoesNotContain("txtDescription", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public async Task AnswersArePostedAndShowAgainWhenReopened()
    {
        Home();

        // Text: an empty answer is refused; a sent one is posted and the field cleared; a draft kept by the back arrow.
        Phone.Run("item BrandTable 5");
        Assert.Contains("toast: Please write an answer first.", Phone.Run("tap SendResponce"));
        Phone.Run("type txtAnswer Who funds the harbour?");
        Assert.Contains("Response successfully posted.", Phone.Run("tap SendResponce"));
        Phone.Run("tap positive");
        Phone.Run("type txtAnswer And who builds it?");
        Phone.Run("tap txtBackIcon");
        var screen = Phone.Run("item BrandTable 5");
        Assert.Contains("txtAnswer (EditText): \"And who builds it?\"", screen);
        screen = Phone.Run("tap ViewResponce");
        Assert.StartsWith("== DialogViewResponceActivity ==", screen);
        var page = screen.Split('\n').Single(l => l.Contains("informationWebViewAttend")).Split("): ")[1];
        using (var http = new HttpClient())
        {
            Assert.Contains("<li>Who funds the harbour?</li>", await http.GetStringAsync(page));
        }
        Phone.Run("back");
        Phone.Run("back");

        // Single choice: Send wants a tapped option, also when one is shown picked from before.
        Phone.Run("item BrandTable 2");
        Assert.Contains("toast: Please select an option.", Phone.Run("tap SendResponce"));
        Phone.Run("item ListItem 1");
        Assert.Contains("Response successfully posted.", Phone.Run("tap SendResponce"));
        Phone.Run("tap positive");
        Phone.Run("back");
        screen = Phone.Run("item BrandTable 2");
        Assert.Contains(Dot, Row(screen, "| Design"));
        Assert.DoesNotContain(Dot, Row(screen, "| APIs"));
        Assert.Contains("toast: Please select an option.", Phone.Run("tap SendResponce"));
        Phone.Run("back");

        // Multiple choice: nothing picked is refused; a tap picks, a second tap unpicks.
        Phone.Run("item BrandTable 7");
        Assert.Contains("toast: Please select at least one option.", Phone.Run("tap SendResponce"));
        Phone.Run("item ListDialogItem 0");
        Phone.Run("item ListDialogItem 2");
        Phone.Run("item ListDialogItem 0");
        Assert.Contains("Response successfully posted.", Phone.Run("tap SendResponce"));
        Phone.Run("tap positive");
        Phone.Run("back");
        screen = Phone.Run("item BrandTable 7");
        Assert.Contains(Check, Row(screen, "Data"));
        Assert.DoesNotContain(Check, Row(screen, "Cloud"));
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public async Task TheServerKeepsThePickedChoicesAndRefusesWhatTheItemDoesNotTake()
    {
        Home();
        var api = APIClient.getInstance();
        var store = SQLClient.getInstance();

        Assert.Equal("success", await api.BrandPostOptionFeedback(Auth(), 8, new List<string> { "81", "84" }));
        // A single choice takes one option of its own; a text item no empty answer.
        Assert.Equal("failed", await api.BrandPostOptionFeedback(Auth(), 3, new List<string> { "31", "32" }));
        Assert.Equal("failed", await api.BrandPostOptionFeedback(Auth(), 3, new List<string> { "81" }));
        Assert.Equal("failed", await api.BrandPostTextFeedback(Auth(), 2, " "));

        // The next fetch of the list, with nothing kept on the phone, has the picks from the server.
        store.deleteAllBrand();
        Assert.Equal("success", await api.GetBrandList(Auth()));
        Assert.Equal(new[] { 81, 84 }, store.GetBrandOptionItem(8).Where(o => o.IsSelected == 1).Select(o => o.subBrandId));
        Assert.All(store.GetBrandOptionItem(3), o => Assert.Equal(0, o.IsSelected));
    }

    [Fact]
    public void TheItemDetailsScreenShowsAnItemThoughNothingStartsIt()
    {
        Home();

        Host.StartActivity(new Android.Content.Intent { ComponentType = typeof(BrandDetailsActivity) }.PutExtra("BrandId", "3"));
        var screen = Phone.Run("screen");

        Assert.StartsWith("== BrandDetailsActivity ==", screen);
        Assert.Contains("txtTitle (TextView): \"Favourite track\"", screen);
        Assert.Contains("txtIcon (TextView): \"\uf080\"", screen);
        Assert.Contains("txtDescription (TextView): \"Which track are you looking forward to?\"", screen);
    }
}
