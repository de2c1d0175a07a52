using EventApp.Adapter.Common;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The dialogues of the seed's Harbour Summit (menu Dialogue) - the list, its folders and
/// filter, each kind of item answered, the results, the linked session and information item, and the
/// user state posted to the state service.
/// </summary>
public class DialogueTests : AppTest
{
    public DialogueTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Joins the Summit and opens menu Dialogue once it lists all five top-level items: the home's
    /// first sync stores the items one by one, so a list opened before it ends shows only the
    /// items stored so far, and the user goes back and opens it again.
    /// </summary>
    private string OpenDialogue(string firstName)
    {
        var screen = OpenMenu(JoinSummit(firstName), "Dialogue");
        for (int i = 0; i < 10 && !screen.Contains("rv_top_recyclerView (RecyclerView): 5 rows"); i++)
        {
            Phone.Run("back");
            screen = OpenMenu(Phone.Run("wait 1"), "Dialogue");
        }
        return screen;
    }

    [Fact]
    public void MenuDialogueListsTheItemsAndFoldersAndFiltersThem()
    {
        var screen = OpenDialogue("Ida");

        Assert.StartsWith("== DialogActivity ==", screen);
        Assert.Contains("rv_top_recyclerView (RecyclerView): 5 rows", screen);
        Assert.Contains("| Rate the venue", screen);
        Assert.Contains("| Welcome to the summit", screen);
        Assert.Contains("rv_rv_folder_recycler_view (RecyclerView): 2 rows", screen);
        Assert.Contains("| 3 items | Feedback", screen);
        Assert.Contains("| 2 items | Workshops", screen);

        // A folder lists its own items.
        screen = Phone.Run("item rv_rv_folder_recycler_view 1");
        Assert.Contains("txt_titlename (TextView): \"Workshops\"", screen);
        Assert.Contains("folderItemRecycleView (RecyclerView): 2 rows", screen);
        Phone.Run("back");

        // Only the answered ones: none yet.
        Phone.Run("tap filter_img");
        Phone.Run("tap answersRadioBtn");
        screen = Phone.Run("tap btnApply");
        Assert.Contains("txt_empty_list (TextView): \"No dialogues match the filter.\"", screen);
        Assert.DoesNotContain("rv_top_recyclerView", screen);

        screen = Phone.Run("tap clear_filter");
        Assert.Contains("rv_top_recyclerView (RecyclerView): 5 rows", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void AfterResetAllNoItemOutsideAFolderShowsAFolderLabel()
    {
        OpenDialogue("Tor");
        Phone.Run("tap filter_img");
        Phone.Run("tap unansweredRadioBtn");
        Assert.Contains("| Feedback | just now | One word for today", Phone.Run("tap btnApply"));

        var screen = Phone.Run("tap clear_filter");
        Assert.Contains("| just now | Welcome to the summit", screen);
        Assert.DoesNotMatch("(Feedback|Workshops) \\| just now", screen);
    }

    [Fact]
    public void ScalingAndRankingItemsAreAnsweredAndShowTheirResults()
    {
        OpenDialogue("Ole");

        Phone.Run("item rv_top_recyclerView 0");
        var screen = Phone.Run("wait");
        Assert.Contains("titleTextView (TextView): \"Rate the venue\"", screen);
        Assert.Contains("scalingSeekBar (SeekBar): 3 (of 1..5)", screen);

        Phone.Run("slide scalingSeekBar 4");
        screen = Phone.Run("slide scalingSeekBar#1 5");
        Assert.Contains("[1] 5. Strongly agree | The sound is good", screen);

        Phone.Run("tap submitButton");
        screen = Phone.Run("wait");
        Assert.Contains($"ResponseWebView (WebView): {Server.Url}/api/GetResultsClient/Dialogue/9001/", screen);
        Assert.Contains("submitButton (Button): \"Edit response\"", screen);

        // The ranking: the last talk dragged to the top.
        Phone.Run("back");
        Phone.Run("item rv_top_recyclerView 1");
        screen = Phone.Run("wait");
        Assert.Contains("| 1 | Opening keynote", screen);

        screen = Phone.Run("drag rv_dialogue_list 3 1");
        Assert.Contains("| 1 | Design systems", screen);
        Assert.Contains("| 2 | Opening keynote", screen);

        Phone.Run("tap submitButton");
        screen = Phone.Run("wait");
        Assert.Contains("/api/GetResultsClient/Dialogue/9003/", screen);

        // The results page counts what the participants posted (other tests answer too).
        using var http = new HttpClient();
        var token = screen.Split("/9003/")[1].Split('\n', ' ')[0];
        var page = http.GetStringAsync($"{Server.Url}/api/GetResultsClient/Dialogue/9003/{token}").Result;
        Assert.Matches(@"Rank the talks: [1-9]\d* answers", page);
        Assert.Contains("Design systems: average 1", page);
    }

    [Fact]
    public void TextAndChoiceItemsAreAnsweredAndTheUnreadCountDrops()
    {
        var home = JoinSummit("Siv");
        OpenMenu(home, "Dialogue");

        // A text answer: Save waits for some text.
        Phone.Run("item rv_top_recyclerView 2");
        var screen = Phone.Run("wait");
        Assert.Contains("SubmitButton (Button): \"SAVE\" [disabled]", screen);
        Phone.Run("type UserResponse More coffee");
        Phone.Run("tap SubmitButton");
        screen = Phone.Run("wait");
        Assert.Contains("UserResponse (EditText): \"More coffee\"", screen);
        Assert.DoesNotContain("SubmitButton", screen);

        // A single choice behind a code: a wrong code first.
        Phone.Run("back");
        Phone.Run("item rv_top_recyclerView 3");
        screen = Phone.Run("wait");
        Assert.Contains("etAccessCode (EditText): \"\"", screen);
        Phone.Run("type etAccessCode HARBOR");
        screen = Phone.Run("tap Button");
        Assert.Contains("toast: Wrong code", screen);
        Assert.DoesNotContain("combineRecycleview", screen);

        Phone.Run("type etAccessCode HARBOUR");
        screen = Phone.Run("tap Button");
        Assert.Contains("[1] Design", screen);
        screen = Phone.Run("item combineRecycleview 1");
        Assert.Contains("radioOption (RadioButton): [x] \"Design\"", screen);
        Phone.Run("tap Submit");
        screen = Phone.Run("wait");
        Assert.Contains("/api/GetResultsClient/Dialogue/9007/", screen);

        // Started again, the home screen's menu counts the 8 items not opened; the list marks the
        // answered ones.
        screen = StartAgain();
        Assert.Contains("| Dialogue | 8", screen);
        screen = OpenMenu(screen, "Dialogue");
        var rows = screen.Split('\n').Where(l => l.Contains("| just now |")).ToList();
        Assert.Contains("\uf00c", rows.Single(l => l.Contains("What should we improve?")));
        Assert.DoesNotContain("\uf00c", rows.Single(l => l.Contains("Rate the venue")));
    }

    [Fact]
    public void ResultsShowInTheItemAndItsLinkedSessionAndInformationOpenTheirScreens()
    {
        OpenDialogue("Eva");

        // Before answering, View response turns the item to its results page; View question back.
        Phone.Run("item rv_top_recyclerView 0");
        Phone.Run("wait");
        var screen = Phone.Run("tap viewResponseButton");
        Assert.Matches(@"ResponseWebView \(WebView\): .*/api/GetResultsClient/Dialogue/9001/.* text: ""Rate the venue: \d+ answers", screen);
        screen = Phone.Run("tap viewResponseButton");
        Assert.Contains("scalingSeekBar (SeekBar)", screen);

        // The welcome item links a session of the agenda and an information item.
        Phone.Run("back");
        Phone.Run("item rv_top_recyclerView 4");
        screen = Phone.Run("wait");
        Assert.Contains("[0] Opening keynote", screen);
        Assert.Contains("[1] Venue guide", screen);

        screen = Phone.Run("item recyclerViewLinkedItems 0");
        Assert.StartsWith("== ProgramDetailsSingleActivity ==", screen);
        Assert.Contains("txt_programInformationTitle (TextView): \"Opening keynote\"", screen);

        Phone.Run("back");
        screen = Phone.Run("item recyclerViewLinkedItems 1");
        Assert.StartsWith("== InformationDetailsSingleActivity ==", screen);
        Assert.Contains("InformationHeaderTitle (TextView): \"Venue guide\"", screen);
    }

    [Fact]
    public void TheAnswersArePostedToTheStateServiceAtTheSettingsAddress()
    {
        OpenDialogue("Per");
        Phone.Run("item rv_top_recyclerView 0");
        Phone.Run("wait");
        Phone.Run("slide scalingSeekBar 2");
        Phone.Run("tap submitButton");
        var screen = Phone.Run("wait");
        var token = screen.Split("/9001/")[1].Split('\n', ' ')[0];

        using var http = new HttpClient();
        var state = http.GetStringAsync($"{AppSettings.Current.StateManagementUrl}api/UserState/301?auth={token}").Result;

        Assert.StartsWith(Server.Url, AppSettings.Current.StateManagementUrl);
        Assert.Contains("\"DialogueResponses\":[{\"Id\":9001", state);
        Assert.Contains("{\"NotificationItemId\":90011,\"NotificationItemValue\":2}", state);
    }

    [Fact]
    public void TheScreensTypeNamesReadTheServersTypes()
    {
        // The list and choice screens compare the server's type names with their own names.
        Assert.Equal(DialoguesItemType.SurveyOptions, "ChoiceAction".ToEnum(DialoguesItemType.NoAction));
        Assert.Equal(DialoguesItemType.OpinionScale, "ChoiceAction".ToEnum(DialoguesItemType.NoAction));
        Assert.Equal(DialoguesItemType.SelectMultiple, "MultipleChoiceAction".ToEnum(DialoguesItemType.NoAction));
        Assert.Equal(DialoguesItemType.PickCorrect, "CorrectAnswerChoice".ToEnum(DialoguesItemType.NoAction));
        Assert.Equal(DialoguesItemType.PollDialogue, "TextMultipleAnswersOption".ToEnum(DialoguesItemType.NoAction));
        Assert.Equal(DialoguesItemType.Scale, "ScalingAction".ToEnum(DialoguesItemType.NoAction));
        Assert.NotEqual(DialoguesItemType.TextDialogue, DialoguesItemType.PollDialogue);
    }

    [Fact]
    public void ARankingSwapLeavesTheHeaderRowInPlace()
    {
        var options = new List<NotificationOption> { new() { Id = 1 }, new() { Id = 2 }, new() { Id = 3 } };
        var callback = new ItemMoveCallback(null, options);

        callback.Swap(3, 1);
        Assert.Equal(new[] { 3, 2, 1 }, options.Select(o => o.Id));

        // Row 0 is the header: a move onto it changes nothing.
        callback.Swap(0, 2);
        Assert.Equal(new[] { 3, 2, 1 }, options.Select(o => o.Id));
    }
}
