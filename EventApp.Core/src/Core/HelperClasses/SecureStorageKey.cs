/*
 * Holds, as compile-time constants, the string names under which values are saved in secure
 * storage. The struct has no instance data and serves only to group the names. Because they are
 * const, each value is copied into the calling code when it is built, so a changed value takes
 * effect only in code that is rebuilt. Some pairs share one value and so name a single stored
 * entry. The PascalCase names at the end are defined from the upper-case ones.
 */
using RenleDex.Standard.HelperClasses;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Key names for secure storage. Changing a value makes stored entries under the old name
    /// unreachable.
    /// </summary>
    public readonly struct SecureStorageKey
    {
        public const string APPID = "AppId";
        /// <summary>
        /// Its value differs from EVENT_ID's ("GlobalEventId"), so the two names read separate
        /// stored entries.
        /// </summary>
        public const string PREF_EVENTID = "EventId";
        public const string EVENT_ID = "GlobalEventId";
        public const string CHOOSE_FILTER = "ChooseFilter";
        public const string SELECTED_INTERESTS = "SelectedInterests";
        public const string SELECTED_TAGS = "SelectedTags";
        public const string AUTHTOKEN = "AuthToken";
        public const string REFRESHTOKEN = "RefreshToken";
        public const string PREF_EVENTCODE = "EventCode";
        /// <summary>
        /// Separate from PREF_EVENTCODE; the two event-code names never read each other's entry.
        /// </summary>
        public const string GLOBAL_EVENTCODE = "GlobalEventCode";
        public const string LASTREFRESHMENUTIME = "LastRefreshMenuTime";
        public const string LASTLONGREFRESHMENUTIME = "LastLongRefreshMenuTime";
        public const string PUSHINSTANCE_ID = "PushInstanceId";
        public const string PUSHREGISTRATION_ID = "PushRegistrationId";
        /// <summary>
        /// CURRENTCHECKEDINSTATUS below has this same value, so both names reach one entry.
        /// </summary>
        public const string CHECKINSTATUS = "CheckInStatus";
        public const string ISCHECKIN = "IsCheckIn";
        public const string MYUSERNAME = "MyUserName";
        public const string MYPASSWORD = "MyPassword";
        public const string MYUNIQUE_ID = "MyUniqueId";
        public const string ACTIVITY_TYPE = "ActivityType";
        public const string FOLDERID = "FolderId";
        public const string PROGRAM_TRACKTITLE = "ProgramTrackTitle";
        public const string MYPROGRAM_REMINDER = "MyProgramReminders";
        /// <summary>
        /// Has the same value as PROGRAM_TRACKTITLE, so both names read and write the same stored
        /// entry.
        /// </summary>
        public const string STARTDATE = "ProgramTrackTitle";
        public const string CURRENTAPP_ID = "CurrentAppId";
        public const string SPLASHURL = "SplashUrl";
        public const string CLIENTGUID = "ClientGuid";
        public const string LASTKEY = "LastKey";
        public const string FIREBASEDEEPLINK = "FirebaseDeepLink";
        public const string LastMESSAGE_ID = "LastMessageId";
        public const string POLICY_ID = "PolicyId";
        /// <summary>
        /// Has the same value as CHECKINSTATUS, so both names read and write the same stored entry.
        /// </summary>
        public const string CURRENTCHECKEDINSTATUS = "CheckInStatus";
        public const string FIRSTBRANDSCREEN = "FirstBrandScreen";
        /// <summary>
        /// These six keys use a dotted prefix rather than a plain word. The whole string, prefix
        /// included, is the storage name, so it must be kept exactly to reach entries already
        /// saved.
        /// </summary>
        public const string KEY_DONT_REMIND = "com.auditmyapp.versionsdontremind";
        public const string KEY_DATE_INSTALLED_VERSION = "com.auditmyapp.dateinstalled";
        public const string KEY_NUM_USES_FOR_VERSION = "com.auditmyapp.versionuses";
        public const string KEY_LAST_VERSION = "com.auditmyapp.lastversion";
        public const string KEY_REMIND_LATER = "com.auditmyapp.remindlater";
        public const string KEY_REMIND_LATER_DATE = "com.auditmyapp.remindlaterdate";
        /// <summary>
        /// Distinct from PROPERTY_APP_VERSION and PROPERTY_ON_SERVER; each of the three names its
        /// own entry.
        /// </summary>
        public const string PROPERTY_REG_ID = "regId";
        public const string PROPERTY_APP_VERSION = "appVersion";
        public const string PROPERTY_ON_SERVER = "onServer";
        public const string BACKOFF_MS = "backoff_ms";
        /// <summary>
        /// Milestone counter. GamificationClass combines it with the app and event ids through
        /// GetFormattedKey, giving one counter per event.
        /// </summary>
        public const string CURRENTPOINTS_COUNT = "CurrentPointsCount";
        public const string ISAPPRATED = "IsAppRated";
        /// <summary>
        /// Ends in an underscore, so any text appended to this name starts after the underscore.
        /// </summary>
        public const string LASTSOCIALMEDIATIME = "LastSocialMediaTime_";
        public const string LASTMESSAGE = "LastMessage";
        public const string DEVICETOKEN = "DeviceToken";
        public const string KEY = "key";
        public const string ENTEREVENTCODE = "EnterEventCode";
        public const string SLIDESHOW = "slideShow";
        public const string ENCRYPTEDAPPID = "EncryptedAppId";
        public const string REFERESHMENUONPUSH = "RefereshMenuOnPush";
        public const string EVENTLANG = "EventLang";
        public const string ParticipantId = "ParticipantId";
        /// <summary>
        /// Defined from APPID rather than as a literal, so the two names always hold the same
        /// string and reach one entry. Changing APPID's value changes both.
        /// </summary>
        public const string AppId = APPID;
        /// <summary>
        /// An alias of EVENT_ID ("GlobalEventId"), not of PREF_EVENTID, despite the shorter name.
        /// </summary>
        public const string GlobalEventId = EVENT_ID;
        public const string AuthToken = AUTHTOKEN;
        public const string LastRefreshMenuTime = LASTREFRESHMENUTIME;
        public const string IsCheckIn = ISCHECKIN;
        public const string MyProgramReminders = MYPROGRAM_REMINDER;
        /// <summary>
        /// An alias of CURRENTPOINTS_COUNT, so it gives the same base name when combined with the
        /// app and event ids.
        /// </summary>
        public const string CurrentPointsCount = CURRENTPOINTS_COUNT;
        public const string EventLang = EVENTLANG;
    }

}
