/*
 * Covers the chat both through the phone's drawer and through the app's own API clients. OpenChat
 * signs up with a name, so the web chat opens directly, while the no-name test shows the profile
 * prompt first. The page tests call the page's bridge methods and read the replies as "page: Name
 * -> value". The service and block tests reach past the UI into ChatHelperDroid, secure storage
 * and ChatAPIClient.
 */
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.Model;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The drawer's chat (the prompt for a profile, the web chat's page and what it asks the
/// app), the chat service over the Realtime Database, and blocks.
/// </summary>
public class ChatTests : AppTest
{
    public ChatTests(StandInServer server) : base(server)
    {
        // These flags are static and would otherwise carry one test's chat start into the next.
        ChatHelperDroid.IsChatInitialized = false;
        ChatHelperDroid.IsChatInitializing = false;
    }

    /// <summary>Signs up by the name given, joins the Community Meetup and opens the chat from the drawer.</summary>
    private string OpenChat(string lastName)
    {
        JoinMeetup("Ada", lastName);
        Phone.Run("tap txt_icon_chat");
        return Phone.Run("wait");
    }

    [Fact]
    public void WithoutNamesTheChatAsksForTheProfileThenOpens()
    {
        Phone.Start();
        // Signing up by email leaves first and last name empty, which is what sends the drawer's
        // chat to ChatNoProfile.
        Join(SignUpByEmail("alan@example.org"), "Community Meetup");
        Phone.Run("wait");

        var screen = Phone.Run("tap txt_icon_chat");
        Assert.StartsWith("== ChatNoProfile ==", screen);
        Assert.Contains("first set up your profile with your first and last name", screen);
        Phone.Run("tap SetUpProfileButton");
        screen = Phone.Run("tap mLinUpdate");
        // Saving with empty names is refused with a toast; once both names are typed, the save is
        // confirmed and back lands on the chat page.
        Assert.Contains("toast: Please enter your first and last name.", screen);
        Phone.Run("type txtFirstName Alan");
        Phone.Run("type txtLastName Turing");
        Phone.Run("tap mLinUpdate");
        Phone.Run("tap positive");
        screen = Phone.Run("back");
        Assert.StartsWith("== ChatWebActivity ==", screen);
        Assert.Contains("app://build/index.html", screen);
    }

    [Fact]
    public void ThePageGetsTheCredentialColoursAndLanguageAndNavigates()
    {
        var screen = OpenChat("Page");
        Assert.StartsWith("== ChatWebActivity ==", screen);
        Assert.Contains("(HybridPlatformView): app://build/index.html", screen);

        screen = Phone.Run("page GetClientCredential");
        // The user id is 1001- followed by digits, and the token starts with ey, the prefix
        // base64url-encoded JSON has.
        Assert.Matches("page: GetClientCredential -> \\{\"UserId\":\"1001-\\d+\",\"UserToken\":\"ey[^\"]+\",\"TeamId\":\"team-1001\",\"EventId\":303", screen);
        Assert.Contains("page: GetApplicationColors -> {\"TopNavBackgroundColor\":\"#0E2A47\"", Phone.Run("page GetApplicationColors"));
        Assert.Contains("page: GetLanguage -> en", Phone.Run("page GetLanguage"));
        Assert.Contains("\"ChatPageType\":0", Phone.Run("page GetPageType"));
        // A call name the app does not handle is reported as a failed page call, not a crash.
        Assert.StartsWith("? the page's call GetNothing failed", Phone.Run("page GetNothing"));

        screen = Phone.Run("page PerformBackAction");
        Assert.Contains("the app called the page: PerformBackAction()", screen);
        screen = Phone.Run("page NavigationHandle true");
        // NavigationHandle with true leaves the chat for BrandActivity.
        Assert.StartsWith("== BrandActivity ==", screen);
    }

    [Fact]
    public void TheChatServiceSignsInToTheRealtimeDatabaseWithTheServersTokens()
    {
        OpenChat("Service");
        // The chat service starts in the background, so the test polls up to 20 times at 500 ms,
        // ten seconds in all.
        for (int i = 0; i < 20 && !ChatHelperDroid.IsChatInitialized; i++)
        {
            Thread.Sleep(500);
        }
        Assert.True(ChatHelperDroid.IsChatInitialized);
        var appId = SecureStorageWrapper.GetCurrentAppId().Result;
        // A refresh token stored under the app's formatted key shows the service completed its
        // sign-in with the server's tokens.
        Assert.False(string.IsNullOrEmpty(HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "RefreshToken")).Result));
    }

    [Fact]
    public void ABlockedParticipantGetsNoMessagesUntilUnblocked()
    {
        OpenChat("Blocker");
        var auth = SecureStorageWrapper.GetAuthToken(SecureStorageWrapper.GetCurrentAppId().Result);
        var chat = ChatAPIClient.Instance;
        // Participant 902 is blocked first, so a message to it is refused with NotAllowed, and it
        // is the only blocked participant listed.
        Assert.True(chat.BlockParticipant(auth, 902).Result.Success);
        var sent = chat.PostChatMessage(auth, new ChatMessageDTO { ToPId = 902, Msg = "Hello", Time = DateTime.UtcNow }).Result;
        Assert.False(sent.Success);
        Assert.Equal("NotAllowed", sent.ErrorMessage);
        Assert.Equal(902, chat.ListBlockedParticipants(auth, 0).Result.ListOfChatBlocks.Single().BlockedParticipantId);

        Assert.True(chat.UnblockParticipant(auth, 902).Result.Success);
        // A second unblock fails because 902 is no longer blocked, after which messages to it go
        // through again.
        Assert.False(chat.UnblockParticipant(auth, 902).Result.Success);
        Assert.True(chat.PostChatMessage(auth, new ChatMessageDTO { ToPId = 902, Msg = "Hello", Time = DateTime.UtcNow }).Result.Success);
    }
}
