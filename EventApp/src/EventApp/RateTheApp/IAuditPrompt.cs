/*
 * Contract with two operations, Run and ShowPrompt, each taking an Activity.
 */
using Android.App;

namespace EventApp.RateTheApp
{
    interface IAuditPrompt
    {
        void Run(Activity activity);

        void ShowPrompt(Activity activity);
    }
}
