/*
 * Builds small UI helpers for an Android activity: a feedback-visibility model for a pick-correct
 * dialogue item, a pair of localized "time ago" strings, and three AlertDialog builders. Each
 * dialog method runs its setup through RunOnUiThread, inflates a layout, stores the body TextView
 * in a shared static field, and wires buttons that hide and cancel the dialog and then call the
 * caller's callback with true or false. The returned dialog reference is assigned inside that
 * UI-thread action, so it is set only once the action has run.
 */
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Widget;
using EventApp;
using EventApp.Models;
using System;

namespace EventApp
{
    public static class DialogHelper
    {
        /// <summary>
        /// Shared by ShowQuestion and RetryOrCancel; each call overwrites it with the body view of
        /// the newest dialog.
        /// </summary>
        public static TextView tdb;
        /// <summary>
        /// Set only by ShowSuccessMsg, so it is independent of the other two dialogs.
        /// </summary>
        public static TextView tdb1;

        /// <summary>
        /// Feedback is visible only when the item allows showing correct feedback to clients and
        /// the item has been answered; the correct option hash is always copied through.
        /// </summary>
        public static PickCorrectFeedbackUI GetPickCorrectFeedback(DialogueItemModel dialogueItem, bool isAnswered)
        {
            var rootPickCorrectFeedback = new PickCorrectFeedbackUI
            {
                IsVisible = dialogueItem.ShowCorrectFeedbackToClients && isAnswered,
                CorrectOptionHash = dialogueItem.NotificationCorrectOption
            };
            return rootPickCorrectFeedback;
        }

        /// <summary>
        /// Returns a (long form, short form) pair, testing tiers in order: over 365 days gives
        /// years, over 7 days gives weeks, under a minute gives the seconds text, under an hour
        /// gives minutes, under a day gives hours, and anything else gives days.
        /// </summary>
        public static (string, string) DiffDateTime(this Android.App.Activity activity, DateTime PublishTime)

        {
            if (string.IsNullOrEmpty(PublishTime.ToString()))
            {
                return ("", "");
            }
            // PublishTime is measured against UtcNow, so it is treated as UTC; a time in the
            // future gives a negative span, which passes below one minute and yields the seconds
            // text.
            var timeSpan = (DateTime.UtcNow - PublishTime);
            if (timeSpan.Days > 365)
            {
                // Whole years by integer division, e.g. 400 days gives 400 / 365 = 1.
                var years = timeSpan.Days / 365;
                if (years % 10 == 1)
                {
                    return (years + " " + activity.Resources.GetString(Resource.String.year_ago), years + " " + activity.Resources.GetString(Resource.String.yearS_ago));
                }
                else
                {
                    return (years + " " + activity.Resources.GetString(Resource.String.year_ago), years + " " + activity.Resources.GetString(Resource.String.yearS_ago));
                }
            }
            // Exactly 7 days is not above 7, so it falls through to the day tier as "7"; 20 days
            // gives 20 / 7 = 2 weeks.
            if (timeSpan.Days > 7)
            {
                var weeks = timeSpan.Days / 7;
                return (weeks + " " + activity.Resources.GetString(Resource.String.weeks_ago), weeks + " " + activity.Resources.GetString(Resource.String.wk_ago));
            }
            if (timeSpan < TimeSpan.FromMinutes(1))
            {

                return (activity.Resources.GetString(Resource.String.sec_ago), activity.Resources.GetString(Resource.String.sec_ago));
            }
            if (timeSpan < TimeSpan.FromHours(1))
            {
                // The span is under an hour here, so the Minutes component is 0 to 59 and equals
                // the total minutes.
                var minutes = timeSpan.Minutes;
                return (minutes + " " + activity.Resources.GetString(Resource.String.mins_ago), minutes + " " + activity.Resources.GetString(Resource.String.m_ago));
            }
            if (timeSpan < TimeSpan.FromDays(1))
            {
                // Only a span of exactly one whole hour uses the h_ago short form; 2 to 23 hours
                // use hh_ago, e.g. 1h40m gives "1".
                if (timeSpan.Hours == 1)
                {
                    return (timeSpan.Hours + " " + activity.Resources.GetString(Resource.String.hr_ago), timeSpan.Hours + " " + activity.Resources.GetString(Resource.String.h_ago));
                }
                else
                {
                    return (timeSpan.Hours + " " + activity.Resources.GetString(Resource.String.hr_ago), timeSpan.Hours + " " + activity.Resources.GetString(Resource.String.hh_ago));
                }
            }
            // One day uses days_ago for the short form; 2 to 7 days reach the final return with
            // day_plural.
            if (timeSpan.Days == 1)
            {
                return (timeSpan.Days + " " + activity.Resources.GetString(Resource.String.day_ago), timeSpan.Days + " " + activity.Resources.GetString(Resource.String.days_ago));
            }
            return (timeSpan.Days + " " + activity.Resources.GetString(Resource.String.day_ago), timeSpan.Days + " " + activity.Resources.GetString(Resource.String.day_plural));
        }



        public static Android.App.AlertDialog ShowQuestion(this Android.App.Activity activity, string title, string positiveText, string negativeText, string body, Action<bool> clicked, bool isCancelable = true)
        {
            Android.App.AlertDialog adDialog = null;
            activity.RunOnUiThread(() =>
            {
                adDialog = new Android.App.AlertDialog.Builder(activity).Create();
                var tView = Android.Views.LayoutInflater.From(activity).Inflate(Resource.Layout.alertdialog, null);
                tdb = tView.FindViewById<TextView>(Resource.Id.alertDialogBody);
                // The body is set as the hint, so it shows as placeholder text while the view has
                // no text of its own.
                tdb.Hint = body;
                adDialog.SetTitle(title);
                adDialog.SetView(tView);
                // Back presses and outside taps don't dismiss this dialog; only the two buttons
                // close it.
                adDialog.SetCancelable(false);
                // Dismissal is requested before clicked(true) runs, so the callback can open
                // another dialog without this one still showing.
                adDialog.SetButton(positiveText, (s, args) =>
                {
                    activity.RunOnUiThread(() =>
                    {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });
                    clicked(true);
                });
                // SetButton2 is the negative slot; it closes the dialog the same way and reports
                // false.
                adDialog.SetButton2(negativeText, (s, args) =>
                {
                    activity.RunOnUiThread(() =>
                    {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });
                    clicked(false);

                });
                adDialog.Show();
            });
            return adDialog;
        }

        /// <summary>
        /// Same flow as ShowQuestion but with the alertlayout view, no title, and cancelability
        /// taken from isCancelable.
        /// </summary>
        public static Android.App.AlertDialog RetryOrCancel(this Android.App.Activity activity, string positiveText, string negativeText, string body, Action<bool> clicked, bool isCancelable = true)
        {
            Android.App.AlertDialog adDialog = null;
            activity.RunOnUiThread(() =>
            {
                adDialog = new Android.App.AlertDialog.Builder(activity).Create();
                var tView = Android.Views.LayoutInflater.From(activity).Inflate(Resource.Layout.alertlayout, null);
                tdb = tView.FindViewById<TextView>(Resource.Id.alertDialogBody);
                tdb.Hint = body;
                adDialog.SetView(tView);
                adDialog.SetCancelable(isCancelable);
                adDialog.SetButton(positiveText, (s, args) =>
                {
                    activity.RunOnUiThread(() =>
                    {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });
                    clicked(true);
                });
                adDialog.SetButton2(negativeText, (s, args) =>
                {
                    activity.RunOnUiThread(() =>
                    {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });
                    clicked(false);

                });
                adDialog.Show();
            });
            return adDialog;
        }

        public static Android.App.AlertDialog ShowSuccessMsg(this Android.App.Activity activity, string positiveText, string body, Action<bool> clicked, bool isCancelable = true)
        {
            Android.App.AlertDialog adDialog = null;
            // The try surrounds only the RunOnUiThread call; any exception it throws is discarded
            // and the current adDialog value is returned.
            try
            {
                activity.RunOnUiThread(() =>
                {
                    adDialog = new Android.App.AlertDialog.Builder(activity).Create();
                    var tView = Android.Views.LayoutInflater.From(activity).Inflate(Resource.Layout.alertlayout, null);
                    tdb1 = tView.FindViewById<TextView>(Resource.Id.alertDialogBody);
                    tdb1.Text = body;
                    // A one-character non-breaking space replaces the content description of the
                    // body and its root, which accessibility services read instead of the views'
                    // own text.
                    tdb1.ContentDescription = "\u00A0";
                    tView.ContentDescription = "\u00A0";
                    adDialog.SetView(tView);
                    adDialog.SetCancelable(isCancelable);
                    // Only a positive button is added, so clicked is only ever called with true.
                    adDialog.SetButton(positiveText, (s, args) =>
                    {
                        activity.RunOnUiThread(() =>
                        {
                            adDialog.Hide();
                            adDialog.Cancel();
                        });
                        clicked(true);
                    });
                    adDialog.Show();

                });
            }
            catch (Exception)
            {
            }
            return adDialog;

        }



    }
}
