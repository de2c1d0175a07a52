/*
 * Holds error code strings as constants. Six of them cover authentication and limit errors; Failed
 * and Retry are lowercase, so a case-sensitive comparison needs them exactly as written.
 */
namespace RenleDex.Standard.HelperClasses
{
    public static class ErrorType
    {
        public const string InvalidAppCode = "Auth_InvalidAppCode";
        public const string InvalidCredentials = "Auth_InvalidCredentials";
        public const string InvalidInstance = "Auth_InvalidInstance";
        public const string RequiredAppTicketCode = "Auth_RequiredAppTicketCode";
        public const string Participant_LimitReach = "Participant_LimitReach";
        public const string Attendee_LimitReach_Application = "Attendee_LimitReach_Application";
        #region Non Auth
        public const string Failed = "failed";
        public const string Retry = "retry";
        #endregion
    }
}
