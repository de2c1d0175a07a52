// The standard library's chat entry (RenleDex.Standard.Firebase.Facade) on its own: signs in with an
// e-mail address (the code the server e-mails is typed here), starts the chat with the user's token and
// prints the messages that arrive. A line "<participant id> <text>" sends a message. Settings: the app's.
using EventApp.Core;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Firebase;
using RenleDex.Standard.Model;
using RenleDex.Standard.Platforms;

var settings = AppSettings.Current;
var appId = settings.AppId.ToString();
var dbParams = new DBManagerParams(appId, null, Platform.XAMARIN, settings.ClientApiUrl, 1, settings.ClientApiUrl, settings.ClientApiUrl, settings.ClientApiUrl);
var email = args.Length > 0 ? args[0] : "ada@example.org";
var phoneId = "chat-example";

var registration = RegistrationAPI.GetInstance(dbParams);
await registration.CreateAccountConfirmedEmail(appId, email, phoneId);
Console.Write($"The code e-mailed to {email}: ");
var verified = await registration.VerifyAccountConfirmedEmail(appId, email, phoneId, Console.ReadLine()?.Trim());
var token = (await registration.LogOnConfirmedEmail(appId, email, phoneId, verified.Password)).SessionIdentifier;

var chat = new Facade(new ChatSettings
{
    AppId = settings.AppId,
    UserId = email,
    RenleDexBaseUrl = settings.ClientApiUrl,
    FirebaseBaseUrl = settings.FirebaseBaseUrl,
    FirebaseApiKey = settings.FirebaseApiKey,
    FirebaseTokenUrl = settings.FirebaseTokenUrl,
    FireBaseRefereshTokenUrl = settings.FirebaseRefreshTokenUrl
}, dbParams);
var shown = new HashSet<string>();
void Print(string key, FirebaseChatMessage m)
{
    if (shown.Add(key))
    {
        Console.WriteLine($"{m.Time:u} from {m.FrPId} to {m.ToPId}: {m.Msg}");
    }
}
chat.NewMessage += (sender, e) => Print(e.Key, e.Message);
try
{
    Console.WriteLine(await chat.InitChat(token, null) ? "Chat started; messages so far:" : "The chat's messages could not be read.");
}
catch (Exception e)
{
    Console.WriteLine(e.Message);
    return 1;
}
chat.result.ForEach(m => Print(m.Key, m));

for (string line; (line = Console.ReadLine()) != null;)
{
    var parts = line.Split(' ', 2);
    if (parts.Length == 2 && int.TryParse(parts[0], out var to))
    {
        Console.WriteLine(await ChatAPI.GetInstance(dbParams).SendMessage(token, new FirebaseChatMessage { ToPId = to, Msg = parts[1], Time = DateTime.UtcNow, ClientGuid = Guid.NewGuid().ToString() }));
    }
}
chat.Unsubsrciber?.Dispose();
return 0;
