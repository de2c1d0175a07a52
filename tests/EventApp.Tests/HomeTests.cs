using AndroidStub;
using EventApp.Core;
using RenleDex.LauncherLib;
using RenleDex.LauncherLib.Models;
using Xunit;

namespace EventApp.Tests;

/// <summary>
/// The home screen of the joined event, and a second start that goes
/// straight to it.
/// </summary>
public class HomeTests : AppTest
{
    public HomeTests(StandInServer server) : base(server)
    {
    }

    [Fact]
    public void HomeShowsTheBrandItemsAndTheMenuOfTheEnabledModules()
    {
        var screen = JoinMeetup();

        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.Contains("txtEventName (TextView): \"Community Meetup\"", screen);
        Assert.Contains("BrandTable (ListView): 9 rows", screen);
        Assert.Contains("| Welcome |", screen);
        Assert.Contains("| Favourite track |", screen);
        // The drawer is open on the first home screen: the Meetup enables the program and the
        // information; settings are always there; dialogue and notes are not enabled.
        Assert.Contains("recyclerView_menu (RecyclerView): 3 rows", screen);
        Assert.Contains("| Program", screen);
        Assert.Contains("| Information", screen);
        Assert.Contains("| Settings", screen);
        Assert.DoesNotContain("| Dialogue", screen);
        Assert.DoesNotContain("| Notes", screen);
        Assert.DoesNotContain("! crash", screen);

        // Back closes the drawer; one more Back by mistake opens it again rather than leaving the app.
        screen = Phone.Run("back");
        Assert.DoesNotContain("recyclerView_menu", screen);
        screen = Phone.Run("back");
        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.Contains("recyclerView_menu (RecyclerView): 3 rows", screen);
    }

    [Fact]
    public async Task SecondStartGoesStraightHomeAlsoInLauncherMode()
    {
        JoinMeetup();

        var screen = StartAgain();

        Assert.StartsWith("== BrandActivity ==", screen);
        Assert.Contains("txtEventName (TextView): \"Community Meetup\"", screen);
        Assert.Contains("BrandTable (ListView): 9 rows", screen);

        // The launcher: the app is one of My Apps and the active one (what the launcher's own
        // first-run screens record); the settings choose launcher mode.
        LauncherApp.AddAppToMyApps(new MySubscribedApp("1001", "Harbour Events", "https://files.example/harbour/icon.png"));
        LauncherApp.UpdateMyAppStatusInDB("1001", true);
        AppSettings.Current.LauncherMode = true;
        try
        {
            // The screens on top while the app starts, looked at every few milliseconds (the splash
            // shows for 400 ms at least).
            var seen = new HashSet<string>();
            using var stop = new CancellationTokenSource();
            var watcher = Task.Run(async () =>
            {
                while (!stop.IsCancellationRequested)
                {
                    try
                    {
                        if (Host.Top is { } top)
                        {
                            lock (seen)
                            {
                                seen.Add(top.GetType().Name);
                            }
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // The stack changed while it was read.
                    }
                    await Task.Delay(5);
                }
            });
            screen = StartAgain();
            stop.Cancel();
            await watcher;

            Assert.Contains("SecondSplashActivity", seen);
            Assert.StartsWith("== BrandActivity ==", screen);
            Assert.Contains("txtEventName (TextView): \"Community Meetup\"", screen);
            Assert.DoesNotContain("! crash", screen);
        }
        finally
        {
            AppSettings.Current.LauncherMode = false;
        }
    }
}
