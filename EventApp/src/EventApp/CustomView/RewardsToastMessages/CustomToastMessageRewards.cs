/*
 * Shows custom toasts built from rewards_toast_layout or dialog_toast_layout, each inflated and
 * shown inside RunOnUiThread on the given or current activity. Two reward variants read the
 * current app id, that app's event id and its stored CurrentPointsCount from secure storage, and
 * turn the count into a credits message. Another variant shows a caller-supplied icon and message.
 * The dialogue variant tints a rounded background black and colours its icon by the message text.
 * Icons are rendered with the FontAwesome typeface from FontFactory.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Microsoft.Maui.ApplicationModel;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.Interfaces;
using EventApp.HelperClasses;

namespace EventApp.CustomView.RewardsToastMessages
{
    public class CustomToastMessageRewards : IDisplayToastRewards
    {
        public static void DisplayRewardsToast(Activity ctx)
        {
            ctx.RunOnUiThread(() =>
            {
                var layout = ctx.LayoutInflater.Inflate(Resource.Layout.rewards_toast_layout, null, false);
                const string icon = "\uF091";
                // The storage tasks are waited on with Result, so each read completes before the
                // next one and before the message is built.
                var currAppId = SecureStorageWrapper.GetCurrentAppId().Result;
                var currEventId = SecureStorageWrapper.GetEventId(currAppId).Result;
                var value = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(currAppId,$"{currEventId}","CurrentPointsCount")).Result;
                // A missing or empty count falls back to 1, which gives 0 credits below; a
                // non-numeric value makes Convert.ToInt32 throw FormatException.
                var activePoints = !string.IsNullOrEmpty(value) ? System.Convert.ToInt32(value) : 1;
                // The shown amount is one count behind the stored one: a stored 3 gives (3-1) ×
                // Utils.PointsMessageThreshold, that is twice the threshold.
                var message = $"{ctx.Resources.GetString(Resource.String.rewards_congratulations_msg)} {(activePoints-1) * Utils.PointsMessageThreshold} {ctx.Resources.GetString(Resource.String.rewards_credits_msg)}";
                layout.FindViewById<TextView>(Resource.Id.toast_rewards_logo).Text = icon;
                layout.FindViewById<TextView>(Resource.Id.toast_rewards_logo).SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                var messageTxt = layout.FindViewById<TextView>(Resource.Id.toast_rewards_message);
                messageTxt.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                messageTxt.Text = message;
                messageTxt.ContentDescription = "\u00A0";
                var toast = new Toast(ctx);
                // Anchored to the bottom edge, 75 pixels up, with no horizontal offset.
                toast.SetGravity(GravityFlags.Bottom, 0, 75);
                toast.Duration = ToastLength.Long;
                toast.View = layout;
                toast.Show();
            });
           
        }

        /// <summary>
        /// Unlike the other reward variants, the message text keeps the layout's own typeface, and
        /// nothing is read from storage.
        /// </summary>
        public static void DisplayRewardsToast(Activity ctx, string icon,string message)
        {
            ctx.RunOnUiThread(() =>
            {
                var layout = ctx.LayoutInflater.Inflate(Resource.Layout.rewards_toast_layout, null);
                layout.FindViewById<TextView>(Resource.Id.toast_rewards_logo).Text = icon;
                layout.FindViewById<TextView>(Resource.Id.toast_rewards_logo).SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                var messageTxt = layout.FindViewById<TextView>(Resource.Id.toast_rewards_message);
                messageTxt.Text = message;
                messageTxt.ContentDescription = "\u00A0";
                // Two long toasts sharing the same layout view are shown in turn, since each Show
                // call is queued behind the previous toast.
                int visibilityDuration = 2;
                for (int i = 0; i < visibilityDuration; i++)
                {
                    var toast = new Toast(ctx);
                    toast.SetGravity(GravityFlags.Bottom, 0, 75);
                    toast.Duration = ToastLength.Long;
                    toast.View = layout;
                    toast.Show();
                }

            });

        }

        /// <summary>
        /// Works like the static overload that takes only an Activity, but takes the activity from
        /// Platform.CurrentActivity and shows three short toasts instead of one long one.
        /// </summary>
        public void DisplayRewardsToast()
        {
            var ctx = Platform.CurrentActivity;
            ctx.RunOnUiThread(() =>
            {
                var layout = ctx.LayoutInflater.Inflate(Resource.Layout.rewards_toast_layout, null, false);
                const string icon = "\uF091";
                var currAppId = SecureStorageWrapper.GetCurrentAppId().Result;
                var currEventId = SecureStorageWrapper.GetEventId(currAppId).Result;
                var value = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(currAppId, $"{currEventId}", "CurrentPointsCount")).Result;
                var activePoints = !string.IsNullOrEmpty(value) ? System.Convert.ToInt32(value) : 1;
               
                var message = $"{ctx.Resources.GetString(Resource.String.rewards_congratulations_msg)} {(activePoints-1) * Utils.PointsMessageThreshold} {ctx.Resources.GetString(Resource.String.rewards_credits_msg)}";
                layout.FindViewById<TextView>(Resource.Id.toast_rewards_logo).Text = icon;
                layout.FindViewById<TextView>(Resource.Id.toast_rewards_logo).SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                var messageTxt = layout.FindViewById<TextView>(Resource.Id.toast_rewards_message);
                messageTxt.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                messageTxt.Text = message;
                messageTxt.ContentDescription = "\u00A0";
                for (int i = 0; i < 3; i++)
                {
                    var toast = new Toast(ctx);
                    toast.SetGravity(GravityFlags.Bottom, 0, 75);
                    toast.Duration = ToastLength.Short;
                    toast.View = layout;
                    toast.Show();
                }
            });

        }


        /// <summary>
        /// Shown 250 pixels above the bottom, higher than the reward toasts, and only once with a
        /// short duration.
        /// </summary>
        public static void DisplayDialogueToast(Activity ctx, string icon, string message)
        {
            ctx.RunOnUiThread(() =>
            {
                var layout = ctx.LayoutInflater.Inflate(Resource.Layout.dialog_toast_layout, null, false);
                var iconTxt = layout.FindViewById<TextView>(Resource.Id.toast_dialog_logo);
                var messageBgRoundedLayout = layout.FindViewById<ConstraintLayout>(Resource.Id.toast_dialog_layout);
                iconTxt.Text = icon;
                iconTxt.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                // The background is tinted black and the message is coloured white whatever the
                // input.
                messageBgRoundedLayout.Background.SetTint(Color.Black);
                var messageTxt = layout.FindViewById<TextView>(Resource.Id.toast_dialog_message);
                messageTxt.Text = message;
                messageTxt.ContentDescription = "\u00A0";
                messageTxt.SetTextColor(Color.White);
                // Only a message equal to the dialog_ok_btn string gets a red icon. Any other text
                // gets a white icon, including the same words in a different case, since
                // string.Equals compares ordinally.
                if (message.Equals(ctx.GetString(Resource.String.dialog_ok_btn)))
                {
                    iconTxt.SetTextColor(Color.Red);
                }
                else
                {
                    iconTxt.SetTextColor(Color.White);
                }
                
                var toast = new Toast(ctx);
                toast.SetGravity(GravityFlags.Bottom, 0, 250);
                toast.Duration = ToastLength.Short;
                toast.View = layout;
                toast.Show();
            });
        }
        
    }
}
