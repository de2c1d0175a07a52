using EventApp.Core;
using RenleDex.LauncherLib;
using RenleDex.LauncherLib.DB;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The launcher build ("LauncherMode": true) - an app added by its code on the first
/// start, then My Apps with a second app, opening and switching between them.
/// </summary>
public class LauncherTests : AppTest, IDisposable
{
    public LauncherTests(StandInServer server) : base(server)
    {
        AppSettings.Current.LauncherMode = true;
    }

    public new void Dispose()
    {
        AppSettings.Current.LauncherMode = false;
        base.Dispose();
    }

    /// <summary>From an app's home: the event choice, its help pop-up and back to My Apps.</summary>
    private string OpenMyApps()
    {
        Phone.Run("tap txtSelectEventIcon");
        Phone.Run("tap helpIcon");
        return Phone.Run("tap HelpLayout");
    }

    /// <summary>Harbour Events signed up in the Community Meetup, then Fjord Forum added in My Apps (not opened yet).</summary>
    private void HarbourAndFjordInMyApps()
    {
        Phone.Start();
        Phone.Run("type editTextSearch harbour");
        Phone.Run("tap txtSearch");
        Join(SignUpByEmail("ada@example.org"), "Community Meetup");
        Phone.Run("wait");
        OpenMyApps();
        Phone.Run("type mTxtAppCode fjord");
        Phone.Run("tap imageSearchIcon");
        Phone.Run("tap positive");
    }

    [Fact]
    public void FirstStartAddsTheAppOfACodeAndOpensItsSignUp()
    {
        var screen = Phone.Start();
        Assert.StartsWith("== RenledexGoActivity ==", screen);

        screen = Phone.Run("tap txtSearch");
        Assert.Contains("Please enter the app code.", screen);
        Phone.Run("tap positive");
        Phone.Run("type editTextSearch nope");
        screen = Phone.Run("tap txtSearch");
        Assert.StartsWith("== RenledexGoActivity ==", screen);
        Assert.Contains("This app is not published. Please check the app code.", screen);
        Assert.Empty(LauncherSQLClient.GetInstance().GetMyAllApps());

        Phone.Run("tap positive");
        Phone.Run("type editTextSearch harbour");
        screen = Phone.Run("tap txtSearch");
        Assert.StartsWith("== MainActivity ==", screen);
        Assert.Contains("image_app_icon (ImageView): https://files.example/harbour/icon.png", screen);
        var app = Assert.Single(LauncherSQLClient.GetInstance().GetMyAllApps());
        Assert.Equal(("1001", "Harbour Events"), (app.EncryptedAppId, app.Name));

        screen = SignUpByEmail("ada@example.org");
        Assert.StartsWith("== AddEventActivity ==", screen);
        Assert.Equal("1001", LauncherApp.GetActiveAppIdFromDB(MobileOS.Android));
    }

    [Fact]
    public void MyAppsAddsASecondAppAndSwitchesBetweenThemEachOnItsOwnDatabase()
    {
        Phone.Start();
        Phone.Run("type editTextSearch harbour");
        Phone.Run("tap txtSearch");
        Join(SignUpByEmail("ada@example.org"), "Community Meetup");
        var screen = Phone.Run("wait");
        Assert.Contains("txtEventName (TextView): \"Community Meetup\"", screen);

        screen = OpenMyApps();
        Assert.StartsWith("== WelcomeActivity ==", screen);
        Assert.Contains("listview (ListView): 1 rows", screen);
        Phone.Run("type mTxtAppCode nope");
        screen = Phone.Run("tap imageSearchIcon");
        Assert.Contains("No such app exists.", screen);
        Phone.Run("tap positive");
        Phone.Run("type mTxtAppCode fjord");
        screen = Phone.Run("tap imageSearchIcon");
        Assert.Contains("Fjord Forum was added to My Apps.", screen);
        screen = Phone.Run("tap positive");
        Assert.Contains("[0] Harbour Events", screen);
        Assert.Contains("[1] Fjord Forum", screen);

        // The second app signs up on its own, with its own events.
        screen = Phone.Run("item listview 1");
        screen = screen.StartsWith("== MainActivity ==") ? screen : Phone.Run("wait");
        Assert.Contains("image_app_icon (ImageView): https://files.example/fjord/icon.png", screen);
        screen = SignUpByEmail("ada@example.org");
        Assert.Contains("Fjord Forum 2031", screen);
        Assert.DoesNotContain("Community Meetup", screen);
        Join(screen, "Fjord Forum 2031");
        screen = Phone.Run("wait");
        Assert.Contains("txtEventName (TextView): \"Fjord Forum 2031\"", screen);

        // Back to the first app, straight to its home.
        OpenMyApps();
        screen = Phone.Run("item listview 0");
        screen = screen.StartsWith("== BrandActivity ==") ? screen : Phone.Run("wait");
        Assert.Contains("txtEventName (TextView): \"Community Meetup\"", screen);
        Assert.True(File.Exists(Path.Combine(Phone.DataDir, "EventApp_56_1001.sqlite")));
        Assert.True(File.Exists(Path.Combine(Phone.DataDir, "EventApp_56_1002.sqlite")));

        // The app opened last is the one a later start opens.
        screen = StartAgain();
        screen = screen.StartsWith("== BrandActivity ==") ? screen : Phone.Run("wait");
        Assert.Contains("txtEventName (TextView): \"Community Meetup\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void MyAppsRemovesAnAppAfterItsConfirmation()
    {
        HarbourAndFjordInMyApps();

        // The row's own remove icon asks first; Yes removes the app from the list and the launcher's database.
        var screen = Phone.Run("tap txtDetailArrow#1");
        Assert.Contains("Do you want to remove this app and its data?", screen);
        screen = Phone.Run("tap positive");
        Assert.Contains("listview (ListView): 1 rows", screen);
        Assert.Equal("Harbour Events", Assert.Single(LauncherSQLClient.GetInstance().GetMyAllApps()).Name);

        screen = Phone.Run("item listview 0");
        screen = screen.StartsWith("== BrandActivity ==") ? screen : Phone.Run("wait");
        Assert.Contains("txtEventName (TextView): \"Community Meetup\"", screen);
    }

    [Fact]
    public void APushForAnotherAppSwitchesToIt()
    {
        HarbourAndFjordInMyApps();
        var screen = Phone.Run("item listview 1");
        screen = screen.StartsWith("== MainActivity ==") ? screen : Phone.Run("wait");
        Join(SignUpByEmail("ada@example.org"), "Fjord Forum 2031");
        Phone.Run("wait");
        OpenMyApps();
        screen = Phone.Run("item listview 0");
        screen = screen.StartsWith("== BrandActivity ==") ? screen : Phone.Run("wait");
        Assert.Contains("txtEventName (TextView): \"Community Meetup\"", screen);

        // A chat message in Fjord Forum: its notification opens My Apps, which opens that app.
        screen = Phone.Run("push type=chat applicationid=1002 instanceid=401 cid=c1 messageid=m1 item_id=5 message=Hi from the forum");
        Assert.Contains("[notification 0]", screen);
        screen = Phone.Run("notification 0");
        screen = screen.Contains("Fjord Forum 2031") ? screen : Phone.Run("wait");
        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.Contains("txtEventName (TextView): \"Fjord Forum 2031\"", screen);
        Assert.Equal("1002", LauncherApp.GetActiveAppIdFromDB(MobileOS.Android));

        // One for an app that is not in My Apps opens My Apps and leaves the choice to the user.
        Phone.Run("push type=chat applicationid=1009 instanceid=501 cid=c2 messageid=m2 item_id=6 message=Hi from elsewhere");
        screen = Phone.Run("notification 0");
        Assert.StartsWith("== WelcomeActivity ==", screen);
        Assert.DoesNotContain("! crash", screen);
    }
}
