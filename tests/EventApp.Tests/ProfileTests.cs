using EventApp.Core;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// Issue 12: the own profile (details, photo, LinkedIn import, group choices), the settings with the
/// policy, deleting my data, and signing in another way.
/// </summary>
public class ProfileTests : AppTest
{
    public ProfileTests(StandInServer server) : base(server)
    {
    }

    /// <summary>
    /// Signs up by name, joins the seed's Harbour Summit 2030 with the workshop given (0: A, which
    /// has two seats, 1: B) and the dinner, skips the interests and returns the home screen (its
    /// drawer open).
    /// </summary>
    private string SignUpAndJoinSummit(int workshop = 1)
    {
        var screen = SignUpWithoutPassword();
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.Contains("Harbour Summit 2030"));
        Phone.Run("item eventListRecyclerView " + row[1..row.IndexOf(']')]);
        Phone.Run("tap btn_JoinNow");
        Phone.Run("wait");
        Phone.Run("item OptionsRecyclerView " + workshop);
        Phone.Run("tap NextButtonLayout");
        Phone.Run("item OptionsRecyclerView 0");
        Phone.Run("tap NextButtonLayout");
        Phone.Run("tap btn_start");
        return Phone.Run("wait");
    }

    private string OpenProfile()
    {
        Phone.Run("tap txt_icon_profile");
        return Phone.Run("wait");
    }

    [Fact]
    public void OwnDetailsNeedBothNamesAndAreThereOnTheNextStart()
    {
        SignUpAndJoinSummit();
        var screen = OpenProfile();
        Assert.StartsWith("== ProfileListActivity ==", screen);
        Assert.Contains("txtFirstName (EditText): \"Ada\"", screen);

        Phone.Run("type txtFirstName");
        screen = Phone.Run("tap mLinUpdate");
        Assert.Contains("toast: Please enter your first and last name.", screen);

        Phone.Run("type txtFirstName Augusta Ada");
        Phone.Run("type txtCompany Analytical Engines");
        Phone.Run("type txtPhone +47 555 01234");
        Phone.Run("tap mLinUpdate");
        screen = Phone.Run("wait");
        Assert.Contains("\"Your profile has been updated.\"", screen);
        Phone.Run("tap positive");

        StartAgain();
        screen = OpenProfile();
        Assert.Contains("txtFirstName (EditText): \"Augusta Ada\"", screen);
        Assert.Contains("txtCompany (EditText): \"Analytical Engines\"", screen);
        Assert.Contains("txtPhone (EditText): \"+47 555 01234\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void AGroupChoiceIsChangedFromTheProfile()
    {
        // Workshop A first, so that the change leaves its few seats free again.
        SignUpAndJoinSummit(0);
        var screen = OpenProfile();
        Assert.Contains("[0] Pick your workshop | Workshop A: building APIs", screen);
        Assert.Contains("[1] Join the dinner? | Yes, I'll join", screen);

        Phone.Run("item GroupSelectionRecyclerView 0");
        Phone.Run("wait");
        Phone.Run("item OptionsRecyclerView 1");
        screen = Phone.Run("tap NextButtonLayout");

        Assert.StartsWith("== ProfileListActivity ==", screen);
        Assert.Contains("[0] Pick your workshop | Workshop B: design systems", screen);
    }

    [Fact]
    public void SettingsShowThePolicyToReadAndTheTimeZoneChoice()
    {
        var screen = SignUpAndJoinSummit();
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("| Settings"));
        screen = Phone.Run("item recyclerView_menu " + row[1..row.IndexOf(']')]);
        Assert.StartsWith("== SettingActivity ==", screen);
        Assert.Contains("chkSettingsLocalTimeZone (CheckBox): [ ]", screen);

        try
        {
            Phone.Run("tap chkSettingsLocalTimeZone");
            Assert.True(Utils.ShowProgramsInLocalTimeZone);
        }
        finally
        {
            Utils.ShowProgramsInLocalTimeZone = false;
        }

        screen = Phone.Run("tap txtSettingsPolicy");
        Assert.Contains("txtpolicydetail (TextView): \"We keep your name, e-mail address", screen);
        Assert.Contains("BtnOkay (Button): \"Okay\"", screen);
        screen = Phone.Run("tap BtnOkay");
        Assert.DoesNotContain("txtpolicydetail", screen);
        Assert.StartsWith("== SettingActivity ==", screen);
    }

    [Fact]
    public void DeletingMyDataIsAskedFirstThenTheAppStartsAtSignUp()
    {
        SignUpAndJoinSummit();
        OpenProfile();

        var screen = Phone.Run("tap txtAccountDeletion 0");
        Assert.Contains("headerTxtRemoveAccount (TextView): \"Delete my data\"", screen);
        screen = Phone.Run("tap txtCancelRemoveAccount");
        Assert.DoesNotContain("headerTxtRemoveAccount", screen);
        Assert.Contains("txtFirstName (EditText): \"Ada\"", screen);

        Phone.Run("tap txtAccountDeletion 0");
        Phone.Run("tap txtConfirmRemoveAccount");
        screen = Phone.Run("wait");
        Assert.Contains("Your data has been deleted.", screen);

        screen = Phone.Run("tap txtAccountDeletedOk");
        Assert.StartsWith("== MainActivity ==", screen);
        Assert.Contains("text_input_edit_first_name (EditText): \"\"", screen);
        Assert.DoesNotContain("! crash", screen);
        // A second start finds no account either.
        Assert.StartsWith("== MainActivity ==", StartAgain());
    }
}
