/*
 * Confirmation dialog for removing the user's account. Confirming disables the confirm view, shows
 * an animated loader, and on a background thread asks the server to clear the participant's data.
 * On success it cancels reminders, stops chat, deletes local user data and, when the host is
 * ProfileListActivity, tells it to remove the user. The loader is hidden and the view re-enabled
 * on the UI thread whether or not this work succeeds. The cancel and cross views just dismiss the
 * dialog.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using EventApp.HelperClasses;
using static EventApp.Core.HelperClasses.SecureStorageWrapper;
using RenleDex.Standard.Api;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using static Android.Views.ViewGroup.LayoutParams;
using EventApp.Core.Model;

namespace EventApp
{
    class UserDeletionConfirmationPopUpFragment : DialogFragment
    {
        #region Properties And Fields

        /// <summary>
        /// The three numbered cross icons are given the same red glyph; the remaining views hold
        /// the header, texts and actions.
        /// </summary>
        TextView txtConfirmRemoveAccount, headerTxtRemoveAccount, txtCrossIcon, txtCancelRemoveAccount, crossIconOne, crossIconTwo, crossIconThree, removePopupSubHeader, txtLogout, txtDeleteAll, txtEventAccess;
        /// <summary>
        /// Animated loader that is made visible only while the removal request runs.
        /// </summary>
        ImageView loaderPlaceholder;
        #endregion

        #region Constructors
        public UserDeletionConfirmationPopUpFragment()
        {
        }
        #endregion

        #region Overridden Methods
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.remove_account_confirmation_alert, container, false);
            try
            {
                // Views are bound first because the Glide load and the click handlers below use
                // the fields InitViews assigns.
                InitViews(view);

                // Glide plays the raw loader resource into the placeholder view.
                Glide.With(this).Load(Resource.Raw.logoff_loader).Into(loaderPlaceholder);

                //to hide the corner of the alert which is outside our xml defined alert
                Dialog.Window.SetBackgroundDrawableResource(Android.Resource.Color.Transparent);

                // Confirm starts the removal; cancel and the cross icon share the handler that
                // only dismisses.
                txtConfirmRemoveAccount.Click += TxtConfirmRemoveAccount_Click;
                txtCancelRemoveAccount.Click += Dismiss_Click;
                txtCrossIcon.Click += Dismiss_Click;

            }
            catch (Exception e)
            {
                System.Console.WriteLine($"Exception stackTrace: {e.StackTrace}");
            }
            return view;
        }

        private void InitViews(View rootView)
        {
            txtConfirmRemoveAccount = rootView.FindViewById<TextView>(Resource.Id.txtConfirmRemoveAccount);
            crossIconOne = rootView.FindViewById<TextView>(Resource.Id.crossIconOne);
            crossIconTwo = rootView.FindViewById<TextView>(Resource.Id.crossIconTwo);
            crossIconThree = rootView.FindViewById<TextView>(Resource.Id.crossIconThree);
            headerTxtRemoveAccount = rootView.FindViewById<TextView>(Resource.Id.headerTxtRemoveAccount);
            txtCancelRemoveAccount = rootView.FindViewById<TextView>(Resource.Id.txtCancelRemoveAccount);
            removePopupSubHeader = rootView.FindViewById<TextView>(Resource.Id.removePopupSubHeader);
            txtCrossIcon = rootView.FindViewById<TextView>(Resource.Id.txtCrossIcon);
            txtLogout = rootView.FindViewById<TextView>(Resource.Id.txtLogout);
            txtDeleteAll = rootView.FindViewById<TextView>(Resource.Id.txtDeleteAll);
            txtEventAccess = rootView.FindViewById<TextView>(Resource.Id.txtEventAccess);
            loaderPlaceholder = rootView.FindViewById<ImageView>(Resource.Id.loaderPlaceholder);

            // The icon views need the icon font, or the FontAwesome glyph strings assigned below
            // would not render as icons.
            crossIconOne.SetTypeface(FontFactory.GetFontAwesome(Activity), Android.Graphics.TypefaceStyle.Normal);
            crossIconTwo.SetTypeface(FontFactory.GetFontAwesome(Activity), Android.Graphics.TypefaceStyle.Normal);
            crossIconThree.SetTypeface(FontFactory.GetFontAwesome(Activity), Android.Graphics.TypefaceStyle.Normal);
            txtCrossIcon.SetTypeface(FontFactory.GetFontAwesome(Activity), Android.Graphics.TypefaceStyle.Normal);
            headerTxtRemoveAccount.SetTypeface(FontFactory.GetFontBold(Activity), Android.Graphics.TypefaceStyle.Normal);
            txtConfirmRemoveAccount.SetTypeface(FontFactory.GetFontBold(Activity), Android.Graphics.TypefaceStyle.Normal);
            removePopupSubHeader.SetTypeface(FontFactory.GetFontMedium(Activity), Android.Graphics.TypefaceStyle.Normal);
            txtLogout.SetTypeface(FontFactory.GetFontRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
            txtDeleteAll.SetTypeface(FontFactory.GetFontRegular(Activity), Android.Graphics.TypefaceStyle.Normal);
            txtEventAccess.SetTypeface(FontFactory.GetFontRegular(Activity), Android.Graphics.TypefaceStyle.Normal);


            crossIconOne.Text = FontAwesomeIcons.CircleXMark;
            crossIconTwo.Text = FontAwesomeIcons.CircleXMark;
            crossIconThree.Text = FontAwesomeIcons.CircleXMark;
            txtCrossIcon.Text = FontAwesomeIcons.Xmark;

            crossIconOne.SetTextColor(Android.Graphics.Color.Red);
            crossIconTwo.SetTextColor(Android.Graphics.Color.Red);
            crossIconThree.SetTextColor(Android.Graphics.Color.Red);
        }

        private void TxtConfirmRemoveAccount_Click(object sender, EventArgs e)
        {
            // Disabling the tapped view blocks repeat taps while the request runs; the finally
            // block turns it back on.
            if (sender is TextView txt)
                txt.Enabled = false;

            loaderPlaceholder.Visibility = ViewStates.Visible;

            // This work runs on a background thread. Activity may already be null there, so the
            // host activity is captured before the work starts.
            var activity = Activity;
            Task.Run(async () =>
            {
                try
                {
                var appId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                // The auth token key is formatted with the app id converted to int.
                var authToken = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "AuthToken"));
                var response = await ParticipantsAPI.GetInstance(Util.DBManagerParams).ClearMyParticipantData(authToken);
                // A null or unsuccessful response skips all cleanup, and only the finally block
                // runs.
                if (response != null && response.Success)
                {
                    RemindersHelperClass.CancelAllReminder(activity);

                    Core.Utils.FromFireBaseDeepLink = false;
                    // Chat is shut down by a messaging-center message, a broadcast, and by
                    // resetting the three static chat flags so that a later chat initialisation
                    // starts from scratch.
                    Microsoft.Maui.Controls.MessagingCenter.Send(new RenleDex.Standard.Model.ChatStartMessage(), "ChatStopMessage");
                    Intent killChat = new Intent("com.renledexevent.killpip");
                    ChatHelperDroid.isInitApproved = false;
                    ChatHelperDroid.IsChatInitialized = false;
                    ChatHelperDroid.IsChatInitializing = false;
                    activity.SendBroadcast(killChat);

                    var userDeletionUtility = new UserDeletionUtility();
                    bool result = await userDeletionUtility.DeleteUserData();
                    // The host is told to remove the user only when local deletion reports
                    // success, but the dialog is dismissed either way.
                    if (result)
                    {
                        RemoveUserCallback(activity);
                    }
                    Dismiss();
                }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine($"Exception stackTrace: {ex.StackTrace}");
                }
                finally
                {
                activity?.RunOnUiThread(() =>
                {
                    loaderPlaceholder.Visibility = ViewStates.Gone;
                    if (sender is TextView txt)
                        txt.Enabled = true;
                });
                }
            }).ConfigureAwait(true);
        }

        private void Dismiss_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return base.OnCreateDialog(savedInstanceState);
        }
        #endregion

        #region Custom
        /// <summary>
        /// Only a ProfileListActivity host gets the RemoveUser call and a second dismissal; any
        /// other host gets no callback.
        /// </summary>
        private void RemoveUserCallback(Activity activity)
        {
            if (activity is ProfileListActivity profileListActivity)
            {
                profileListActivity.RemoveUser();
                Dismiss();
            }
        }
        #endregion
    }
}
