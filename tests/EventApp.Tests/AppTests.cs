using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Device;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.DB;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The stand-in server on a free port of this machine, as its own process, and the app's settings
/// file pointing at it.
/// </summary>
public sealed class StandInServer : IDisposable
{
    private readonly Process process;
    public readonly string Url;

    public StandInServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}";

        var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "EventApp.sln")))
        {
            root = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(root));
        }
        var server = Path.Combine(root, "stubs", "Server", "bin", configuration, "net10.0", "EventApp.Server.dll");
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" --urls {Url}") { RedirectStandardOutput = true, RedirectStandardError = true });
        process.OutputDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        var settings = Path.Combine(Path.GetTempPath(), $"eventapp-settings-{port}.json");
        File.WriteAllText(settings, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "settings.json")).Replace("http://127.0.0.1:5080", Url));
        Environment.SetEnvironmentVariable(AppSettings.FileVariable, settings);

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
    protected readonly Phone Phone;
    private readonly string dataDir = Directory.CreateTempSubdirectory("eventapp-device-").FullName;

    protected AppTest(StandInServer server)
    {
        Server = server;
        RenleDexSQLClient.Dispose();
        SQLClient.DisposeSQLClient(true);
        Phone = new Phone(typeof(SplashActivity).Assembly, dataDir);
    }

    public void Dispose()
    {
        Phone.Dispose();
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
