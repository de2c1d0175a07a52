using RenleDex.Standard.Model;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// Values kept in memory for the likes row: whether the liker animation is hidden, the
    /// selected theme's colours and the current event's state. Nothing fills them yet; only the
    /// likes holder (ActivityFeedLikesHolder), which no screen builds, reads them.
    /// </summary>
    public static class MemoryCache
    {
        public static bool HideActivityFeedLikesAnimation { get; set; }
        public static CustomBranding SelectedAppTheme { get; set; }
        public static EventsData AllEventsData { get; set; }

        public class EventsData
        {
            public EventState Data { get; set; }
        }

        public class EventState
        {
            public int Active { get; set; }
            public int Deleted { get; set; }
        }
    }
}
