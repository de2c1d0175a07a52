/*
 * Shows one progress dialog for the whole app through Shared, with a spinner or a progress bar and
 * an optional status line. statusLock guards the current dialog and its text view. Show either
 * updates the text of the dialog already on screen or replaces it with a new one. Dismiss and the
 * optional timeout close it through DismissCurrent, which clears both fields.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace EventApp.CustomAndHud
{
    /// <summary>
    /// The app's progress HUD: one dialog at a time with a spinner and a status text, shown over
    /// the given screen until Dismiss, the timeout or (when a cancel callback is given) Back.
    /// </summary>
    public class CustomAndHudDialog
    {
        public enum MaskType
        {
            None = 1,
            Clear = 2,
            Black = 3
        }

        /// <summary>
        /// A single instance, so Show and Dismiss from any screen act on the same dialog.
        /// </summary>
        public static CustomAndHudDialog Shared { get; } = new CustomAndHudDialog();

        private readonly object statusLock = new object();
        private Dialog currentDialog;
        private TextView statusText;

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null, Action<Dialog> prepareDialogCallback = null, Action<Dialog> dialogShownCallback = null)
        {
            lock (statusLock)
            {
                // A second Show while the dialog is visible keeps its progress, callbacks and
                // timeout; only the status text changes.
                if (currentDialog != null && currentDialog.IsShowing && statusText != null)
                {
                    // Already on screen: only the text changes.
                    statusText.Text = status ?? string.Empty;
                    return;
                }
                // Clears a dialog that still exists but is no longer showing before a new one is
                // built.
                DismissCurrent();

                var layout = new LinearLayout(context) { Orientation = Orientation.Vertical };
                // A progress below zero gives an indeterminate spinner. For example, -1 spins,
                // while 40 sets a fixed value of 40.
                layout.AddView(new ProgressBar(context) { Indeterminate = progress < 0, Progress = Math.Max(0, progress) });
                statusText = new TextView(context) { Text = status ?? string.Empty };
                statusText.Visibility = string.IsNullOrEmpty(status) ? ViewStates.Gone : ViewStates.Visible;
                layout.AddView(statusText);
                if (clickCallback != null)
                {
                    layout.Click += (s, e) => clickCallback();
                }

                var dialog = new Dialog(context);
                dialog.SetContentView(layout);
                // Back cancels the dialog only when a cancel callback is given.
                dialog.SetCancelable(cancelCallback != null);
                if (cancelCallback != null)
                {
                    dialog.CancelEvent += (s, e) => cancelCallback();
                }
                // prepareDialogCallback runs before the dialog appears, and dialogShownCallback
                // runs after it is shown.
                prepareDialogCallback?.Invoke(dialog);
                currentDialog = dialog;
                dialog.Show();
                dialogShownCallback?.Invoke(dialog);

                if (timeout.HasValue && timeout.Value > TimeSpan.Zero)
                {
                    System.Threading.Tasks.Task.Delay(timeout.Value).ContinueWith(_ =>
                    {
                        lock (statusLock)
                        {
                            // The identity check stops an old timer from closing a newer dialog.
                            // For example, Show A with 5 s, then Dismiss, then Show B: when A's
                            // timer fires, B stays open.
                            if (currentDialog == dialog)
                            {
                                DismissCurrent();
                            }
                        }
                    });
                }
            }
        }

        public void Dismiss(Context context = null)
        {
            lock (statusLock)
            {
                DismissCurrent();
            }
        }

        /// <summary>
        /// Callers must hold statusLock.
        /// </summary>
        private void DismissCurrent()
        {
            currentDialog?.Dismiss();
            currentDialog = null;
            statusText = null;
        }
    }
}
