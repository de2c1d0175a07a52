/*
 * Holds fixed names as static read-only properties that other code passes around as keys: a
 * database connection prefix, the Firebase messaging database and store names, the auth and
 * current-event keys, and one name per local data store. Each property is expression-bodied with
 * no setter, so every read returns the same literal and no caller can change it at run time.
 */
namespace RenleDex.Standard.HelperClasses
{
    /// <summary>
    /// constant class will contain needed repeatable constants in Header to reference
    /// </summary>
    public class ConstantsHelper
    {
        /// <summary>
        /// Changing any literal here changes the name every caller uses, so data written under the
        /// old name is no longer reached through that property.
        /// </summary>
        public static string DbConnectionPrefix => "RenleDex";
        public static string FireBaseDBName => "firebase-messaging-database";
        public static string FireBaseDBStoreName => "firebase-messaging-store";

        //// IndexedDB Store Name
        public static string AuthToken => "AuthToken";
        public static string CurrentEventId => "CurrentEventId";
        /// <summary>
        /// Unlike the names around it, this value ends in a hyphen.
        /// </summary>
        public static string AuthDetails => "appauthdetail-";
        public static string ProgramItemsStoreName => "ProgramItems";
        public static string RequestedTimeUtilityStoreName => "RequestedTimeUtility";
        public static string TracksStoreName => "TrackInformations";
        public static string ParticipantQuestionsStoreName => "ParticipantQuestions";
        public static string TagsStoreName => "Tags";
        public static string EvaluationQuestionsStoreName => "EvaluationQuestions";
        public static string ApplicationStoreName => "Application";
        public static string EventsStoreName => "Events";
        /// <summary>
        /// The stored literal does not always match the property name, here and for the
        /// notification options and ticket stores, so always go through the property rather than
        /// retyping a name.
        /// </summary>
        public static string ProgramEvaluationResponsesStoreName => "ProgramEvaluationAnswers";
        public static string ProgramQuestionResponseStoreName => "ProgramQuestionResponse";
        public static string MyProgramStorename => "MyProgramsStore";
        public static string CustomCategoryStoreName => "CustomCategoryItem";
        public static string NotificationsStoreName => "NotificationItem";
        public static string UsageDataStoreName => "UsageData";
        public static string NotificationsOptionsStoreName => "DialogueOptionsResponse";
        public static string UserStateStoreName => "UserStateStore";
        public static string ParticipantStoreName => "Participant";
        public static string InterestStoreName => "Interest";
        public static string ParticipantInterestStoreName => "ParticipantInterest";
        public static string ChatMessageStoreName => "ChatMessage";
        public static string ChatParticipantStoreName => "ChatParticipant";
        public static string MyInformationStoreName => "MyInformation";
        public static string LeaderboardParticipantStoreName => "LeaderboardParticipant";
        public static string EventGamificationRuleStoreName => "EventGamificationRule";
        public static string MyGamificationRankStoreName => "MyGamificationRank";
        public static string EventLeaderboardStoreName => "EventLeaderboard";
        public static string ParticipantGamificationPointStoreName => "ParticipantGamificationPoint";
        public static string ParticipantExtraInformationStoreName => "ParticipantExtraInformation";
        public static string TicketStoreName => "TicketData";
        public static string GroupSelectionQuestionStoreName => "GroupSelectionQuestion";
        public static string GroupSelectionOptionStoreName => "GroupSelectionOption";
        public static string ChatChannelStoreName => "ChatChannel";
    }
}
