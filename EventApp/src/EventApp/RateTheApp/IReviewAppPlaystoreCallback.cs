using Android.App;

namespace EventApp.RateTheApp
{
    public interface IReviewAppPlaystoreCallback
    {

        // Called when the user has intented to rate the app.
        // Returns true if the playstore rate express should be launched.
        bool OnReviewAppPlaystoreResponse();

    }
}
