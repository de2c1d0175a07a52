using EventApp.Core.HelperClasses;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// Storage key names, as SecureStorageKey has them.
    /// </summary>
    public static class SecureKeys
    {
        public const string GlobalEventId = SecureStorageKey.GlobalEventId;
        public const string AuthToken = SecureStorageKey.AuthToken;
        public const string EventLang = SecureStorageKey.EventLang;
    }
}
