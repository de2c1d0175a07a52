/*
 * Stops parent views from intercepting a touch gesture while it is in progress, then lets them
 * intercept again when the gesture ends.
 */
using Android.Views;

namespace EventApp.HelperClasses
{
    public class DroidTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            v.Parent?.RequestDisallowInterceptTouchEvent(true);
            if (e.Action.HasFlag(MotionEventActions.Up) && e.ActionMasked.HasFlag(MotionEventActions.Up))
            {
                v.Parent?.RequestDisallowInterceptTouchEvent(false);
            }
            // Returning false leaves normal handling to the view.
            return false;
        }
    }
}
