using EventApp.Core.HelperClasses;

namespace EventApp.Core
{
    /// <summary>
    /// Names of per-app storage keys, used through nameof; each holds the stored key.
    /// </summary>
    public static class Constants
    {
        public const string AuthToken = SecureStorageKey.AuthToken;
        public const string PolicyId = SecureStorageKey.POLICY_ID;
        public const string FirebaseDeepLink = SecureStorageKey.FIREBASEDEEPLINK;
        public const string MyUniqueId = SecureStorageKey.MYUNIQUE_ID;
        public const string GlobalEventId = SecureStorageKey.GlobalEventId;
        public const string MyUserName = SecureStorageKey.MYUSERNAME;
        public const string MyPassword = SecureStorageKey.MYPASSWORD;
        // The extra naming the session a player plays.
        public const string ProgramItemId = nameof(ProgramItemId);
    }
}
