/*
 * Hides the on-screen keyboard for whichever activity MAUI reports as current, and keeps a static
 * open flag that only OpenKeyboard and CloseKeyboard change.
 */
using Android.App;
using Android.Content;
using Android.Views;

using Android.Views.InputMethods;
using EventApp.Core.Interfaces;

namespace EventApp.HelperClasses
{
    class KeyboardHelper : IKeyboardHelper
    {
        /// <summary>
        /// Shared by all instances; HideKeyboard does not reset it.
        /// </summary>
        public static bool isOpen = false;

        public void HideKeyboard()
        {
            Android.App.Activity activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            // With no current activity or no input method manager, nothing is hidden.
            InputMethodManager inputMethodManager = activity?.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputMethodManager != null && activity != null)
            {
                Android.App.Activity weakRefContext = activity;
                if (weakRefContext.CurrentFocus != null)
                {
                    var t = weakRefContext.Window.DecorView.RootView.WindowToken;
                }
                // Hiding uses the decor view's window token, so it does not depend on which view
                // holds focus; clearing focus afterwards takes focus off the focused field.
                inputMethodManager.HideSoftInputFromWindow(weakRefContext.Window.DecorView.WindowToken, 0);
                weakRefContext.Window.DecorView.ClearFocus();
            }
        }

        public void OpenKeyboard()
        {
            isOpen = true;
        }

        public void CloseKeyboard()
        {
            isOpen = false;
        }
        public void AddKeyboardNotification()
        {
        }

        public void RemoveKeyboardNotification()
        {

        }
    }
}
