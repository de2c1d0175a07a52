/*
 * Shows native alert dialogs on the current MAUI activity in the action_sheet_dialog style and
 * turns each button tap into the result of a Task through a TaskCompletionSource. Each method
 * builds the dialog, sizes its window to wrap its content, shows it and returns the pending task
 * at once. The task completes only from the button callbacks.
 */
using EventApp.Core.Interfaces;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EventApp;
using System.Threading.Tasks;

namespace EventApp.HelperClasses
{
    class CustomPopups : ICustomPopups
    {
        public Task<string> DisplayCustomActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var tcs = new TaskCompletionSource<string>();
            Android.App.AlertDialog.Builder AlertDialog;
            AlertDialog = new Android.App.AlertDialog.Builder(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, Resource.Style.action_sheet_dialog);
            AlertDialog.SetTitle(title);

            // Tapping cancel completes the task with the cancel label itself, so callers compare
            // the returned string against it.
            AlertDialog.SetNegativeButton(cancel, (sender, args) =>
            {
                tcs.SetResult(cancel);
            });

            var listitem = new string[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                listitem[i] = buttons[i];
            }
            // args.Which is the index of the tapped item in buttons, so the task yields that
            // button's text, e.g. index 1 of {"Edit", "Delete"} gives "Delete".
            AlertDialog.SetItems(buttons, (sender, args) =>
            {
                tcs.SetResult(buttons[args.Which]);
            });
            Android.App.Dialog alert = AlertDialog.Create();
            Window window = alert.Window;
            // The window exists once Create has run, so its layout is set before Show.
            window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            alert.Show();

            return tcs.Task;
        }

        /// <summary>
        /// Although typed as Task, it completes with the cancel label when the single button is
        /// tapped.
        /// </summary>
        public Task DisplayCustomAlert(string title, string message, string cancel)
        {
            var tcs = new TaskCompletionSource<string>();
            Android.App.AlertDialog.Builder AlertDialog;
            AlertDialog = new Android.App.AlertDialog.Builder(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, Resource.Style.action_sheet_dialog);
            AlertDialog.SetTitle(title);
            AlertDialog.SetMessage(message);

            // The positive slot holds the only button in this dialog.
            AlertDialog.SetPositiveButton(cancel, (sender, args) =>
            {
                tcs.SetResult(cancel);
            });

            Android.App.Dialog alert = AlertDialog.Create();
            Window window = alert.Window;
            window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            alert.Show();

            return tcs.Task;
        }
        /// <summary>
        /// Completes with true for accept and false for cancel.
        /// </summary>
        public Task<bool> DisplayCustomAlert(string title, string message, string accept, string cancel)
        {
            var tcs = new TaskCompletionSource<bool>();
            Android.App.AlertDialog.Builder AlertDialog;
            AlertDialog = new Android.App.AlertDialog.Builder(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, Resource.Style.action_sheet_dialog);
            AlertDialog.SetTitle(title);
            AlertDialog.SetMessage(message);

            AlertDialog.SetPositiveButton(accept, (sender, args) =>
            {
                tcs.SetResult(true);
            });
            AlertDialog.SetNegativeButton(cancel, (sender, args) =>
            {
                tcs.SetResult(false);
            });

            Android.App.Dialog alert = AlertDialog.Create();
            Window window = alert.Window;
            window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            alert.Show();

            return tcs.Task;
        }



    }
}
