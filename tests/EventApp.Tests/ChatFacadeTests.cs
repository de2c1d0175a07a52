/*
 * Each test registers an account through the password-less route, logs in for a session token and
 * starts a chat facade built from the app's settings, with its base URL pointed at the local test
 * server. The shared DBManagerParams carry that server's address into the registration, chat and
 * facade calls. The tests check that a self-addressed message reaches the NewMessage event, that a
 * bad token throws, and that the chat library's own facade returns false when its queries fail.
 */
using EventApp.Core;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Firebase;
using RenleDex.Standard.Model;
using RenleDex.Standard.Platforms;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The standard library's chat entry on its own, as examples/ChatFacade uses it, and the chat
/// library's that the app's chat service starts, against the stand-in server's token exchange and
/// Realtime Database paths.
/// </summary>
public class ChatFacadeTests : AppTest
{
    /// <summary>
    /// Built once per test instance from the app id and the local server URL. The registration API,
    /// the chat API and each facade read their addresses from it.
    /// </summary>
    private readonly DBManagerParams dbParams = new DBManagerParams(AppSettings.Current.AppId.ToString(), null, Platform.XAMARIN, LocalSettings.Url, 1, LocalSettings.Url, LocalSettings.Url, LocalSettings.Url);

    public ChatFacadeTests(StandInServer server) : base(server)
    {
        // RegisteringWithoutUandP in the tests below relies on this mode; AppTest's constructor
        // has just set the server back to its default mode.
        SetAuthMode("AutoCreateUsernameAndPassword");
    }

    private Facade ChatOf(string userName) => new Facade(new ChatSettings
    {
        AppId = AppSettings.Current.AppId,
        UserId = userName,
        RenleDexBaseUrl = LocalSettings.Url,
        FirebaseBaseUrl = AppSettings.Current.FirebaseBaseUrl,
        FirebaseApiKey = AppSettings.Current.FirebaseApiKey,
        FirebaseTokenUrl = AppSettings.Current.FirebaseTokenUrl,
        FireBaseRefereshTokenUrl = AppSettings.Current.FirebaseRefreshTokenUrl
    }, dbParams);

    [Fact]
    public async Task AMessagePostedToTheServerReachesTheNewMessageEvent()
    {
        var registration = RegistrationAPI.GetInstance(dbParams);
        var account = await registration.RegisteringWithoutUandP(AppSettings.Current.AppId.ToString(), "Bob", "Example");
        var token = (await registration.Login(AppSettings.Current.AppId.ToString(), account.Username, account.Password)).SessionIdentifier;
        var chat = ChatOf(account.Username);
        // The handler ignores every message but the one this test sends. TrySetResult makes a
        // repeated delivery a no-op instead of an exception.
        var arrived = new TaskCompletionSource<FirebaseChatMessage>();
        chat.NewMessage += (sender, e) =>
        {
            if (e.Message.Msg == "See you at the harbour")
            {
                arrived.TrySetResult(e.Message);
            }
        };

        // InitChat must succeed before result is read. The first entry's ToPId is taken as this
        // user's own id, so the message below is addressed to the sender.
        Assert.True(await chat.InitChat(token, null));
        var me = chat.result.First().ToPId;
        Assert.Equal(ChatAPI.SendMessageStatus.Success, await ChatAPI.GetInstance(dbParams).SendMessage(token, new FirebaseChatMessage { ToPId = me, Msg = "See you at the harbour" }));

        // The 10-second WaitAsync turns a lost message into a timeout rather than a hung test.
        // FrPId equals me because the user wrote to themself.
        Assert.Equal(me, (await arrived.Task.WaitAsync(TimeSpan.FromSeconds(10))).FrPId);
        // Ends the subscription so no later test receives this chat's events.
        chat.Unsubsrciber.Dispose();
    }

    [Fact]
    public async Task AWrongTokenStopsTheChatsStart()
    {
        // A rejected token makes this facade throw with this exact message rather than return
        // false.
        var error = await Assert.ThrowsAsync<Exception>(() => ChatOf("nobody").InitChat("not-a-session", null));

        Assert.Equal("Failed to initiate messenger", error.Message);
    }

    [Fact]
    public async Task TheChatLibrarysStartFailsWhenItsQueriesFail()
    {
        var registration = RegistrationAPI.GetInstance(dbParams);
        var account = await registration.RegisteringWithoutUandP(AppSettings.Current.AppId.ToString(), "Cy", "Example");
        var token = (await registration.Login(AppSettings.Current.AppId.ToString(), account.Username, account.Password)).SessionIdentifier;
        var chat = new RenleDex.ChatLib.ChatFacade(new RenleDex.ChatLib.ChatSettings
        {
            AppId = AppSettings.Current.AppId,
            UserId = account.Username,
            RenleDexBaseUrl = LocalSettings.Url,
            // No database answers here, so each query of the start fails.
            FirebaseBaseUrl = LocalSettings.Url + "/no-database/",
            FirebaseApiKey = AppSettings.Current.FirebaseApiKey,
            FirebaseTokenUrl = AppSettings.Current.FirebaseTokenUrl
        });

        // Unlike the facade above, this library reports the failure as false and leaves no
        // subscription behind.
        Assert.False(await chat.InitChat(token, null));
        Assert.Null(chat.IncUnsubscriber);
    }
}
