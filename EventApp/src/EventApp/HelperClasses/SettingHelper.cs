/*
 * Shows a dialog explaining that permissions are needed, with a button that opens this app's page
 * in the system settings.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.App;
using Android.Provider;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;

namespace EventApp.HelperClasses
{
    
    public class SettingHelper
    {
        public static void GotoSetting(Activity activity, string message)
        {
            var alertDialog = new Android.App.AlertDialog.Builder(activity, Android.App.AlertDialog.ThemeDeviceDefaultLight).Create();
            // Touching outside does not close the dialog, so the user must pick one of the two
            // buttons.
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetTitle("Permissions required");
            alertDialog.SetMessage(message);
            alertDialog.SetButton("Settings", (c, ev) =>
            {
                // Starts the settings activity from a thread-pool task with NewTask set. The
                // "package" URI built from the app's package name selects this app's details page.
                Task.Run(new System.Action(() =>
                {
                    Intent intent = new Intent(Settings.ActionApplicationDetailsSettings);
                    intent.AddFlags(ActivityFlags.NewTask);
                    var uri = Android.Net.Uri.FromParts("package", activity.ApplicationContext.PackageName, null);
                    intent.SetData(uri);
                    activity.StartActivity(intent);
                }));
            
            });
            alertDialog.SetButton2("Cancel", (c, ev) =>
            {
                alertDialog.Dismiss();

            });
            alertDialog.Show();
        }
    }
}
