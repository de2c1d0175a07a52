using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Device;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.DB;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// Before any test reads the app's settings: a free port of this machine for the stand-in server,
/// and a settings file that points the app at it.
/// </summary>
internal static class LocalSettings
{
    public static string Url;

    [ModuleInitializer]
    internal static void PointAtThisMachine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}";
        var settings = Path.Combine(Path.GetTempPath(), $"eventapp-settings-{port}.json");
        File.WriteAllText(settings, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "settings.json")).Replace("http://127.0.0.1:5080", Url));
        Environment.SetEnvironmentVariable(AppSettings.FileVariable, settings);
    }

    /// <summary>
    /// The app waits for its calls on pool threads (.Result); on a machine of two cores the pool
    /// grows too slowly for its screens to settle in time.
    /// </summary>
    [ModuleInitializer]
    internal static void EnoughPoolThreads() => ThreadPool.SetMinThreads(32, 32);
}

/// <summary>
/// The stand-in server, as its own process, at the address the settings name.
/// </summary>
public sealed class StandInServer : IDisposable
{
    private readonly Process process;
    public readonly string Url = LocalSettings.Url;

    public StandInServer()
    {
        var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        // Built with --artifacts-path, the server sits beside the tests' own folder; else in its project.
        var server = Path.Combine(AppContext.BaseDirectory, "..", "..", "Server", new DirectoryInfo(AppContext.BaseDirectory).Name, "EventApp.Server.dll");
        var root = AppContext.BaseDirectory;
        while (!File.Exists(server) && !File.Exists(Path.Combine(root, "EventApp.sln")))
        {
            root = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(root));
        }
        if (!File.Exists(server))
        {
            server = Path.Combine(root, "stubs", "Server", "bin", configuration, "net10.0", "EventApp.Server.dll");
        }
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" --urls {Url}") { RedirectStandardOutput = true, RedirectStandardError = true });
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        using var http = new HttpClient();
        for (var i = 0; ; i++)
        {
            try
            {
                http.GetAsync(Url + "/Client/GetCurrentUTC").Result.EnsureSuccessStatusCode();
                break;
            }
            catch (Exception) when (i < 100)
            {
                Thread.Sleep(200);
            }
        }
    }

    public void Dispose()
    {
        process.Kill(true);
        process.Dispose();
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<StandInServer>
{
}

/// <summary>
/// A new phone with an empty data folder, running the app from its start against the stand-in
/// server.
/// </summary>
[Collection("app")]
public abstract class AppTest : IDisposable
{
    protected readonly StandInServer Server;
    protected Phone Phone;
    private readonly Java.Util.Locale locale = Java.Util.Locale.Default;
    private readonly string dataDir = Directory.CreateTempSubdirectory("eventapp-device-").FullName;

    protected AppTest(StandInServer server)
    {
        Server = server;
        RenleDexSQLClient.Dispose();
        SQLClient.DisposeSQLClient(true);
        Phone = new Phone(typeof(SplashActivity).Assembly, dataDir);
        SetAuthMode(null);
        PublishPolicy(null);
    }

    /// <summary>
    /// Closes the app and starts it again on the same device, its data kept (a second start from
    /// the launcher); returns the first screen that settles.
    /// </summary>
    protected string StartAgain()
    {
        UsePhone(dataDir);
        return Phone.Start();
    }

    /// <summary>
    /// Closes the app; Phone is then the phone whose data is in the folder given (another phone, or this
    /// one's), its app not yet started.
    /// </summary>
    protected void UsePhone(string dataFolder)
    {
        Phone.Dispose();
        RenleDexSQLClient.Dispose();
        SQLClient.DisposeSQLClient(true);
        Phone = new Phone(typeof(SplashActivity).Assembly, dataFolder);
    }

    /// <summary>
    /// Publishes a new version of the privacy policy on the stand-in server with the text given;
    /// null = the seed's policy again, which every test starts with. Returns the policy's id.
    /// </summary>
    protected int PublishPolicy(string text)
    {
        using var http = new HttpClient();
        var response = http.PostAsync(Server.Url + "/_test/policy?text=" + Uri.EscapeDataString(text ?? ""), null).Result.EnsureSuccessStatusCode();
        return int.Parse(response.Content.ReadAsStringAsync().Result);
    }

    /// <summary>
    /// Switches the stand-in server's authentication mode (AutoCreateUsernameAndPassword,
    /// Confirmedemail); null = the one the server started with (the seed's, Confirmedemail), which
    /// every test starts with.
    /// </summary>
    protected void SetAuthMode(string mode)
    {
        using var http = new HttpClient();
        http.PostAsync(Server.Url + "/_test/authmode?mode=" + Uri.EscapeDataString(mode ?? ""), null).Result.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// From the app's first start: signs up without a password (AutoCreateUsernameAndPassword) with
    /// the name given and the policy ticked, answers the seed's segment questions when asked (the
    /// company, then the first choice of each), and returns the screen after (AddEventActivity).
    /// </summary>
    protected string SignUpWithoutPassword(string firstName = "Ada", string lastName = "Lovelace")
    {
        SetAuthMode("AutoCreateUsernameAndPassword");
        Phone.Start();
        Phone.Run("type text_input_edit_first_name " + firstName);
        Phone.Run("type text_input_edit_last_name " + lastName);
        Phone.Run("tap cb_submit");
        var screen = Phone.Run("tap btn_submit");
        // The sign-up call runs off the UI thread; on a busy machine it may still be under way.
        screen = screen.StartsWith("== MainActivity ==") ? Phone.Run("wait") : screen;
        return AnswerSegments(screen);
    }

    /// <summary>Signs up in the open app with a confirmed e-mail address and the mailed code; returns the screen after.</summary>
    protected string SignUpByEmail(string email)
    {
        Phone.Run("type text_input_edit_email " + email);
        Phone.Run("tap cb_submit");
        Phone.Run("tap btn_submit");
        string code;
        using (var http = new HttpClient())
        {
            code = http.GetStringAsync(Server.Url + "/_test/mailbox?email=" + email).Result;
        }
        for (int i = 0; i < 4; i++)
        {
            Phone.Run($"type editText{i + 1} {code[i]}");
        }
        var screen = Phone.Run("tap next_button");
        screen = screen.StartsWith("== RegistrationCodeActivity ==") ? Phone.Run("wait") : screen;
        return AnswerSegments(screen);
    }

    /// <summary>
    /// Answers the seed's segment questions when the screen asks them (the company, then the first
    /// choice of each); returns the screen after, else the screen given.
    /// </summary>
    protected string AnswerSegments(string screen)
    {
        if (screen.StartsWith("== SegmentActivity =="))
        {
            Phone.Run("type UserResponse Harbour Labs");
            Phone.Run("item UserSelection 1");
            Phone.Run("item UserSelection#1 1");
            screen = Phone.Run("tap buttonNext");
        }
        return screen;
    }

    /// <summary>
    /// Signs up by name and joins the seed's Harbour Summit 2030 in Workshop B, skipping the dinner
    /// question and picking one interest; returns the home screen, its menu open.
    /// </summary>
    protected string JoinSummit(string firstName = "Ada", string lastName = "Lovelace")
    {
        SignUpAndJoin("Harbour Summit 2030", firstName, lastName);
        Phone.Run("item OptionsRecyclerView 1");
        Phone.Run("tap NextButtonLayout");
        Phone.Run("tap SkipButton");
        Phone.Run("item recyler 0");
        Phone.Run("tap btn_continue");
        return Phone.Run("wait");
    }

    /// <summary>
    /// Signs up by name and joins the seed's Community Meetup (no group questions or interests);
    /// returns the home screen, its menu open.
    /// </summary>
    protected string JoinMeetup(string firstName = "Ada", string lastName = "Lovelace")
    {
        SignUpAndJoin("Community Meetup", firstName, lastName);
        return Phone.Run("wait");
    }

    /// <summary>Signs up by name and taps Join on the event named; returns the screen after.</summary>
    protected string SignUpAndJoin(string eventName, string firstName = "Ada", string lastName = "Lovelace")
    {
        var screen = SignUpWithoutPassword(firstName, lastName);
        for (int i = 0; i < 3 && !screen.Contains(eventName); i++)
        {
            screen = Phone.Run("wait");
        }
        return Join(screen, eventName);
    }

    /// <summary>Taps the event with this name in the event choice on the screen, then Join; returns the screen after.</summary>
    protected string Join(string screen, string eventName)
    {
        Phone.Run("item eventListRecyclerView " + Row(screen, eventName));
        return Phone.Run("tap btn_JoinNow");
    }

    /// <summary>
    /// Taps the menu row whose text holds the label given; returns the screen once it settled.
    /// </summary>
    protected string OpenMenu(string screen, string label)
    {
        if (!screen.Contains("| " + label))
        {
            screen = Phone.Run("wait");
        }
        Phone.Run("item recyclerView_menu " + Row(screen, "| " + label));
        return Phone.Run("wait");
    }

    /// <summary>The index of the first list row holding the text.</summary>
    protected static string Row(string screen, string text)
    {
        var row = screen.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("[") && l.Contains(text));
        return row[1..row.IndexOf(']')];
    }

    /// <summary>
    /// A started app leaves process-wide state behind that a new install would not have: the
    /// menu's refresh timer and the event's language. Both are put back for the next test.
    /// </summary>
    public void Dispose()
    {
        Phone.Dispose();
        DrawerBaseActivity.runoncet1?.Stop();
        DrawerBaseActivity.runoncet1 = null;
        Java.Util.Locale.Default = locale;
        RenleDex.Standard.HelperClasses.DateTimeStandardFormatsHelper.Dispose();
        RenleDex.Standard.HelperClasses.DateTimeStandardFormatsHelper.Lang = null;
        RenleDexSQLClient.Dispose();
        SQLClient.DisposeSQLClient(true);
        Directory.Delete(dataDir, true);
    }
}

public class FirstStartTests : AppTest
{
    public FirstStartTests(StandInServer server) : base(server)
    {
    }

    [Fact]
    public void FirstStartReachesSignUpWithTheSeedsBrandingAndPolicy()
    {
        var screen = Phone.Start();

        Assert.StartsWith("== MainActivity ==", screen);
        Assert.Contains("image_app_icon (ImageView): https://files.example/harbour/icon.png", screen);
        Assert.Contains("Find your registration code", screen);
        Assert.Contains("btn_submit (Button): \"Next\" [disabled]", screen);

        screen = Phone.Run("tap privecy_policy 1");

        Assert.Contains("txtpolicydetail (TextView): \"We keep your name, e-mail address", screen);
    }
}
