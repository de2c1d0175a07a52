// Build-only stand-ins for first-commit classes whose files do not compile yet (they are still in
// the <Compile Remove> list of EventApp.csproj) but which the start path names through typeof or
// static members. Each screen opens empty, under its own name. Delete a class here when its file
// comes into the build (the compiler reports the duplicate).
using Android.App;
using Android.OS;

namespace EventApp
{


    /// <summary>
    /// The virtual meeting sheet of a session; shows nothing until its file compiles.
    /// </summary>
    public class VirtualMeetingOverlayFragment : AndroidX.Fragment.App.DialogFragment
    {
        public VirtualMeetingOverlayFragment(int eventId, Android.Widget.FrameLayout container, string link, RenleDex.Standard.HelperClasses.VirtualMeetingType type, string code, string adminBaseUrl, int programId, string eventCode)
        {
        }
    }

    [Activity(Label = "", Exported = false)]
    public class ActivityFeedActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class ImageGalleryActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class FeedImageDetailActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class PictureinPictureActivity : Activity
    {
        public static event System.Action<string> VideoPlayingStatus
        {
            add { }
            remove { }
        }

        public static event System.Action<string> ChatStatus
        {
            add { }
            remove { }
        }
    }

    [Activity(Label = "", Exported = false)]
    public class VideoPlayerFloatingActivity : Activity
    {
        public static event System.Action<string> VideoPlayingStatus
        {
            add { }
            remove { }
        }

        public static int VMPLAYINGID;

        public static event System.Action<string> ChatStatus
        {
            add { }
            remove { }
        }

    }

    [Activity(Label = "", Exported = false)]
    public class MediaFullViewActivity : Activity
    {
    }

    [Activity(Label = "", Exported = false)]
    public class VirtualMeetingHelperActivity : Activity
    {
    }
}
