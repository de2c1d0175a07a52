/*
 * Drives the app through a scripted phone after sign-up: the event list, an event found by its
 * typed code, a code-only event reached through a link, and the joining steps (group questions,
 * then interests) that come before the home screen. Each test starts with SignedUp, then feeds
 * commands to Phone.Run and asserts on the screen text each command returns.
 */
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// After sign-up the event list; an event found by its code, shown and joined;
/// group questions and interests before the home screen.
/// </summary>
public class EventChoiceTests : AppTest
{
    public EventChoiceTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Signs up without a password and returns the event list. If the first screen is not yet
    /// AddEventActivity, one more wait is given and its screen is returned as it is, so a slow
    /// start fails at the caller's asserts and not here.
    /// </summary>
    string SignedUp(string firstName, string lastName)
    {
        var screen = SignUpWithoutPassword(firstName, lastName);
        return screen.StartsWith("== AddEventActivity ==") ? screen : Phone.Run("wait");
    }

    [Fact]
    public void AnEventFoundByItsCodeIsShownAndJoined()
    {
        var screen = SignedUp("Eva", "Holm");

        Assert.StartsWith("== AddEventActivity ==", screen);
        // Only two rows, although Partner Day exists too: that event stays out of the list until
        // its code is entered.
        Assert.Contains("eventListRecyclerView (RecyclerView): 2 rows", screen);
        // Newest first; the dates as the current language writes them.
        Assert.Matches(@"\[0\] Community Meetup \| Sep 0?3 .*\| Stavanger", screen);
        Assert.Matches(@"\[1\] Harbour Summit 2030 \| Jun 10 - .*\| Bergen", screen);
        Assert.DoesNotContain("Partner Day", screen);

        // This code is one character off the event's code, so the search must answer with the
        // not-found message and stay on the list.
        Phone.Run("type event_code_edittext PARTNER-7Q5");
        screen = Phone.Run("tap eventSearchButton");

        Assert.StartsWith("== AddEventActivity ==", screen);
        Assert.Contains("No event has this code.", screen);

        // Dismisses the not-found message before the right code is typed.
        Phone.Run("tap ok");
        Phone.Run("type event_code_edittext PARTNER-7Q4");
        screen = Phone.Run("tap eventSearchButton");

        Assert.StartsWith("== EventDetailActivity ==", screen);
        Assert.Contains("txtEvent_Title (TextView): \"Partner Day\"", screen);
        Assert.Contains("txt_StreetAddress (TextView): \"Strandkaien 4\"", screen);

        screen = Phone.Run("tap btn_JoinNow");

        // Either screen counts as a finished join; the test only needs to see no crash.
        Assert.Matches("^== (FormsEntryActivity|BrandActivity) ==", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void JoiningAnEventAsksItsGroupQuestionsAndInterestsFirst()
    {
        var screen = SignedUp("Jon", "Berg");

        Assert.Contains("[1] Harbour Summit 2030", screen);

        screen = Phone.Run("item eventListRecyclerView 1");

        Assert.StartsWith("== EventDetailActivity ==", screen);

        screen = Phone.Run("tap btn_JoinNow");

        Assert.StartsWith("== GroupSelectionActivity ==", screen);
        Assert.Contains("QuestionTextView (TextView): \"Pick your workshop\"", screen);
        Assert.Contains("[0] Workshop A: building APIs | 2 seats left", screen);
        // Next stays disabled until an option is picked.
        Assert.Contains("NextButtonLayout (ConstraintLayout): (tappable) [disabled]", screen);

        Phone.Run("item OptionsRecyclerView 1");
        screen = Phone.Run("tap NextButtonLayout");

        Assert.Contains("QuestionTextView (TextView): \"Join the dinner?\"", screen);
        Assert.Contains("NextButton (TextView): \"DONE\"", screen);

        // Skipping the last question still moves on to the interests.
        screen = Phone.Run("tap SkipButton");

        Assert.StartsWith("== InterestActivity ==", screen);
        Assert.Contains("recyler (RecyclerView): 4 rows", screen);
        Assert.Contains("btn_continue (Button): \"Continue\" [disabled]", screen);

        // Rows 0 and 2 are ticked and the other row shown stays unticked; with a choice made,
        // Continue leads on.
        Phone.Run("item recyler 0");
        screen = Phone.Run("item recyler 2");

        Assert.Contains("rundName (CheckBox): [x] \"AI\"", screen);
        Assert.Contains("rundName (CheckBox): [x] \"Design\"", screen);
        Assert.Contains("rundName (CheckBox): [ ] \"Cloud\"", screen);

        screen = Phone.Run("tap btn_continue");

        Assert.Matches("^== (FormsEntryActivity|BrandActivity) ==", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void ALinkToACodeOnlyEventAsksTheCodeOfALoggedInUser()
    {
        SignedUp("Ola", "Dahl");

        // The event link travels escaped inside the access_url parameter, so its own ? and = do
        // not split the outer query. The event it names needs a code, hence the prompt.
        var screen = Phone.Run("open ixvovik://open/x?access_url=" + Uri.EscapeDataString("ixvovik://open/harbour-events?eventId=302"));

        Assert.StartsWith("== AddEventActivity ==", screen);
        Assert.Contains("accessCodeTitle (TextView): \"This event needs an access code\"", screen);

        Phone.Run("type accessCodeEditText WRONG");
        screen = Phone.Run("tap accessCodeSubmitButton");

        Assert.Contains("Please enter a correct code.", screen);

        // The code that found Partner Day by search also unlocks it here, and the app goes
        // straight to that event's brand screen.
        Phone.Run("type accessCodeEditText PARTNER-7Q4");
        screen = Phone.Run("tap accessCodeSubmitButton");

        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.Contains("txtEventName (TextView): \"Partner Day\"", screen);
    }
}
