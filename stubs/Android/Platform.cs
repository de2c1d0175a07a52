// Plain stand-in of the Android platform: smaller Android namespaces - manifest permissions, accessibility, settings, media.
namespace Android
{
    public sealed partial class Manifest
    {
        public static partial class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Views.Accessibility
{
    public enum EventTypes
    {
        ViewFocused = 8,
        ViewHoverEnter = 128,
        Announcement = 16384,
    }

    public partial class AccessibilityEvent : Java.Lang.Object
    {
        public static AccessibilityEvent Obtain() => new AccessibilityEvent();
        public EventTypes EventType { get; set; }
        public IList<Java.Lang.ICharSequence> Text { get; } = new List<Java.Lang.ICharSequence>();
    }

    /// <summary>No screen reader runs on the device.</summary>
    public partial class AccessibilityManager : Java.Lang.Object
    {
        /// <summary>
        /// Always false in this stub, so no screen reader ever counts as running, whereas Android
        /// reports whether accessibility is turned on.
        /// </summary>
        public bool IsEnabled => false;
        /// <summary>
        /// Drops the event here, whereas Android passes it to the running accessibility services.
        /// </summary>
        public void SendAccessibilityEvent(AccessibilityEvent e)
        {
        }
    }
}

namespace Android.Provider
{
    public static partial class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Media
{
    public enum Orientation
    {
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8,
    }
}

namespace AndroidX.ExifInterface.Media
{
    public partial class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
    }
}
