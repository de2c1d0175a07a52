/*
 * Outcomes of an account check: confirmed, not confirmed, blocked, or unauthorized.
 */
namespace EventApp
{
    public enum AccountResponseEnum
    {
        Confirmed,
        NotConfirmed,
        BlockedAccount,
        UnAuthorizedAccount,
    }
}
