/*
 * End-to-end sign-up tests that drive the app with Phone.Run text commands and read back the
 * screen dump it returns. They assert on activity headers such as "== SegmentActivity ==" and on
 * widget lines carrying text and [disabled] flags. SetAuthMode selects the server's sign-up flow
 * before Phone.Start; without it, the first screen is the e-mail code flow. The mailed code is
 * read from the server's test mailbox, and EnterCode types it one digit per box.
 */
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// Sign-up without a password, sign-up with a confirmed e-mail, and the privacy
/// policy and segment questions, each from the app's first start against the stand-in server.
/// </summary>
public class SignUpTests : AppTest
{
    /// <summary>
    /// The server fixture goes to AppTest, the base class from which Phone, Server, SetAuthMode and
    /// the other helpers used here come.
    /// </summary>
    public SignUpTests(StandInServer server) : base(server)
    {
    }

    [Fact]
    public void SignUpWithoutPasswordRefusesAnEmptyNameThenGoesOnToTheSegments()
    {
        SetAuthMode("AutoCreateUsernameAndPassword");
        var screen = Phone.Start();
        Assert.Contains("registration_title (TextView): \"Set up your account\"", screen);

        Phone.Run("type text_input_edit_first_name Ada");
        // Ticking cb_submit with only a first name still leaves Next disabled, so the missing last
        // name alone blocks it.
        screen = Phone.Run("tap cb_submit");
        Assert.Contains("btn_submit (Button): \"Next\" [disabled]", screen);
        screen = Phone.Run("tap btn_submit");
        // Tapping a disabled button does not navigate: the runner reports it and the screen stays
        // on MainActivity.
        Assert.StartsWith("? 'btn_submit' is disabled", screen);
        Assert.Contains("== MainActivity ==", screen);

        Phone.Run("type text_input_edit_last_name Lovelace");
        screen = Phone.Run("tap btn_submit");
        Assert.StartsWith("== SegmentActivity ==", screen);
        Assert.Contains("testHeading (TextView): \"About you\"", screen);
    }

    [Fact]
    public void SignUpWithConfirmedEmailRefusesAWrongCodeThenLogsOnWithTheMailedOne()
    {
        var screen = Phone.Start();
        Assert.Contains("registration_title (TextView): \"Find your registration code\"", screen);
        Phone.Run("type text_input_edit_email grace@example.org");
        Phone.Run("tap cb_submit");
        screen = Phone.Run("tap btn_submit");
        Assert.StartsWith("== RegistrationCodeActivity ==", screen);
        Assert.Contains("Enter the four-digit code we sent to grace@example.org", screen);

        string code;
        using (var http = new HttpClient())
        {
            code = http.GetStringAsync(Server.Url + "/_test/mailbox?email=grace@example.org").Result;
        }
        Assert.Matches("^[0-9]{4}$", code);
        // Adding one and wrapping at 10000 always gives a different four-digit string; for
        // example, 9999 becomes 0000.
        screen = EnterCode(((int.Parse(code) + 1) % 10000).ToString("D4"));
        Assert.StartsWith("== RegistrationCodeActivity ==", screen);

        screen = EnterCode(code);
        Assert.StartsWith("== SegmentActivity ==", screen);
    }

    [Fact]
    public void SegmentsWantEveryAnswerAndAnUpdatedPolicyIsAcceptedOnTheNextStart()
    {
        SetAuthMode("AutoCreateUsernameAndPassword");
        Phone.Start();
        Phone.Run("type text_input_edit_first_name Ada");
        Phone.Run("type text_input_edit_last_name Lovelace");
        Phone.Run("tap cb_submit");
        var screen = Phone.Run("tap btn_submit");
        Assert.Contains("[1] Your role", screen);

        Phone.Run("type UserResponse Harbour Labs");
        // Picking index 1 in the first spinner is not enough: Next stays disabled until the second
        // spinner, UserSelection#1, also has an answer.
        screen = Phone.Run("item UserSelection 1");
        Assert.Contains("UserSelection (Spinner): \"Developer\"", screen);
        Assert.Contains("buttonNext (Button): \"Next\" [disabled]", screen);
        Phone.Run("item UserSelection#1 2");
        screen = Phone.Run("tap buttonNext");
        Assert.StartsWith("== AddEventActivity ==", screen);

        PublishPolicy("Version 2: we also keep the sessions you choose.");
        // The restart shows the newly published policy for acceptance before anything else.
        screen = StartAgain();
        Assert.StartsWith("== GDPRHelperActivity ==", screen);
        Assert.Contains("txtpolicydetail (TextView): \"Version 2: we also keep the sessions you choose.\"", screen);
        Phone.Run("tap OK");
        // OK ticks the acceptance and BtnOkay confirms it, after which the app goes on to its
        // usual start screen.
        screen = Phone.Run("tap BtnOkay");
        Assert.StartsWith("== AddEventActivity ==", screen);

        // A third start skips the policy screen, which shows the acceptance was stored.
        screen = StartAgain();
        Assert.StartsWith("== AddEventActivity ==", screen);
    }

    /// <summary>
    /// Types one digit into each of editText1, editText2 and so on, then taps next_button and
    /// returns the resulting screen.
    /// </summary>
    string EnterCode(string code)
    {
        for (int i = 0; i < code.Length; i++)
        {
            Phone.Run($"type editText{i + 1} {code[i]}");
        }
        return Phone.Run("tap next_button");
    }
}
