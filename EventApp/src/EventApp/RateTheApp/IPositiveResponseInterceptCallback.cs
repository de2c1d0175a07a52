/*
 * Callback invoked on a positive user response, returning a bool.
 */
using Android.App;

namespace EventApp.RateTheApp
{
    public interface IPositiveResponseInterceptCallback
    {
        bool OnPositiveUserResponse();
    }
}
