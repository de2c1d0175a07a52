namespace EventApp.Core.AppAsync
{
    /// <summary>
    /// The extras the QR scanner is opened with for web access (each key's name is its Value), and
    /// the web-access modules it can be opened for.
    /// </summary>
    public static class ExtraConstants
    {
        public static readonly ExtraKey EntityId = new ExtraKey("EntityId");
        public static readonly ExtraKey EventId = new ExtraKey("EventId");
        public static readonly ExtraKey EventCode = new ExtraKey("EventCode");
        public static readonly ExtraKey OverrideBackButton = new ExtraKey("OverrideBackButton");
        public static readonly ExtraKey WebAccess = new ExtraKey("WebAccess");
        public static readonly ExtraKey WebAccessModule = new ExtraKey("WebAccessModule");
        public static readonly ExtraKey Title = new ExtraKey("Title");

        /// <summary>The event's live stream watched on another screen.</summary>
        public const string ModuleWatchLive = "EventWatchLive";
        /// <summary>A public event on another screen.</summary>
        public const string ModuleEvent = "PublicEvent";
        /// <summary>An event joined with its code, on another screen.</summary>
        public const string ModulePrivateEvent = "PrivateEvent";
    }

    /// <summary>
    /// The name of one extra.
    /// </summary>
    public sealed class ExtraKey
    {
        public ExtraKey(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
