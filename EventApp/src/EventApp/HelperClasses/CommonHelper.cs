/*
 * Shared UI helpers reached through the lazily created singleton Instance: an overlay spinner
 * added to an activity's root view, a non-cancelable progress dialog, and a caution dialog with a
 * single OK button. Dialog work runs through RunOnUiThread, and the dialog texts come from the
 * app's string resources.
 */
using Android.App;
using Android.Widget;
using Android.Views;
using Android.Util;

#pragma warning disable CS0618 // Type or member is obsolete (for Android.App.AlertDialog)
namespace EventApp.HelperClasses
{
    public class CommonHelper
    {
        static CommonHelper _instance;
        internal static CommonHelper Instance
        {
            get
            {
                // The instance is created on first access; the private constructor makes Instance
                // the only way to obtain one.
                if (_instance == null)
                    _instance = new CommonHelper();
                return _instance;
            }
        }

        private CommonHelper()
        {
        }

        /// <summary>
        /// The spinner is returned hidden, and the caller shows and hides it through Visibility.
        /// Each call adds another overlay layer to the root view.
        /// </summary>
        public ProgressBar SetProgressbar(Activity Ctx)
        {
            //Creates the ProgressBar
            var mainView = (ViewGroup)Ctx.FindViewById(Android.Resource.Id.Content).RootView;
            ProgressBar spinner;
            RelativeLayout relativeLayout = new RelativeLayout(Ctx);
            spinner = new ProgressBar(Ctx, null, Android.Resource.Attribute.ProgressBarStyle);
            spinner.Indeterminate = true;
            spinner.Visibility = ViewStates.Gone;
            RelativeLayout.LayoutParams layColl = new RelativeLayout.LayoutParams(
            ViewGroup.LayoutParams.MatchParent,
            ViewGroup.LayoutParams.MatchParent);
            relativeLayout.SetBackgroundResource(Resource.Color.screenBackgroundTransparentBlack);
            relativeLayout.SetGravity(GravityFlags.Center);
            relativeLayout.AddView(spinner);
            // The overlay fills the root view with the translucent background and centers the
            // spinner; only the spinner starts hidden, while the layout itself is added visible.
            mainView.AddView(relativeLayout, layColl);
            return spinner;
        }

        /// <summary>
        /// The dialog is built but not shown, so the caller must call Show. It is assigned inside
        /// the UI-thread action, so a call from another thread only queues that action and can
        /// return null.
        /// </summary>
        public AlertDialog SetProgressDialog(Activity Ctx)
        {
            AlertDialog dialog = null;
            Ctx.RunOnUiThread(() =>
            {
                LinearLayout layout = new LinearLayout(Ctx);
                layout.Orientation = Orientation.Horizontal;
                layout.SetPadding(25, 25, 25, 25);
                layout.SetGravity(GravityFlags.Center);

                LinearLayout.LayoutParams parms = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent,
                                             LinearLayout.LayoutParams.WrapContent);
                parms.Gravity = GravityFlags.Center;
                layout.LayoutParameters = parms;
                ProgressBar progress = new ProgressBar(Ctx, null, Android.Resource.Attribute.ProgressBarStyle);
                progress.Indeterminate = true;
                progress.SetPadding(0, 0, 25, 0);
                progress.LayoutParameters = parms;

                parms = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent,
                                             LinearLayout.LayoutParams.WrapContent);
                parms.Gravity = GravityFlags.Center;

                layout.AddView(progress);

                AlertDialog.Builder alert = new AlertDialog.Builder(Ctx);
                alert.SetCancelable(false);
                alert.SetView(layout);
                dialog = alert.Create();
                // Copies the window's current attributes and changes only width and height to wrap
                // content, so the dialog shrinks to fit the spinner.
                if (dialog.Window != null)
                {
                    WindowManagerLayoutParams lp = new WindowManagerLayoutParams();
                    lp.CopyFrom(dialog.Window.Attributes);
                    lp.Width = WindowManagerLayoutParams.WrapContent;
                    lp.Height = WindowManagerLayoutParams.WrapContent;
                    dialog.Window.Attributes = lp;
                }
            });
            return dialog;
        }

        public void ShowOkDialog(Activity Ctx, string message)
        {
            //Makes the OK dialog
            Ctx.RunOnUiThread(() =>
            {
                AlertDialog adDialog = null;
                adDialog = new AlertDialog.Builder(Ctx).Create();
                adDialog.SetTitle(Ctx.Resources.GetString(Resource.String.label_caution));
                adDialog.SetMessage(message);
                // Not cancelable, so back presses and outside taps do nothing and only the OK
                // button closes it.
                adDialog.SetCancelable(false);
                adDialog.SetButton(Ctx.Resources.GetString(Resource.String.label_ok), (_, __) =>
                {
                    adDialog.Hide();
                    adDialog.Cancel();
                });
                adDialog.Show();
            });
        }

    }
}
