// Build-only stand-ins for first-commit classes whose files do not compile yet (they are still in
// the <Compile Remove> list of EventApp.csproj) but which the start path names through typeof or
// static members. Each screen opens empty, under its own name. Delete a class here when its file
// comes into the build (the compiler reports the duplicate).
using Android.App;
using Android.OS;

namespace EventApp
{
    [Activity(Label = "", Exported = false)]
    public class AddEventActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class BrandActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class FormsEntryActivity : Activity
    {
        public static object BindingContext { get; set; }
    }

    [Activity(Label = "", Exported = false)]
    public class GDPRHelperActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class RegistrationCodeActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class RenledexGoActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class SegmentActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class WebviewActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class WelcomeActivity : Activity
    {
    }

    /// <summary>
    /// The chat service's state flags.
    /// </summary>
    public class ChatHelperDroid
    {
        public static bool IsChatInitializing { get; set; }
        public static bool IsChatInitialized { get; set; }
        public static bool isInitApproved = true;
    }
}

namespace EventApp.CustomView.RewardsToastMessages
{
    /// <summary>
    /// The points toast; shows nothing until its file compiles.
    /// </summary>
    public class CustomToastMessageRewards
    {
        public static void DisplayRewardsToast(Activity ctx)
        {
        }
    }
}

namespace Ixvovik.Android.Activity
{
    [global::Android.App.Activity(Label = "", Exported = false)]
    public class GroupSelectionActivity : global::Android.App.Activity
    {
    }
}
