// Build-only stand-ins for first-commit classes whose files do not compile yet (they are still in
// the <Compile Remove> list of EventApp.csproj) but which the start path names through typeof or
// static members. Each screen opens empty, under its own name. Delete a class here when its file
// comes into the build (the compiler reports the duplicate).
using Android.App;
using Android.OS;

namespace EventApp
{


    [Activity(Label = "", Exported = false)]
    public class ActivityFeedActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class FeedImageDetailActivity : Activity
    {
    }
}
