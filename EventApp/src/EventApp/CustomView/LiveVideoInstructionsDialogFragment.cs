/*
 * Dialog fragment that explains how to join a live stream and closes on its "Got it" button or the
 * Back key. When its view is created, it looks up the current event's live-stream row and builds
 * the instruction text from three string resources placed around that row's base link and access
 * code. The fragment lifecycle sets the order of work: OnAttach stores the context that
 * OnCreateView uses for fonts, OnCreate picks the untitled translucent theme, OnStart stretches
 * the window to full width, and OnResume installs the key listener.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using DialogFragment = AndroidStub.App.DialogFragment;

namespace EventApp.CustomView
{
    public class LiveVideoInstructionsDialogFragment : DialogFragment, View.IOnClickListener, IDialogInterfaceOnKeyListener
    {
        Context ctx;
        Button mBtnGotIt;
        TextView mTxtTitle, mTxtSteps;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            ctx = context;

        }

        public LiveVideoInstructionsDialogFragment()
        {
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // This runs after the dialog exists, so Dialog is available here to receive the window
            // animation style.
            Dialog.Window.Attributes.WindowAnimations = Resource.Style.Animation_Dialog;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetStyle(DialogFragmentStyle.NoTitle, Resource.Style.AppTheme_Dialog_Event_TranslucentStatus);
        }

        public override void OnStart()
        {
            base.OnStart();
            var dialog = Dialog;
            if (dialog != null)
            {
                int MATCH_PARENT = ViewGroup.LayoutParams.MatchParent;
                int WRAP_CONTENT = ViewGroup.LayoutParams.WrapContent;
                // The window spans the full width and takes its height from the content; this step
                // is skipped when there is no dialog.
                dialog.Window.SetLayout(MATCH_PARENT, WRAP_CONTENT);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // The listener is set again on every resume, always as this same fragment.
            Dialog.SetOnKeyListener(this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialog_live_video_instructions, container, false);
            mBtnGotIt = view.FindViewById<Button>(Resource.Id.btnGotIt);
            mTxtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
            mTxtSteps = view.FindViewById<TextView>(Resource.Id.txtSteps);
            mBtnGotIt.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
            mBtnGotIt.SetOnClickListener(this);
            // Blocks the calling thread on both async storage calls through Result; the app id
            // feeds the event-id lookup.
            int eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
            // If the event has no live-stream row, the link and access code are left empty in the
            // message.
            LiveStreaming liveStream = SQLClient.getInstance().GetLiveStreamingInfoForEvent(eventId);
            var LiveStreamingInstructionMessage = Resources.GetString(Resource.String.str_live_streaming_instructions_1) + " "
                                               + liveStream?.LiveStreamBaseLink + "<br><br>"
                                               + Resources.GetString(Resource.String.str_live_streaming_instructions_2) + " <b>" + liveStream?.LiveStreamingAccessCode + "</b><br><br>"
                                               + Resources.GetString(Resource.String.str_live_streaming_instructions_3);
            
            // FromHtml turns the <br> tags into line breaks, and ToString then yields the plain
            // characters.
            mTxtSteps.Text = Android.Text.Html.FromHtml(LiveStreamingInstructionMessage).ToString();
            mTxtTitle.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Bold);
            mTxtSteps.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            return view;
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.btnGotIt)
            {
                Dismiss();
            }
        }

        /// <summary>
        /// Dismisses on any Back key event without checking its action. Returning false leaves the
        /// event unconsumed, so the dialog's own key handling also sees it.
        /// </summary>
        public bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e)
        {
            switch (keyCode)
            {
                case Keycode.Back:
                    Dismiss();
                    break;
            }
            return false;
        }
    }
}
