/*
 * Callback invoked on a negative user response, returning a bool.
 */
using Android.App;

namespace EventApp.RateTheApp
{
    public interface INegativeResponseInterceptCallback
    {
        bool OnNegativeUserResponse();
    }
}
