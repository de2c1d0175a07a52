/*
 * Tests the participant's own profile and account through the scripted phone: editing and saving
 * details, a group choice changed after joining, the settings and policy, deleting one's data, a
 * profile photo from the camera or gallery, a LinkedIn import, and signing in with Google or
 * Microsoft. Most tests begin with SignUpAndJoinSummit and OpenProfile, then save with mLinUpdate,
 * wait for the confirmation and dismiss it with positive; StartAgain followed by OpenProfile then
 * shows what was kept. The sign-in tests start the phone themselves and register by e-mail
 * instead. One test also calls the server's HTTP endpoints directly to create a second participant
 * first.
 */
using EventApp.Core;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The own profile (details, photo, LinkedIn import, group choices), the settings with the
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
        SignUpAndJoin("Harbour Summit 2030");
        Phone.Run("wait");
        // The workshop index picks the option on the first question. Option 0 of the second
        // question is the dinner's yes, as the profile rows in AGroupChoiceIsChangedFromTheProfile
        // show.
        Phone.Run("item OptionsRecyclerView " + workshop);
        Phone.Run("tap NextButtonLayout");
        Phone.Run("item OptionsRecyclerView 0");
        Phone.Run("tap NextButtonLayout");
        // btn_start leaves the interests without choosing any.
        Phone.Run("tap btn_start");
        return Phone.Run("wait");
    }

    private string OpenProfile()
    {
        // The profile loads after the tap, so the screen after one wait is returned.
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

        // Typing nothing empties the first name, so the update is refused with a toast.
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

        // A new start must read the saved values back, not the ones still left in the form.
        StartAgain();
        screen = OpenProfile();
        Assert.Contains("txtFirstName (EditText): \"Augusta Ada\"", screen);
        Assert.Contains("txtCompany (EditText): \"Analytical Engines\"", screen);
        Assert.Contains("txtPhone (EditText): \"+47 555 01234\"", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void TheCompanyAndTitleSavedShowInTheParticipantsList()
    {
        SignUpAndJoinSummit();
        OpenProfile();
        Phone.Run("type txtCompany Analytical Engines");
        Phone.Run("type txtTitle Analyst");
        Phone.Run("tap mLinUpdate");
        Phone.Run("wait");
        Phone.Run("tap positive");
        // txtSliderIcon opens the drawer, from which OpenMenu picks Participants.
        var screen = OpenMenu(Phone.Run("tap txtSliderIcon"), "Participants");
        Assert.Contains("| Ada Lovelace | Analytical Engines | Analyst", screen);

        // Opening that participant's row shows the saved title in the detail.
        screen = Phone.Run("item StickListHeaderListView " + Row(screen, "| Ada Lovelace | Analytical Engines | Analyst"));
        Assert.Contains("lblValueTitle (TextView): \"Analyst\"", screen);
    }

    [Fact]
    public void AGroupChoiceIsChangedFromTheProfile()
    {
        // Workshop A first, so that the change leaves its few seats free again.
        SignUpAndJoinSummit(0);
        var screen = OpenProfile();
        Assert.Contains("[0] Pick your workshop | Workshop A: building APIs", screen);
        Assert.Contains("[1] Join the dinner? | Yes, I'll join", screen);

        // Row 0 reopens the workshop question; picking option 1 and tapping Next returns to the
        // profile with the new choice.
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
        // The drawer row ending with "| Settings" is looked up rather than fixed; First throws if
        // there is none.
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("| Settings"));
        // The range takes the index between the brackets: for example, "[7] ... | Settings" gives
        // "7".
        screen = Phone.Run("item recyclerView_menu " + row[1..row.IndexOf(']')]);
        Assert.StartsWith("== SettingActivity ==", screen);
        Assert.Contains("chkSettingsLocalTimeZone (CheckBox): [ ]", screen);

        // Ticking the box sets the process-wide Utils.ShowProgramsInLocalTimeZone. The finally
        // block sets it back to false even when the assert fails, so later tests start with it
        // off.
        try
        {
            Phone.Run("tap chkSettingsLocalTimeZone");
            Assert.True(Utils.ShowProgramsInLocalTimeZone);
        }
        finally
        {
            Utils.ShowProgramsInLocalTimeZone = false;
        }

        // The policy shows over the settings, and Okay closes it without leaving the screen.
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
        // Cancel closes the question and keeps the account, as the name still shown proves.
        screen = Phone.Run("tap txtCancelRemoveAccount");
        Assert.DoesNotContain("headerTxtRemoveAccount", screen);
        Assert.Contains("txtFirstName (EditText): \"Ada\"", screen);

        Phone.Run("tap txtAccountDeletion 0");
        Phone.Run("tap txtConfirmRemoveAccount");
        screen = Phone.Run("wait");
        Assert.Contains("Your data has been deleted.", screen);

        // After deletion the app returns to an empty sign-up form.
        screen = Phone.Run("tap txtAccountDeletedOk");
        Assert.StartsWith("== MainActivity ==", screen);
        Assert.Contains("text_input_edit_first_name (EditText): \"\"", screen);
        Assert.DoesNotContain("! crash", screen);
        // A second start finds no account either.
        Assert.StartsWith("== MainActivity ==", StartAgain());
    }

    [Fact]
    public void APhotoFromTheGalleryIsCroppedAndSavedWithTheProfile()
    {
        SignUpAndJoinSummit();
        OpenProfile();

        // The camera is closed without a picture: nothing changes.
        Phone.Run("tap imgProfileIcon");
        // Closing the camera without a picture must keep the placeholder and leave no other app
        // open.
        var screen = Phone.Run("tap txtTakePhoto");
        Assert.Contains("[another app is open: android.media.action.IMAGE_CAPTURE]", screen);
        screen = Phone.Run("cancel");
        Assert.Contains("imgProfileIcon (ImageView): @drawable/participants_placeholder", screen);
        Assert.DoesNotContain("[another app is open", screen);

        Phone.Run("tap imgProfileIcon");
        Phone.Run("tap txtFromGallery");
        // The gallery photo goes on to the crop app. The next photo command, given no name,
        // answers it, and the cropped file is shown.
        screen = Phone.Run("photo beach");
        Assert.Contains("[another app is open: com.android.camera.action.CROP]", screen);
        screen = Phone.Run("photo");
        Assert.Matches(@"imgProfileIcon \(ImageView\): \S+_cropped\.jpg", screen);

        Phone.Run("tap mLinUpdate");
        Assert.Contains("\"Your profile has been updated.\"", Phone.Run("wait"));
        Phone.Run("tap positive");
        StartAgain();
        screen = OpenProfile();
        // After saving and a new start, the photo comes from the server's participant files, so it
        // was uploaded.
        Assert.Contains("imgProfileIcon (ImageView): " + Server.Url + "/files/participants/", screen);
    }

    [Fact]
    public void LinkedInFillsTheNamesAndPhotoOfTheMemberSignedIn()
    {
        SignUpAndJoinSummit();
        OpenProfile();

        var screen = Phone.Run("tap populateFromLinkedin");
        Assert.StartsWith("== LinkedinAuthActivity ==", screen);
        Assert.Contains("linkedinweb_webview (WebView): " + Server.Url + "/linkedin/oauth/v2/authorization?response_type=code", screen);
        // An unknown member is refused, and the sign-in page stays.
        screen = Phone.Run("signin nobody");
        Assert.StartsWith("? No LinkedIn member 'nobody'", screen);

        Phone.Run("signin grace");
        screen = Phone.Run("wait");
        Assert.StartsWith("== ProfileListActivity ==", screen);
        Assert.Contains("txtFirstName (EditText): \"Grace\"", screen);
        Assert.Contains("txtLastName (EditText): \"Hopper\"", screen);
        // The LinkedIn photo is shown from its own address until the profile is saved; after that
        // it is served from the participant files.
        Assert.Contains("imgProfileIcon (ImageView): " + Server.Url + "/linkedin/media/grace-800.jpg", screen);

        Phone.Run("tap mLinUpdate");
        Phone.Run("wait");
        Phone.Run("tap positive");
        StartAgain();
        screen = OpenProfile();
        Assert.Contains("txtFirstName (EditText): \"Grace\"", screen);
        Assert.Contains("imgProfileIcon (ImageView): " + Server.Url + "/files/participants/", screen);
    }

    [Fact]
    public void SigningInWithGoogleLogsOnOnlyWithTheAddressSignedUpWith()
    {
        // The N format gives 32 hex digits without hyphens, so the address is new on each run and
        // no earlier account holds it.
        var email = $"ada.{Guid.NewGuid():N}@example.org";
        Phone.Start();
        Phone.Run("type text_input_edit_email " + email);
        Phone.Run("tap cb_submit");
        Phone.Run("tap btn_submit");

        // The registration form was filled by e-mail; googleside_layout now opens the browser on
        // the server's Google endpoint.
        var screen = Phone.Run("tap googleside_layout");
        Assert.Contains("[the browser is open: " + Server.Url + "/mobileauth/Google]", screen);
        // A Google account with another address is refused and the app stays on
        // RegistrationCodeActivity; only the address signed up with logs on.
        screen = Phone.Run("signin grace@example.org");
        Assert.Contains("toast: This account is not recognised.", screen);
        Assert.StartsWith("== RegistrationCodeActivity ==", screen);

        Phone.Run("tap googleside_layout");
        screen = Phone.Run("signin " + email);
        Assert.StartsWith("== SegmentActivity ==", screen);
        Assert.DoesNotContain("! crash", screen);
    }

    [Fact]
    public void AnEMailAddressOfAnotherAccountIsNotSaved()
    {
        // Another participant of the application already gives this address.
        var email = $"grace.{Guid.NewGuid():N}@example.org";
        // The other account is made over HTTP: create it, sign in with the returned Username and
        // Password to get a SessionIdentifier, read its participant Id, then set the e-mail. Each
        // .Result blocks until its call ends, so the steps run in this order.
        using (var http = new HttpClient())
        {
            // Posts the form and returns the reply body as text.
            string Post(string path, Dictionary<string, string> form) =>
                http.PostAsync(Server.Url + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            var created = System.Text.Json.JsonDocument.Parse(Post("/Client/CreateAccountPhoneAutoUsernameAndPassword", new() { ["appid"] = "1001", ["FirstName"] = "Grace", ["LastName"] = "Hopper" })).RootElement;
            var auth = System.Text.Json.JsonDocument.Parse(Post("/MobileAuth/Auth", new() { ["appid"] = "1001", ["Username"] = created.GetProperty("Username").GetString(), ["Password"] = created.GetProperty("Password").GetString() })).RootElement.GetProperty("SessionIdentifier").GetString();
            var id = System.Text.Json.JsonDocument.Parse(Post("/Participant/GetMyParticipantInfo", new() { ["auth"] = auth })).RootElement.GetProperty("Id").GetInt32();
            Post("/Participant/UpdateMyParticipantInfo", new() { ["auth"] = auth, ["Id"] = id.ToString(), ["FirstName"] = "Grace", ["LastName"] = "Hopper", ["Email"] = email });
        }
        SignUpAndJoinSummit();
        OpenProfile();

        Phone.Run("type txtEmail " + email);
        Phone.Run("tap mLinUpdate");
        var screen = Phone.Run("wait");
        // The app must refuse the address that the other account already uses.
        Assert.Contains("the e-mail address or name is already in use", screen);

        Phone.Run("tap positive");
        StartAgain();
        // After a new start the e-mail field is still empty, so the refused address was not
        // stored.
        Assert.Contains("txtEmail (EditText): \"\" (hint: Email)", OpenProfile());
    }

    [Fact]
    public void SigningInWithMicrosoftLogsOnWithTheAccountSignedIn()
    {
        var email = $"ada.{Guid.NewGuid():N}@example.org";
        Phone.Start();
        Phone.Run("type text_input_edit_email " + email);
        Phone.Run("tap cb_submit");
        Phone.Run("tap btn_submit");

        var screen = Phone.Run("tap microsoftside_layout");
        // The browser opens on the server's Microsoft authorize path; signing in with the
        // registered address ends on SegmentActivity.
        Assert.Contains("[the browser is open: " + Server.Url + "/microsoft/common/oauth2/v2.0/authorize?", screen);
        screen = Phone.Run("signin " + email);
        Assert.StartsWith("== SegmentActivity ==", screen);
    }
}
