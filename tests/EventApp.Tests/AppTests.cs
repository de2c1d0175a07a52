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
        var server = Path.Combine(AppContext.BaseDirectory, "..", "..", "Server", configuration, "EventApp.Server.dll");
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
