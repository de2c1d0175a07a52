using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The event's participants from the menu (search, interest filter), a profile, the
/// leaderboard with a participant's profile and the own points, and points earned from a banner.
/// The tests share one server, so each signs up under its own name and the lists hold the users of
/// the other tests too.
/// </summary>
public class ParticipantTests : AppTest
{
    public ParticipantTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Signs up with the name given, joins the seed's Harbour Summit (workshop B, no dinner,
    /// interest AI) and opens Participants from the menu; returns that screen once synced.
    /// </summary>
    private string OpenParticipantsOfTheSummit(string firstName, string lastName)
    {
        var screen = JoinSummit(firstName, lastName);
        Assert.StartsWith("== BrandActivity ==", screen);
        return OpenMenu(screen, "Participants");
    }

    [Fact]
    public void ParticipantsAreListedSearchedByNameAndFilteredByInterests()
    {
        var screen = OpenParticipantsOfTheSummit("Mary", "Somerville");

        Assert.StartsWith("== ParticipantActivity ==", screen);
        // The seed's participants of the event and the users who joined it; one without a name is left out.
        Assert.Contains("MS | Mary Somerville", screen);
        Assert.Contains("GH | Grace Hopper | Harbour Labs | Chief Engineer", screen);
        Assert.Contains("Katherine Johnson | Orbit Analytics | Mathematician", screen);
        Assert.DoesNotContain("Linus Berg", screen);

        screen = Phone.Run("type editSearch gr");
        Assert.Contains("searchedParticipantListView (ListView)", screen);
        Assert.Contains("GH | Grace Hopper", screen);
        Assert.DoesNotContain("Alan Turing", screen);

        screen = Phone.Run("type editSearch zz");
        Assert.Contains("searchedParticipantListView (ListView): 0 rows", screen);
        Assert.Contains("emptyList (TextView): \"No participants match.\"", screen);

        Phone.Run("type editSearch ");
        Phone.Run("tap txtFilterIcon");
        Phone.Run("tap Choose interests");
        Phone.Run("tap Design");
        screen = Phone.Run("tap OK");

        Assert.Contains("txtFilterCount (TextView): \"1\"", screen);
        Assert.Contains("Katherine Johnson | Orbit Analytics | Mathematician", screen);
        Assert.DoesNotContain("Alan Turing", screen);
        Assert.DoesNotContain("Mary Somerville", screen);

        // "Like me" filters by the user's own interest, AI.
        Phone.Run("tap txtFilterIcon");
        Phone.Run("tap Show participants with my interests");
        screen = Phone.Run("tap OK");

        Assert.Contains("Alan Turing", screen);
        Assert.Contains("Mary Somerville", screen);
        Assert.DoesNotContain("Katherine Johnson", screen);

        screen = Phone.Run("tap clearAllFilterLink");
        Assert.Contains("Katherine Johnson", screen);
        Assert.DoesNotContain("clearAllFilterText", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void AParticipantOpensTheirProfileWhichAddsThemToTheContacts()
    {
        var screen = OpenParticipantsOfTheSummit("Emmy", "Noether");

        screen = Phone.Run("item StickListHeaderListView " + Row(screen, "Grace Hopper"));

        Assert.StartsWith("== ParticipantDetailsSlideActivity ==", screen);
        Assert.Contains("lblProfileName (TextView): \"Grace Hopper\"", screen);
        Assert.Contains("lbldecsription (TextView): \"Compilers, debugging and teaching. Ask me about the first bug.\"", screen);
        Assert.Contains("lblValuePhone (TextView): \"+47 555 01 234\"", screen);
        Assert.Contains("lstInterest (NestedListView): 2 rows", screen);

        screen = Phone.Run("tap txtAddContact");

        Assert.Contains("sent to another app: Intent { act=android.intent.action.INSERT", screen);
        Assert.Contains("email=grace@harbourlabs.example, name=Grace Hopper", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void TheLeaderboardOpensAParticipantAndTheOwnPointsPerRule()
    {
        OpenParticipantsOfTheSummit("Sofia", "Kovalevskaya");

        var screen = Phone.Run("tap LeaderboardBtn");

        // The user has the welcome points of joining; Grace Hopper leads.
        Assert.Contains("txtparticipantScore (TextView): \"20\"", screen);
        Assert.Contains("[0] 1 | GH | Grace Hopper | Harbour Labs | Chief Engineer | 120 points", screen);
        Assert.Contains("SK | Sofia Kovalevskaya | 20 points", screen);

        // The leader, as the board shows only the top ten and each test's Summit joiner has 20 points.
        screen = Phone.Run("item list " + Row(screen, "Grace Hopper"));
        Assert.StartsWith("== LeaderBoardParticipantActivity ==", screen);
        Assert.Contains("lblProfileName (TextView): \"Grace Hopper\"", screen);

        screen = Phone.Run("tap txtAddContact");
        Assert.Contains("email=grace@harbourlabs.example, name=Grace Hopper", screen);

        Phone.Run("back");
        screen = Phone.Run("tap linearLeaderboardView");

        Assert.StartsWith("== MyPointViewActivity ==", screen);
        Assert.Contains("lblTitle (TextView): \"Sofia Kovalevskaya\"", screen);
        Assert.Contains("txtMyTotalPoints (TextView): \"20 points\"", screen);
        Assert.Contains("[0] Welcome | Earn 20 points for joining the event. | 20 points", screen);
        Assert.Contains("[1] Visit a sponsor | Earn 100 points for each sponsor banner you open. | 0 points", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void ABannerEarnsItsPointsOnceWithTheRewardsToastAndTheLeaderboardShowsThem()
    {
        OpenParticipantsOfTheSummit("Hedy", "Lamarr");

        var screen = Phone.Run("tap imgAdvertise");

        Assert.StartsWith("== WebviewActivity ==", screen);
        Assert.Contains("Congratulations! You passed 100 points.", screen + Phone.Run("wait"));

        // The same banner again earns nothing more, so no toast.
        Phone.Run("back");
        screen = Phone.Run("tap imgAdvertise") + Phone.Run("wait");
        Assert.DoesNotContain("Congratulations", screen);

        // Opened again, the screen fetches the leaderboard from the server.
        Phone.Run("back");
        Phone.Run("tap txtSliderIcon");
        Phone.Run("item recyclerView_menu " + Row(Phone.Run("screen"), "| Participants"));
        Phone.Run("wait");
        screen = Phone.Run("tap LeaderboardBtn");

        Assert.Contains("txtparticipantScore (TextView): \"120\"", screen);
        Assert.Contains("HL | Hedy Lamarr | 120 points", screen);
    }

    [Fact]
    public void AnEventWithoutGamificationOrInterestsHasNoLeaderboardTabOrFilter()
    {
        var screen = SignUpWithoutPassword("Lise", "Meitner");
        screen = screen.StartsWith("== AddEventActivity ==") ? screen : Phone.Run("wait");
        Phone.Run("type event_code_edittext PARTNER-7Q4");
        Phone.Run("tap eventSearchButton");
        Phone.Run("tap btn_JoinNow");
        screen = Phone.Run("wait");
        Phone.Run("item recyclerView_menu " + Row(screen, "| Participants"));
        screen = Phone.Run("wait");

        Assert.StartsWith("== ParticipantActivity ==", screen);
        Assert.Contains("Linus Berg | Partner Co | Partner Manager", screen);
        Assert.Contains("LM | Lise Meitner", screen);
        Assert.DoesNotContain("Alan Turing", screen);
        Assert.DoesNotContain("LeaderboardBtn", screen);
        Assert.DoesNotContain("txtFilterIcon", screen);
        Assert.DoesNotContain("imgAdvertise", screen);
    }
}
