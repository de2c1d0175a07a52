/*
 * Media controller that calls OnBackPressed on the activity passed to its constructor when the
 * Back key is released. It still hands every key event, Back included, to the base MediaController
 * for its normal handling.
 */
using AndroidX.Fragment.App;
using Android.Views;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Java.Lang;
using Ixvovik.Android.Activity;
using EventApp.Core.Model;
using EventApp.Core.HelperClasses;
using Ixvovik.Android;
using Android.Views.InputMethods;

namespace EventApp.CustomView
{
    public class CustomMediaController: MediaController
    {
        private FragmentActivity act;

        public CustomMediaController(Context context, FragmentActivity myActivity): base(context)
        {
            act = myActivity;
        }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            // Only the Up action triggers it, so one Back press calls OnBackPressed once rather
            // than for both the down and the up event.
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                act.OnBackPressed();
            }
            return base.DispatchKeyEvent(e);
        }
    }

}
