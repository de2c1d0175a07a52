/*
 * Checks a user id string and returns whether it is valid.
 */
using Android.App;

namespace EventApp.RateTheApp
{
    public interface IValidateUserIdentifier
    {
        bool IsUserIdValid(string userId);
    }
}
