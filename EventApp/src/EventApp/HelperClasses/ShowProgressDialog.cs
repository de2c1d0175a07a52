/*
 * Exposes the shared CustomAndHudDialog progress overlay through IShowProgressDialog, showing it
 * with a message over the current activity and dismissing it.
 */
using EventApp.Core.Interfaces;
using Microsoft.Maui.ApplicationModel;
using EventApp.CustomAndHud;

namespace EventApp.HelperClasses
{
    class ShowProgressDialog : IShowProgressDialog
    {
        public void dissmissDialog()
        {
            CustomAndHudDialog.Shared.Dismiss();
        }

        public void showDialog(string message)
        {
            CustomAndHudDialog.Shared.Show(Platform.CurrentActivity, message);
        }
    }
}
