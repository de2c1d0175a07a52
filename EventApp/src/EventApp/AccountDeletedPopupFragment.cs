using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.DB;

namespace EventApp
{
    /// <summary>
    /// Tells the user that their data has been deleted. OK tears down the clients of the wiped data
    /// and starts the app afresh, which opens the sign-up screen (as the start-up does for a deleted
    /// participant).
    /// </summary>
    class AccountDeletedPopupFragment : DialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.account_deleted_popup, container, false);
            Cancelable = false;
            view.FindViewById<TextView>(Resource.Id.txtAccountDeletedOk).Click += (sender, e) =>
            {
                APIClient.DisposeInstance();
                RenleDexSQLClient.Dispose();
                SQLClient.DisposeSQLClient(true);
                ChatSQLClient.DisposeSQLClient(true);
                Intent restartIntent = new Intent(Activity, typeof(SplashActivity));
                restartIntent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                Activity.StartActivity(restartIntent);
                Dismiss();
            };
            return view;
        }
    }
}
