/*
 * Result of checking a confirmed account email: a success flag, an error code, an
 * AccountResponseEnum value with its text, and a password string.
 */
namespace RenleDex.Standard.Model
{
    public class VerifyAccountConfirmedEmailResponse
    {
        public bool Success { get; set; }
        public string ErrorCode { get; set; }
        public AccountResponseEnum AccountResponse { get; set; }
        public string AccountResponseText { get; set; }
        public string Password { get; set; }
    }
}
