/*
 * Dialog that tells the user how to join a virtual meeting from a browser: open the admin base URL
 * and enter the meeting code. The code and URL come from the constructor, are saved in the
 * instance state and are restored in OnCreateView after recreation. When an activity is passed in,
 * dismissing the dialog finishes that activity.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using AndroidX.Fragment.App;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Dialog = Android.App.Dialog;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using RenleDex.Standard.Api;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using App = Android.App;

namespace EventApp
{
    public class VirtualMeetingInstructionFragment : DialogFragment, View.IOnClickListener
    {
        #region Properties And Fields

        private Context ctx;
        private Button mBtnGotIt;
        private TextView mTxtTitle, mTxtSteps;
        /// <summary>
        /// Meeting code and base URL are written to the saved state so a fragment recreated through
        /// the parameterless constructor still shows them.
        /// </summary>
        private string VirtualMeetingCode;
        private string VirtualMeetingAdminBaseUrl;
        /// <summary>
        /// Set only by the three-argument constructor and not saved in the instance state, so after
        /// recreation dismissal does not finish any activity.
        /// </summary>
        private FragmentActivity callingActivity;
        #endregion

        #region Constructors

        public VirtualMeetingInstructionFragment()
        {
        }

        public VirtualMeetingInstructionFragment(string VirtualMeetingCode, string VirtualMeetingAdminBaseUrl)
        {
            this.VirtualMeetingCode = VirtualMeetingCode;
            this.VirtualMeetingAdminBaseUrl = VirtualMeetingAdminBaseUrl;
        }

        public VirtualMeetingInstructionFragment(string VirtualMeetingCode, string VirtualMeetingAdminBaseUrl, FragmentActivity activity)
        {
            this.VirtualMeetingCode = VirtualMeetingCode;
            this.VirtualMeetingAdminBaseUrl = VirtualMeetingAdminBaseUrl;
            callingActivity = activity;
        }
        #endregion

        #region Overridden Methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The style must be set in OnCreate, before the dialog is built, to take effect; it
            // removes the title and uses a translucent theme.
            SetStyle(DialogFragment.StyleNoTitle, Resource.Style.Theme_Dialog_Translucent);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (outState != null)
            {
                outState.PutString("VirtualMeetingCode", VirtualMeetingCode);
                outState.PutString("VirtualMeetingAdminBaseUrl", VirtualMeetingAdminBaseUrl);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Saved values override the constructor values when the fragment is being restored.
            if (savedInstanceState != null)
            {
                VirtualMeetingCode = savedInstanceState.GetString("VirtualMeetingCode");
                VirtualMeetingAdminBaseUrl = savedInstanceState.GetString("VirtualMeetingAdminBaseUrl");
            }

            View view = inflater.Inflate(Resource.Layout.virtual_meeting_instruction, container, false);

            mBtnGotIt = view.FindViewById<Button>(Resource.Id.btnGotItInstruction);
            mTxtTitle = view.FindViewById<TextView>(Resource.Id.txt_instruction_WelcomeTo);
            mTxtSteps = view.FindViewById<TextView>(Resource.Id.txt_vm_instruction_steps);

            mBtnGotIt.SetTypeface(FontFactory.GetFontMedium(ctx), Android.Graphics.TypefaceStyle.Normal);
            mBtnGotIt.SetOnClickListener(this);

            // Builds HTML that places <br><br> between the three steps. With code "AB12" the
            // middle part becomes "... <b>AB12</b><br><br>", since "</b" + ">" joins to "</b>".
            var instruction = Resources.GetString(Resource.String.lbl_open_browser_to) + " " + VirtualMeetingAdminBaseUrl + "<br><br>"
                    + Resources.GetString(Resource.String.lbl_enter_the_code) + " " + "<b>" + VirtualMeetingCode + "</b" + ">" + "<br><br>"
                    + Resources.GetString(Resource.String.lbl_follow_steps_to_join);

            mTxtTitle.SetTypeface(FontFactory.GetFontMedium(ctx), Android.Graphics.TypefaceStyle.Bold);
            mTxtSteps.SetTypeface(FontFactory.GetFontRegular(ctx), Android.Graphics.TypefaceStyle.Normal);
            // FromHtml parses the markup, and the parsed result is converted to a string before it
            // is assigned.
            mTxtSteps.Text = (Html.FromHtml(instruction).ToString());


            return view;
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.btnGotItInstruction)
            {
                Dismiss();
            }
        }

        /// <summary>
        /// The back key dismisses the dialog, and returning false reports the key as not consumed.
        /// </summary>
        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                Dismiss();
            }
            return false;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // Closing the instructions also closes the screen that opened them, but only when that
            // activity was supplied.
            if (callingActivity != null)
            {
                callingActivity.Finish();
            }
        }

        #endregion
    }
}
