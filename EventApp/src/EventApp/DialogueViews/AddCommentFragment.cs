/*
 * Shows a screen where the user writes a new comment on an activity-feed post or edits one of
 * their existing comments, then sends it to the feed service. The constructor receives the post
 * and a comment id, where zero selects the "add" path and any other value selects the "edit" path.
 * The view setup fills in the text, applies branding colours and wires the buttons. On submit,
 * AddUpdateComment calls FeedClient off the UI thread, then updates the shared post model on the
 * UI thread and pops this fragment off the back stack. Because the post model is the caller's own
 * object, changes made here show up in the feed screen when it is displayed again.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.Core.HelperClasses.APICalls;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Android.Widget;
using EventApp.HelperClasses;
using static EventApp.CustomAndHud.CustomAndHudDialog;
using RenleDex.Standard.HelperClasses;
using AndroidX.ConstraintLayout.Widget;
using RenleDex.Standard.Model;
using ResponseModel = EventApp.Core.Model.ResponseModel;

namespace EventApp.DialogueViews
{
    public class AddCommentFragment : Fragment
    {
        /// <summary>
        /// Host activity, set only when it is an ActivityFeedActivity; later steps read its event
        /// data, window, comment-count formatter and request code through it, so the fragment
        /// relies on that host.
        /// </summary>
        private ActivityFeedActivity Ctx;
        private ConstraintLayout RelativeTopNav;
        private TextView TxtBackIcon, TxtHeading;
        private EditText commentEditText;
        private Button SubmitButton;
        private FeedClient feedClient;
        private Participant participantInfo;

        /// <summary>
        /// Post being commented on; its CommentList and CommentsCount are changed in place after a
        /// successful call.
        /// </summary>
        private ActivityFeedNewModel activityFeedNewModeldata;
        /// <summary>
        /// Trimmed copy of the edit box, taken at submit time so the background task does not read
        /// the view.
        /// </summary>
        private string CommentText = string.Empty;
        /// <summary>
        /// Zero means a new comment; any other value is the id of the comment being edited and is
        /// matched against CommentList entries.
        /// </summary>
        private int CommentId;

        /// <summary>
        /// Needed by the framework to recreate the fragment; an instance built this way has no post
        /// model or comment id.
        /// </summary>
        public AddCommentFragment()
        {
        }

        public AddCommentFragment(ActivityFeedNewModel activityFeedNewModeldata, int commentId)
        {
            this.activityFeedNewModeldata = activityFeedNewModeldata;
            CommentId = commentId;
        }
        /// <summary>
        /// Stores the host only when the activity has the expected type; any other host leaves Ctx
        /// null.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is ActivityFeedActivity)
            {
                Ctx = (ActivityFeedActivity)context;
            }
        }

        /// <summary>
        /// Gets the shared feed client and the current participant once, so the new-comment path
        /// can build its local entry without another lookup.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            feedClient = FeedClient.getInstance();
            participantInfo = EventHelper.GetMyParticipantInfo();
            base.OnCreate(savedInstanceState);
            // Keeps this instance across configuration changes, so the fields set by the
            // parameterised constructor survive a rotation.
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent, so no layout params from a container are applied to the
            // root.
            return inflater.Inflate(Resource.Layout.Dialog_AddComment, null);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Ctx.fromLeftMenu = false;
            InitViews(view);
        }

        /// <summary>
        /// Finds the views, sets the labels for add or edit mode, prefills the text in edit mode,
        /// then applies colours and click handlers.
        /// </summary>
        private void InitViews(View view)
        {
            SubmitButton = view.FindViewById<Button>(Resource.Id.submitButton);
            commentEditText = view.FindViewById<EditText>(Resource.Id.commentEditText);
            TxtBackIcon = view.FindViewById<TextView>(Resource.Id.txtBackIcon);
            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            TxtBackIcon.Text = "\uF104";
            TxtHeading = view.FindViewById<TextView>(Resource.Id.txtHeading);
            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.relativeTopNav);
            TxtHeading.Text = Resources.GetString(Resource.String.lbl_new_comment);
            SubmitButton.Text = Resources.GetString(Resource.String.lbl_submit_upper);

            if (this.CommentId != 0)
            {
                SubmitButton.Text = Resources.GetString(Resource.String.lbl_update);
                TxtHeading.Text = Resources.GetString(Resource.String.lbl_edit_comment);
            }


            // In edit mode, copies the text of the first comment whose id matches; if none
            // matches, the box stays empty.
            if (this.CommentId != 0 && this.activityFeedNewModeldata.CommentList != null
                && this.activityFeedNewModeldata.CommentList.Count > 0)
            {
                foreach (LikeCommentNewModel commentNew in this.activityFeedNewModeldata.CommentList)
                {
                    if (commentNew.CommentId == this.CommentId)
                    {
                        commentEditText.Text = commentNew.Subtext;
                        break;
                    }
                }
            }
            // The 200 ms delay lets the view finish laying out before focus and the keyboard are
            // requested; the caret is placed after any prefilled text.
            commentEditText.PostDelayed(() =>
            {
                commentEditText.RequestFocus();
                commentEditText.SetSelection(commentEditText.Text.Length);
                Util.ShowKeyBoard(commentEditText, Ctx);
            }, 200);



            // Accessibility descriptions are copied from the current texts, so the edit box holds
            // the prefilled text, not later typing.
            TxtHeading.ContentDescription = TxtHeading.Text;
            SubmitButton.ContentDescription = SubmitButton.Text;
            commentEditText.ContentDescription = commentEditText.Text;

            SetColors();
            BindViews();
        }

        /// <summary>
        /// Applies the event's branding colours to the top bar, status bar, title, back icon and
        /// submit button; Color.ParseColor throws on text it cannot parse, and the catch then
        /// leaves the remaining colours at their layout defaults.
        /// </summary>
        private void SetColors()
        {
            try
            {
                string eventId = Ctx._eventId.ToString();
                string appId = Ctx._appId.ToString();
                var eventData = Ctx._currentEventInfo;
                if (eventData != null)
                {
                    string colorBgPrimary = eventData.CustomBrandingTheme.PrimaryBackgroundColor;
                    string colorFontPrimary = eventData.CustomBrandingTheme.PrimaryFontColor;
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(colorBgPrimary));
                    Ctx.Window.SetStatusBarColor(Color.ParseColor(colorBgPrimary));
                    TxtHeading.SetTextColor(Color.ParseColor(colorFontPrimary));
                    TxtBackIcon.SetTextColor(Color.ParseColor(colorFontPrimary));
                }
                this.SubmitButton.SetTextColor(Color.ParseColor(eventData.CustomBrandingTheme.CTAFontColor));
                this.SubmitButton.Background.SetTint((int)Color.ParseColor(eventData.CustomBrandingTheme.CTABackgroundColor));
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Exception stackTrace: " + e.StackTrace);
            }
        }
        private void BindViews()
        {
            SubmitButton.Click += SubmitButton_Click;
            // Back pops the back stack without saving, so nothing typed is kept.
            TxtBackIcon.Click += (sender, e) => { this.Activity.SupportFragmentManager.PopBackStack(); };
        }

        private void SubmitButton_Click(object sender, EventArgs e)
        {
            // Blank input shows a toast and sends nothing.
            if (!commentEditText.Text.IsValidString())
            {
                Toast.MakeText(Ctx, Resources.GetString(Resource.String.msg_blank_details), ToastLength.Short).Show();
                return;
            }
            CommentText = commentEditText.Text.ToString();
            AddUpdateComment();
        }

        /// <summary>
        /// The flow runs as async void from click and retry callbacks; the network call runs inside
        /// Task.Run, and each continuation posts its UI work back with RunOnUiThread, since views
        /// and dialogs must be touched on the UI thread.
        /// </summary>
        private async void AddUpdateComment()
        {
            try
            {
                Shared.Show(Context, "Please wait...");
                if (Networking.IsNetworkAvailable(Ctx))
                {
                    await Task.Run(async () =>
                    {
                        // A nonzero id sends an update for that comment; zero posts a new comment
                        // under the post's FirebaseId.
                        if (CommentId != 0)
                        {
                            await feedClient.UpdateComments(CommentId.ToString(), FeedPostType.Comment.ToString(), CommentText)
                               .ContinueWith((Task<ResponseModel> t2) =>
                               {
                                   Ctx.RunOnUiThread(() =>
                                   {
                                       try
                                       {
                                           // A faulted or cancelled task shows a generic error
                                           // dialog, and the screen stays open so the user can
                                           // retry.
                                           if (t2.IsCompletedSuccessfully)
                                           {
                                               Shared.Dismiss();
                                               // If the service reports an error, the progress
                                               // dialog is already dismissed but the screen stays
                                               // open with no message.
                                               if (t2.Result != null && !t2.Result.ErrorOccured)
                                               {

                                                   // Writes the new text into the matching local
                                                   // comment, so the feed shows the edit without a
                                                   // reload.
                                                   if (this.activityFeedNewModeldata.CommentList != null && this.activityFeedNewModeldata.CommentList.Count > 0)
                                                   {
                                                       foreach (LikeCommentNewModel commentNew in this.activityFeedNewModeldata.CommentList)
                                                       {
                                                           if (commentNew.CommentId == this.CommentId)
                                                           {
                                                               commentNew.Subtext = commentEditText.Text;
                                                               break;
                                                           }
                                                       }
                                                   }

                                                   this.Activity.SupportFragmentManager.PopBackStack();
                                               }
                                           }
                                           else
                                           {
                                               Shared.Dismiss();
                                               DialogHelper.ShowSuccessMsg(Ctx, Resources.GetString(Resource.String.lbl_error), Resources.GetString(Resource.String.exception_generic), (result) => { }, false);
                                           }
                                       }
                                       catch (System.Exception e)
                                       {
                                           Shared.Dismiss();
                                           System.Console.WriteLine("Exception stackTrace9: " + e.StackTrace);
                                       }
                                   });
                               });
                        }
                        else
                        {
                            await feedClient.PostComments(this.activityFeedNewModeldata.FirebaseId, FeedPostType.Comment.ToString(), CommentText)
                                .ContinueWith((Task<ResponseModel> t2) =>
                                {
                                    Ctx.RunOnUiThread(() =>
                                    {
                                        try
                                        {
                                            if (t2.IsCompletedSuccessfully)
                                            {
                                                if (t2.Result != null && !t2.Result.ErrorOccured)
                                                {
                                                    // CommentsCount is read as text whose first
                                                    // space-separated token is the number, e.g. "3
                                                    // comments" gives "3", which becomes 4 at the count
                                                    // update.
                                                    string[] commentCounts = this.activityFeedNewModeldata.CommentsCount.Split(' ');
                                                    // The new comment is added locally from the
                                                    // participant profile, with the id the server
                                                    // returned; a missing icon URL gives an empty image
                                                    // and flags the entry as having no picture, so
                                                    // initials are used.
                                                    this.activityFeedNewModeldata.CommentList.Add(new LikeCommentNewModel
                                                    {
                                                        CommentId = int.Parse(t2.Result.FeedPostCommentId),
                                                        ParticipantImage = string.IsNullOrEmpty(participantInfo.IconUrl) ? string.Empty : participantInfo.IconUrl,
                                                        ParticipantName = participantInfo.FirstName + " " + participantInfo.LastName,
                                                        Subtext = commentEditText.Text,
                                                        IsMyComment = true,
                                                        Timestamp = DateTime.Now,
                                                        CommentType = "Comment",
                                                        ParticipantInitials = ActivityFeedHelper.GetParticipantNameInitials(null, null, participantInfo),
                                                        HasNoParticipantImage = string.IsNullOrWhiteSpace(participantInfo.IconUrl) ? true : false
                                                    });
                                                    // If the first token is not numeric, int.Parse
                                                    // throws and the catch below dismisses the dialog
                                                    // and only logs; the comment has already been added
                                                    // to the list at that point.
                                                    this.activityFeedNewModeldata.CommentsCount = Ctx.GetCommentsCountFormatted(int.Parse(commentCounts[0].ToString()) + 1);
                                                    Shared.Dismiss();
                                                    this.Activity.SupportFragmentManager.PopBackStack();

                                                    // Tells the fragment that opened this one which post
                                                    // changed, using the host's COMMENT_UPDATE request
                                                    // code and result code 1; this needs a
                                                    // TargetFragment set by the caller.
                                                    Intent intent = new Intent(Ctx, typeof(AddCommentFragment));
                                                    intent.PutExtra("FeedId", this.activityFeedNewModeldata.FirebaseId);
                                                    TargetFragment.OnActivityResult(Ctx.COMMENT_UPDATE, 1, intent);
                                                }
                                                else
                                                {
                                                    Shared.Dismiss();
                                                }
                                            }
                                            else
                                            {
                                                Shared.Dismiss();
                                                DialogHelper.ShowSuccessMsg(Ctx, Resources.GetString(Resource.String.lbl_error), Resources.GetString(Resource.String.exception_generic), (result) => { }, false);
                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            Shared.Dismiss();
                                            System.Console.WriteLine("Exception stackTrace9: " + e.StackTrace);
                                        }
                                    });
                                });
                        }
                    });
                }
                else
                {
                    // With no network, a Retry/Cancel dialog is shown, and its answer goes to
                    // HandleAddUpdateComment.
                    Shared.Dismiss();
                    DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.lbl_RETRY), Resources.GetString(Resource.String.lbl_Cancel), Resources.GetString(Resource.String.lbl_no_network_title) + "\n" + Resources.GetString(Resource.String.msg_notification_status_updation_error), HandleAddUpdateComment, false);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception stackTrace10: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Retry passes true and runs the whole flow again, including the network check; Cancel
        /// passes false and leaves the screen open.
        /// </summary>
        public void HandleAddUpdateComment(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    AddUpdateComment();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
