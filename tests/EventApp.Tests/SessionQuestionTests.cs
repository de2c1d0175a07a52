using Xunit;

namespace EventApp.Tests;

/// <summary>
/// A session's questions (single choice and text) and its evaluation, from the session's
/// detail in the agenda of the seed's Community Meetup.
/// </summary>
public class SessionQuestionTests : AppTest
{
    public SessionQuestionTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Signs up, joins the Community Meetup, opens Program and the session "APIs that age well".
    /// </summary>
    private string OpenSession()
    {
        JoinMeetup();
        Phone.Run("item recyclerView_menu 0");
        Phone.Run("wait");
        Phone.Run("item recyclerView 2");
        Phone.Run("item recyclerView 3");
        Phone.Run("wait");
        return Phone.Run("wait");
    }

    [Fact]
    public void QuestionsAreAnsweredAndPostedAndAnEmptyAnswerIsRefused()
    {
        var screen = OpenSession();
        Assert.Contains("txt_programInformationTitle (TextView): \"APIs that age well\"", screen);
        Assert.Contains("| Which part should the speaker go deeper into?", screen);
        Assert.Contains("| What would you ask the speaker?", screen);

        // Single choice: Send without a pick is refused; a pick is posted and shows when reopened.
        screen = Phone.Run("item lv_programquestionlist 0");
        Assert.StartsWith("== ProgramQuestionsDetailsActivity ==", screen);
        Assert.Contains("listOptions (NestedListView): 3 rows", screen);
        Assert.Contains("toast: Please select an option.", Phone.Run("tap buttonSend"));
        string Deprecation(string s) => s.Split('\n').First(l => l.Contains("Deprecation"));
        var unpicked = Deprecation(screen);
        Phone.Run("item listOptions 1");
        screen = Phone.Run("tap buttonSend");
        Assert.Contains("Your answer has been saved.", screen);
        Assert.StartsWith("== ProgramDetailsSlideActivity ==", Phone.Run("tap positive"));
        screen = Phone.Run("item lv_programquestionlist 0");
        Assert.NotEqual(unpicked, Deprecation(screen));
        Assert.EndsWith(" | Deprecation", Deprecation(screen));
        Phone.Run("back");

        // Text: an empty answer is refused; a typed one is posted and shows when reopened.
        screen = Phone.Run("item lv_programquestionlist 1");
        Assert.Contains("txtAnonymous (TextView): \"Your answer is anonymous.\"", screen);
        Assert.Contains("toast: Please enter your answer.", Phone.Run("tap BtnSubmitResponse"));
        Phone.Run("type txtAnswer How do you version events?");
        Assert.Contains("Thank you, your answer has been submitted.", Phone.Run("tap BtnSubmitResponse"));
        Phone.Run("tap positive");
        screen = Phone.Run("item lv_programquestionlist 1");
        Assert.Contains("txtAnswer (EditText): \"How do you version events?\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void EvaluationNeedsItsGradeIsPostedAndShowsWhenOpenedAgain()
    {
        OpenSession();
        var screen = Phone.Run("tap cl_evaluationButton");
        Assert.StartsWith("== EvaluationActivity ==", screen);
        Assert.Contains("- (TextView): \"How would you rate the session?\"\n  - (RatingBar): 0 of 5 stars", screen);
        Assert.Contains("- (EditText): \"\" (hint: Your feedback)", screen);

        // A grade question without stars keeps the user on the screen.
        screen = Phone.Run("tap Submit");
        Assert.Contains("Please answer all the questions.", screen);
        Assert.StartsWith("== EvaluationActivity ==", Phone.Run("tap positive"));

        Phone.Run("rate RatingBar#0 4");
        Phone.Run("type EditText#0 More examples");
        Assert.Contains("Your evaluation has been sent.", Phone.Run("tap Submit"));
        screen = Phone.Run("tap positive");
        Assert.StartsWith("== ProgramDetailsSlideActivity ==", screen);
        Assert.Contains("txt_evaluateIcon (TextView)", screen);

        screen = Phone.Run("tap cl_evaluationButton");
        Assert.Contains("- (RatingBar): 4 of 5 stars", screen);
        Assert.Contains("- (EditText): \"More examples\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }
}
