using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace EventApp
{
    /// <summary>
    /// Asks for the access code of an event that needs one. A submitted code goes to
    /// AccessCodeValue; closing the dialog without a code tells AccessCodeDismiss true, closing
    /// it after a code tells it false.
    /// </summary>
    public class EventAccessCodeFragment : DialogFragment
    {
        readonly Action<string> _accessCodeValue;
        readonly Action<bool> _accessCodeDismiss;
        readonly Activity _activity;
        EditText AccessCodeEditText;
        TextView ErrorTextView;
        Button SubmitButton, CancelButton;
        bool _submitted;

        public EventAccessCodeFragment(Action<string> AccessCodeValue, Action<bool> AccessCodeDismiss, Activity activity)
        {
            _accessCodeValue = AccessCodeValue;
            _accessCodeDismiss = AccessCodeDismiss;
            _activity = activity;
            Cancelable = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_event_access_code, container, false);
            AccessCodeEditText = view.FindViewById<EditText>(Resource.Id.accessCodeEditText);
            ErrorTextView = view.FindViewById<TextView>(Resource.Id.accessCodeErrorText);
            SubmitButton = view.FindViewById<Button>(Resource.Id.accessCodeSubmitButton);
            CancelButton = view.FindViewById<Button>(Resource.Id.accessCodeCancelButton);
            // The list screen opens no second sheet while this one is up.
            AddEventActivity.isAccessCodeOpen = true;

            SubmitButton.Click += (sender, e) =>
            {
                string code = AccessCodeEditText.Text?.Trim();
                if (string.IsNullOrEmpty(code))
                {
                    ErrorTextView.Visibility = ViewStates.Visible;
                    ErrorTextView.Text = _activity.GetString(Resource.String.dialog_empty_access_code);
                    return;
                }
                _submitted = true;
                Dismiss();
                _accessCodeValue?.Invoke(code);
            };
            CancelButton.Click += (sender, e) => Dismiss();
            return view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            AddEventActivity.isAccessCodeOpen = false;
            _accessCodeDismiss?.Invoke(!_submitted);
        }
    }
}
