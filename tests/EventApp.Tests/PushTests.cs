using EventApp.Core.HelperClasses;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// Push messages - the device's push token registered with the server after log-on, a
/// message delivered by the device's push service shown as a notification, and its tap routed to
/// the start page's item, a dialogue of the current event or another event.
/// </summary>
public class PushTests : AppTest
{
    public PushTests(StandInServer server) : base(server)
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

    /// <summary>Whose account registered the device's push token with the server, or null.</summary>
    private string TokenRegisteredBy()
    {
        var token = File.ReadAllText(Path.Combine(Phone.DataDir, "push-token"));
        using var http = new HttpClient();
        var response = http.GetAsync(Server.Url + "/_test/pushtoken?token=" + Uri.EscapeDataString(token)).Result;
        return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : null;
    }

    [Fact]
    public void TheDevicesPushTokenIsRegisteredAfterLogOn()
    {
        SetAuthMode("AutoCreateUsernameAndPassword");
        Phone.Start();

        // The app has its token from the first start, but without a log-on it sends nothing.
        Assert.Null(TokenRegisteredBy());

        Phone.Run("type text_input_edit_first_name Ada");
        Phone.Run("type text_input_edit_last_name Lovelace");
        Phone.Run("tap cb_submit");
        Phone.Run("tap btn_submit");
        Phone.Run("wait");

        Assert.Equal("Ada Lovelace", TokenRegisteredBy());
    }

    [Fact]
    public void APushShowsAsNotificationAndItsTapOpensTheStartPagesItem()
    {
        Home();

        var screen = Phone.Run("push instancename=Community Meetup item_id=3 message=Which track are you looking forward to?");
        Assert.Contains("[notification 0] Community Meetup: Which track are you looking forward to?", screen);

        Phone.Run("notification 0");
        screen = Phone.Run("wait");
        Assert.StartsWith("== BrandChoiceActionActivity ==", screen);
        Assert.Contains("txtTitle (TextView): \"Favourite track\"", screen);
        Assert.DoesNotContain("[notification", screen);
    }

    [Fact]
    public void APushForAnotherEventChangesToItAndOpensItsDialogueThenOneForTheCurrentEventOpensDirectly()
    {
        // Partner Day joined by its code, then the Community Meetup.
        SignUpWithoutPassword();
        Phone.Run("type event_code_edittext PARTNER-7Q4");
        Phone.Run("tap eventSearchButton");
        Phone.Run("tap btn_JoinNow");
        Phone.Run("wait");
        Join(Phone.Run("tap change_eventTitle"), "Community Meetup");
        Phone.Run("wait");
        Phone.Run("back");

        Phone.Run("push instanceid=302 instancename=Partner Day item_id=9202 message=Lunch is served");
        Phone.Run("notification 0");
        var screen = Phone.Run("wait");
        Assert.StartsWith("== DialogActivity ==", screen);
        Assert.Contains("txt_tittle (TextView): \"Partner lunch\"", screen);
        Assert.Equal(302, SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result);

        // Partner Day is now the current event: its push opens the dialogue without changing events.
        Phone.Run("push instanceid=302 instancename=Partner Day item_id=9201 message=Questions for the roadmap session");
        screen = Phone.Run("notification 0");
        Assert.StartsWith("== DialogActivity ==", screen);
        Assert.Contains("TittleTextView (TextView): \"Questions for the roadmap session\"", screen);
    }

    [Fact]
    public void APushForAnItemNoLongerOnTheStartPageOpensJustTheStartPage()
    {
        Home();

        Phone.Run("push instancename=Community Meetup item_id=99 message=An item no longer there");
        Phone.Run("notification 0");
        var screen = Phone.Run("wait");

        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.Contains("BrandTable (ListView): 9 rows", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void APushWithoutItsItemIdShowsNoNotification()
    {
        Home();

        var screen = Phone.Run("push instancename=Community Meetup message=Hello");

        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.DoesNotContain("[notification", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void AChatPushForTheCurrentEventOpensTheChatAtItsChannel()
    {
        Home();

        Assert.Contains("[notification 0]", Phone.Run("push type=chat applicationid=1001 instanceid=303 cid=c1 messageid=m1 item_id=5 message=Hi from Grace"));
        Phone.Run("notification 0");
        Phone.Run("wait");
        var screen = Phone.Run("page GetPageType");

        Assert.StartsWith("== ChatWebActivity ==", screen);
        Assert.Contains("\"ChatPageType\":1,\"EntityType\":5,\"EntityId\":\"c1\"", screen);
        Assert.Contains("\"PushMessageId\":\"m1\"", screen);
    }
}
