/*
 * Key listener that moves focus to the previous EditText, if one was given, when Delete is pressed
 * down in an empty EditText.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Ixvovik.Android.HelperClasses
{
    public class GenericKeyEvent : Java.Lang.Object, global::Android.Views.View.IOnKeyListener
    {
        private EditText currentView, previousView;

        public GenericKeyEvent(EditText currentView, EditText? previousView)
        {
            this.currentView = currentView;
            this.previousView = previousView;
        }

        public bool OnKey(View? v, [GeneratedEnum] Keycode keyCode, KeyEvent? e)
        {
            // On an empty field the key is consumed even when there is no previous view. A
            // non-empty field returns false, so the default deletion still runs.
            if (e!.Action == KeyEventActions.Down && keyCode == Keycode.Del
                && string.IsNullOrEmpty(currentView.Text.ToString()))
            {
                if (previousView != null)
                {
                    previousView.RequestFocus();
                }
                return true;
            }
            return false;
        }
    }
}
