/*
 * Lets the user write a new activity-feed post, or change the text of an existing one, with an
 * optional photo from the camera or the gallery. OnAttach keeps the host ActivityFeedActivity as
 * Ctx, and OnViewCreated fills the views, applying the event's branding and wiring the click
 * handlers. Attaching a photo runs the permission checks, then StartActivityForResult, then
 * OnActivityResult, then setImageData, which rotates the bitmap, saves it to MediaStore and reads
 * the JPEG back into imageBytes. Submitting runs AddUpdatePost, which edits or creates through
 * FeedClient and reports each outcome to TargetFragment through OnActivityResult with the host's
 * request codes. The fields picUri, mediaFile, rotate and imageBytes carry the photo from the
 * moment the camera or gallery is launched until the post is sent.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Java.IO;
using Java.Text;
using Java.Util;
using EventApp;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using RenleDex.Standard.HelperClasses;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// The host must be an ActivityFeedActivity, because OnViewCreated dereferences Ctx and
    /// OnAttach sets it only for that type. A target fragment must be set before this fragment is
    /// shown, because every outcome is delivered through TargetFragment.OnActivityResult.
    /// </summary>
    public class AddPostFragment : Fragment
    {
        /// <summary>
        /// Stays null when the fragment is attached to any other kind of context, and almost every
        /// method dereferences it.
        /// </summary>
        private ActivityFeedActivity Ctx;
        private AndroidX.ConstraintLayout.Widget.ConstraintLayout RelativeTopNav;
        private TextView TxtBackIcon,TxtHeading, AttachText, CrossImage, AddImage;
        private ImageView SelectedImage;
        private EditText DescriptionEditText;
        private Button SubmitButton;
        /// <summary>
        /// Taken from the FeedClient singleton in OnCreate, so it is ready before the view exists
        /// and before any submit.
        /// </summary>
        FeedClient feedClient;
        /// <summary>
        /// Clockwise angle in degrees that getScaledBitMapBaseOnScreenSize applies.
        /// OnActivityResult sets it before each call to setImageData: from EXIF for camera shots,
        /// and 0 for gallery picks.
        /// </summary>
        int rotate =0;
        /// <summary>
        /// Static, so its value is shared by every instance of this fragment; it is passed to
        /// GetFeedPostType when the post type is chosen.
        /// </summary>
        public static bool IsPlaceHolder = false;
        /// <summary>
        /// Snapshot of the text taken on submit. The edit path sends it as the new text; the create
        /// path uses it to pick the post type but reads Comment from the EditText again.
        /// </summary>
        public string DescriptionText = string.Empty;
        /// <summary>
        /// Used twice: as the activity-result code for the capture intent and as a permission
        /// request code in OnRequestPermissionsResult. STORAGE_REQUEST plays the same two roles for
        /// the gallery pick.
        /// </summary>
        const int CAMERA_REQUEST = 1;
        const int STORAGE_REQUEST = 2;
        /// <summary>
        /// The only media type getOutputMediaFile builds a file for; any other value makes it
        /// return null.
        /// </summary>
        const int MEDIA_TYPE_IMAGE = 1;
        /// <summary>
        /// Request codes for the first-time permission prompts; OnRequestPermissionsResult branches
        /// on them.
        /// </summary>
        const int STORAGE_REQUEST_CAMERA = 4;
        const int STORAGE_REQUEST_GALLERY = 5;
        /// <summary>
        /// JPEG bytes read back from MediaStore by setImageData. Null means no photo is attached,
        /// which is what the submit check and GetFeedPostType see after the cross icon is tapped.
        /// </summary>
        byte[] imageBytes;

        /// <summary>
        /// Size in bytes at or above which the post is flagged for more compression. For example, a
        /// 6,000,000-byte photo sets DoMoreCompress to true, and a 4,000,000-byte photo leaves it
        /// false.
        /// </summary>
        public const int maxImageSize = 5000000;
        public const int maxSizeAllowed = 20000000;
        public static Java.IO.File dir;
        public static Java.IO.File mediaStorageDir { get; set; }
        /// <summary>
        /// Static path of the pending camera photo, set by getOutputMediaFile. OnActivityResult
        /// checks whether it exists, so it must be set before the capture intent starts.
        /// </summary>
        public static Java.IO.File mediaFile;
        public static Java.IO.File file1;
        public Android.Net.Uri uri;
        /// <summary>
        /// Holds the camera output URI or the picked gallery URI. setImageData then points it at
        /// the MediaStore copy it inserts.
        /// </summary>
        public Android.Net.Uri picUri;
        /// <summary>
        /// A non-null value puts the screen in edit mode: image controls are hidden and only the
        /// text can change.
        /// </summary>
        public ActivityFeedNewModel activityFeedNewModeldata;
        /// <summary>
        /// Leaves activityFeedNewModeldata null, so the screen opens in create mode.
        /// </summary>
        public AddPostFragment()
        {
        }
        public AddPostFragment(ActivityFeedNewModel activityFeedNewModel)
        {
            this.activityFeedNewModeldata = activityFeedNewModel;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The pattern check keeps a failed cast from throwing here; with any other host, Ctx
            // is still null when OnViewCreated uses it.
            if (context is ActivityFeedActivity)
            {
                Ctx = (ActivityFeedActivity)context;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            feedClient = FeedClient.getInstance();
        }
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating with a null root means the layout root's params are not resolved against a
            // parent container.
            return inflater.Inflate(Resource.Layout.activity_for_add_post, null);
        }

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Clears the host's flag before the views are set up; nothing else in this class reads
            // it.
            Ctx.fromLeftMenu = false;
            InitViews(view);
        }

        private void InitViews(Android.Views.View view)
        {
            SelectedImage = view.FindViewById<ImageView>(Resource.Id.ivSelectedImage);
            CrossImage = view.FindViewById<TextView>(Resource.Id.tvCrossIcon);
            AddImage = view.FindViewById<TextView>(Resource.Id.tvAddIcon);
            TxtBackIcon = view.FindViewById<TextView>(Resource.Id.tvLeftBackIcon);
            AttachText = view.FindViewById<TextView>(Resource.Id.tvAttachLBL);
            TxtHeading = view.FindViewById<TextView>(Resource.Id.tvHeading);
            RelativeTopNav = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.relativeTitleBar);
            DescriptionEditText = view.FindViewById<EditText>(Resource.Id.etDescription);
            SubmitButton = view.FindViewById<Button>(Resource.Id.tvSubmit);

            // The three icon views are drawn with the FontAwesome typeface, so their text is set
            // to glyph code points instead of words.
            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            CrossImage.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            AddImage.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            TxtBackIcon.Text = "\uF104";
            CrossImage.Text = "\uF057";
            AddImage.Text = "\uF03E";
            // Labels for create mode; the edit-mode block below overrides the heading, and it
            // overrides the button only when the post has a FirebaseId.
            SubmitButton.Text = Resources.GetString(Resource.String.post_cap);
            TxtHeading.Text = this.Resources.GetString(Resource.String.create_post);
            // In edit mode all image controls are hidden, so an edit can change only the text. The
            // submit label becomes "done" only when FirebaseId is valid.
            if (activityFeedNewModeldata != null)
            {
                CrossImage.Visibility = ViewStates.Gone;
                AddImage.Visibility = ViewStates.Gone;
                AttachText.Visibility = ViewStates.Gone;
                SelectedImage.Visibility = ViewStates.Gone;
                DescriptionEditText.Text = activityFeedNewModeldata.PostText;
                TxtHeading.Text = this.Resources.GetString(Resource.String.edit_post);
                if(activityFeedNewModeldata.FirebaseId.IsValidString())
                {
                    SubmitButton.Text = this.Resources.GetString(Resource.String.done);
                }
            }
            
            // The 200 ms delay lets the view be laid out before focus and the keyboard are
            // requested. The caret goes to the end of any prefilled text; a 12-character post puts
            // it at 12.
            DescriptionEditText.PostDelayed(() =>
            {
                DescriptionEditText.RequestFocus();
                DescriptionEditText.SetSelection(DescriptionEditText.Text.Length);
                Util.ShowKeyBoard(DescriptionEditText, Ctx);
            }, 200);
            // Accessibility labels are copied once from the current text, so later typing does not
            // update the EditText's description.
            TxtHeading.ContentDescription = TxtHeading.Text;
            SubmitButton.ContentDescription = SubmitButton.Text;
            DescriptionEditText.ContentDescription = DescriptionEditText.Text;

            SetColors();
            BindViews();
        }

        private void SetColors()
        {
            try
            {
                string appId = Ctx._appId.ToString();
                string eventId = Ctx._eventId.ToString();
                var eventModel = Ctx._currentEventInfo;
                // With no current event info, the layout keeps its default colours.
                if (eventModel != null)
                {
                    var primaryBackgroundColor = eventModel.CustomBrandingTheme.PrimaryBackgroundColor;
                    var primaryFontColor = eventModel.CustomBrandingTheme.PrimaryFontColor;

                    // Color.ParseColor throws on a malformed colour string. The catch only logs
                    // it, so the colours set before the failing call stay and the ones after it
                    // are skipped.
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(primaryBackgroundColor));
                    Ctx.Window.SetStatusBarColor(Color.ParseColor(primaryBackgroundColor)); 
                    TxtHeading.SetTextColor(Color.ParseColor(primaryFontColor));
                    TxtBackIcon.SetTextColor(Color.ParseColor(primaryFontColor));

                    // Color change for normal buttons
                    SubmitButton.SetTextColor(Color.ParseColor(eventModel.CustomBrandingTheme.CTAFontColor));
                    // Tints the button's existing background drawable instead of replacing it, so
                    // the drawable's shape is kept.
                    SubmitButton.Background.SetTint((int)Color.ParseColor(eventModel.CustomBrandingTheme.CTABackgroundColor));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Called once from InitViews; handlers are added with +=, so calling it again would attach
        /// them twice.
        /// </summary>
        private void BindViews()
        {
            SubmitButton.Click += SubmitButton_Click;
            AddImage.Click += AddImage_Click;
            // Back leaves through the back stack without sending any result to the target
            // fragment.
            TxtBackIcon.Click += (sender, e) => { Activity.SupportFragmentManager.PopBackStack(); };
            // Discards the attached photo: imageBytes is cleared so the submit check and post type
            // treat the post as text-only, and resource 0 empties the ImageView.
            CrossImage.Click += (sender, e) => 
            {
                CrossImage.Visibility = ViewStates.Gone;
                AddImage.Visibility = ViewStates.Visible;
                imageBytes = null;
                SelectedImage.SetImageResource(0);
            };
        }

        private async void AddImage_Click(object sender, EventArgs e)
        {
            
            // The action sheet returns the text of the chosen button, which is matched against the
            // same localized strings. Cancel, or any other text, matches neither branch and does
            // nothing.
            string action = await Ctx.DisplayCustomActionSheet(Resources.GetString(Resource.String.app_name),
             Resources.GetString(Resource.String.cancel), null,
             Resources.GetString(Resource.String.camera), Resources.GetString(Resource.String.gallery));
            if (action.Equals(Resources.GetString(Resource.String.camera)))
            {
                // Three cases: all permissions held, so the camera starts; rationale pending after
                // an earlier denial, so the user is sent to settings; otherwise the missing
                // permissions are requested.
                if (CheckCameraRelatedPermissions())//have all permissions
                {
                    onImgProfile();
                }
                else if (CheckCameraRationaleStatus())//got denied previously or 2nd times.
                {
                    SettingHelper.GotoSetting(Ctx, this.Resources.GetString(Resource.String.camera_permission_required_launch_setting));
                }
                else//firstTime
                {
                    CheckFirstTimePermissionsForCamera();
                }
            }
            else if (action.Equals(Resources.GetString(Resource.String.gallery)))
            {
                // Same three-way decision as the camera branch, using the gallery checks, which
                // depend on the Android version.
                if (CheckGalleryRelatedPermissions())
                {
                    onImgFromGallery();
                }
                else if (CheckGalleryRationaleStatus())
                {
                    SettingHelper.GotoSetting(Ctx, this.Resources.GetString(Resource.String.gallery_permission_required_launch_setting));
                }
                else
                {
                    CheckFirstTimePermissionsForGallery();
                }
            }
        }
        private void SubmitButton_Click(object sender, EventArgs e)
        {
            // Rejects the post only when the text is not a valid string and no photo is attached.
            // Empty text with a photo, or text without a photo, both pass.
            if (!DescriptionEditText.Text.IsValidString() && imageBytes == null)
            {
                Toast.MakeText(Ctx, Resources.GetString(Resource.String.post_either_text_or_photo), ToastLength.Short).Show();
            }
            else
            {
                DescriptionText = DescriptionEditText.Text.ToString();
                AddUpdatePost();
            }
        }

        /// <summary>
        /// Checks the network first, then runs the work inside Task.Run. Every UI change made
        /// inside the continuations is marshalled back with Ctx.RunOnUiThread.
        /// </summary>
        private async void AddUpdatePost()
        {
            try
            {
                if (Networking.IsNetworkAvailable(Ctx))
                {
                    await Task.Run(async () =>
                    {
                        // Edits only when the model has a valid FirebaseId. A model without one
                        // falls through to the create path, so the post is created as new.
                        if (activityFeedNewModeldata != null && activityFeedNewModeldata.FirebaseId.IsValidString())
                        {
                            CustomAndHudDialog.Shared.Show(Context, "Please wait...");

                            // The post type is always sent as Comment with the snapshot text.
                            // ContinueWith runs on success, fault or cancellation, and the result
                            // is inspected on the UI thread.
                            await feedClient.EditFeedPost(activityFeedNewModeldata.FirebaseId, FeedPostType.Comment.ToString(), DescriptionText).ContinueWith(t2 =>
                            {
                                Ctx.RunOnUiThread(() =>
                                {
                                    try
                                    {
                                        // A faulted or cancelled task shows the network error. A
                                        // completed task with a null result or ErrorOccured shows
                                        // the retry message instead.
                                        if (t2.IsCompletedSuccessfully)
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            if (t2.Result != null && t2.Result.ErrorOccured == false)
                                            {
                                                // Updates the model in place, reports POST_UPDATE
                                                // with result code 1 and the PostUpdate and FeedId
                                                // extras, then closes the fragment.
                                                activityFeedNewModeldata.PostText = DescriptionEditText.Text;
                                                var newIntent = new Intent(Ctx, typeof(AddPostFragment));
                                                newIntent.PutExtra("PostUpdate", DescriptionEditText.Text);
                                                newIntent.PutExtra("FeedId", activityFeedNewModeldata.FirebaseId);
                                                TargetFragment.OnActivityResult(Ctx.POST_UPDATE, 1, newIntent);
                                                Activity.SupportFragmentManager.PopBackStack();
                                            }
                                            else
                                            {
                                                DialogHelper.ShowSuccessMsg(Ctx, this.Resources.GetString(Resource.String.not_allowed), "Error in posting, please retry.", (_) => { }, false);
                                            }
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.ShowSuccessMsg(Ctx, this.Resources.GetString(Resource.String.not_allowed), this.Resources.GetString(Resource.String.network_error_msg), (_) => { }, false);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.ShowSuccessMsg(Ctx, this.Resources.GetString(Resource.String.not_allowed), "Error in posting, please retry.", (_) => { }, false);
                                    }

                                });
                            });
                        }
                        else
                        {
                            // GetFeedPostType decides the type from the text, the bytes and
                            // IsPlaceHolder; the string "Invalid" marks a combination that cannot
                            // be posted.
                            var postType = ActivityFeedHelper.GetFeedPostType(DescriptionText, imageBytes, IsPlaceHolder);
    
                            if (postType != "Invalid")
                            {
                                FeedPost fp = new FeedPost();
                                fp.Id = 0;
                                fp.PostType = postType;
                                fp.Comment = DescriptionEditText.Text;
                                fp.Photo = imageBytes;
                                // For example, a 5,000,000-byte photo meets the limit and is
                                // flagged, while a missing photo is always unflagged.
                                if(imageBytes != null)
                                    fp.DoMoreCompress = imageBytes.Length >= AddPostFragment.maxImageSize;
                                else
                                {
                                    fp.DoMoreCompress = false;
                                }

                                // The fragment is closed and POST_START is sent before the upload
                                // begins, so the target can show the pending post. The upload's
                                // outcome arrives later as POST_ADDED or POST_CANCEL.
                                Ctx.RunOnUiThread(() =>
                                {
                                    Activity.SupportFragmentManager.PopBackStack();

                                    var newIntent = new Intent(Ctx, typeof(AddPostFragment));
                                    newIntent.PutExtra("PostStart", postType);
                                    TargetFragment.OnActivityResult(Ctx.POST_START, 1, newIntent);
                                });

                                // The continuation runs on the UI thread whatever the task's
                                // outcome; every non-success path below ends in POST_CANCEL.
                                await feedClient.CreateActivityFeedPost(fp).ContinueWith(t2 =>
                                {
                                    Ctx.RunOnUiThread(async () =>
                                    {
                                        try
                                        {

                                            if (t2.IsCompletedSuccessfully)
                                            {
                                                // Points and the POST_ADDED notice are raised only
                                                // when Success is true; a false Success goes to the
                                                // POST_CANCEL branch.
                                                if (t2.Result.Success)
                                                {

                                                    // Points are saved only when gamification is on for
                                                    // the event, one per reward event. ImageWithComment
                                                    // saves both Comment and PostImage; any other type
                                                    // saves none.
                                                    if (GamificationClass.Instance.GetIfGamificationEnabled(Ctx._eventId))
                                                    {
                                                        //comment
                                                        if (fp.PostType.Equals("Comment"))
                                                        {
                                                            GamificationClass.Instance.SavePointsToDB((int)RewardsEvent.Comment, Ctx._eventId,
                                                               string.Empty, true, 1);
                                                        }
                                                        else if (fp.PostType.Equals("Image"))
                                                        {
                                                            GamificationClass.Instance.SavePointsToDB((int)RewardsEvent.PostImage, Ctx._eventId,
                                                               string.Empty, true, 1);
                                                        }
                                                        else if (fp.PostType.Equals("ImageWithComment"))
                                                        {
                                                            GamificationClass.Instance.SavePointsToDB((int)RewardsEvent.Comment, Ctx._eventId,
                                                               string.Empty, true, 1);
                                                            GamificationClass.Instance.SavePointsToDB((int)RewardsEvent.PostImage, Ctx._eventId,
                                                               string.Empty, true, 1);
                                                        }

                                                        // The rewards toast appears only when the points
                                                        // just saved reach a threshold.
                                                        if (GamificationClass.Instance.IsAThresHoldAchieved(Ctx._eventId))
                                                        {
                                                            CustomToastMessageRewards.DisplayRewardsToast(this.Ctx);
                                                        }
                                                    }

                                                    // Waits 3 seconds before POST_ADDED. The lambda is
                                                    // async, so the wait does not block the UI thread.
                                                    await Task.Delay(3000);
                                                    var newIntent = new Intent(Ctx, typeof(AddPostFragment));
                                                    newIntent.PutExtra("PostAdd", postType);
                                                    TargetFragment.OnActivityResult(Ctx.POST_ADDED, 1, newIntent);
                                                }
                                                else
                                                {
                                                    // Success false sends POST_CANCEL with the post type
                                                    // in PostCancel, the same as a faulted task or an
                                                    // exception.
                                                    var newIntent = new Intent(Ctx, typeof(AddPostFragment));
                                                    newIntent.PutExtra("PostCancel", postType);
                                                    TargetFragment.OnActivityResult(Ctx.POST_CANCEL, 1, newIntent); ;
                                                }
                                            }
                                            else
                                            {
                                                var newIntent = new Intent(Ctx, typeof(AddPostFragment));
                                                newIntent.PutExtra("PostCancel", postType);
                                                TargetFragment.OnActivityResult(Ctx.POST_CANCEL, 1, newIntent); ;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            var newIntent = new Intent(Ctx, typeof(AddPostFragment));
                                            newIntent.PutExtra("PostCancel", postType);
                                            TargetFragment.OnActivityResult(Ctx.POST_CANCEL, 1, newIntent);
                                        }
                                    
                                    });
                                });
                            }
                            else
                            {
                                // Shown when GetFeedPostType returns "Invalid"; nothing is sent
                                // and no result is reported.
                                DialogHelper.ShowSuccessMsg(Ctx, this.Resources.GetString(Resource.String.not_allowed), this.Resources.GetString(Resource.String.post_validation), (_) => { }, false);
                            }
                        }
                    });
                }
                else
                {
                    //retry
                    DialogHelper.RetryOrCancel(Ctx, this.Resources.GetString(Resource.String.retry), this.Resources.GetString(Resource.String.cancel), this.Resources.GetString(Resource.String.internet_not_available), HandleGetRecentActivityFromApi, false);
                }
            }
            catch (Exception ex)
            {
                // Failures outside the continuations are only logged; no dialog or result follows.
                System.Console.WriteLine("Exception stackTrace10: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Callback of the retry dialog. True, the retry choice, runs AddUpdatePost again, which
        /// checks the network again; false does nothing, and any exception is swallowed.
        /// </summary>
        public void HandleGetRecentActivityFromApi(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    // api call
                    AddUpdatePost();
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Needs the camera permission and, below API 29, both storage permissions. For example,
        /// API 28 with only the camera granted returns false.
        /// </summary>
        bool CheckCameraRelatedPermissions()//have all permission
        {
            if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
            {
                if ((int)Android.OS.Build.VERSION.SdkInt < 29)
                {
                    if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted &&
                       Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when a rationale is pending for the camera or, below API 29, for either storage
        /// permission; AddImage_Click then sends the user to settings.
        /// </summary>
        bool CheckCameraRationaleStatus()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(Ctx, Android.Manifest.Permission.Camera))
            {
                return true;
            }
            if ((int)Android.OS.Build.VERSION.SdkInt < 29)
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(Ctx, Android.Manifest.Permission.WriteExternalStorage) ||
                   ActivityCompat.ShouldShowRequestPermissionRationale(Ctx, Android.Manifest.Permission.ReadExternalStorage))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Collects only the permissions still missing: ReadMediaImages on API 33+, otherwise
        /// ReadExternalStorage plus WriteExternalStorage below 29. An empty list sends no request,
        /// so nothing happens.
        /// </summary>
        void CheckFirstTimePermissionsForGallery()
        {
            List<string> perStrings = new List<string>();
            if ((int)Android.OS.Build.VERSION.SdkInt >= 33)
            {
                if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadMediaImages) != Permission.Granted)
                {
                    perStrings.Add(Android.Manifest.Permission.ReadMediaImages);
                }
            }
            else
            {
                if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                {
                    perStrings.Add(Android.Manifest.Permission.ReadExternalStorage);
                }
                if ((int)Android.OS.Build.VERSION.SdkInt < 29)
                {
                    if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                    {
                        perStrings.Add(Android.Manifest.Permission.WriteExternalStorage);
                    }
                }
            }
            if (perStrings.Any())
            {
                // The fragment's own RequestPermissions is used, so the answer arrives in this
                // class's OnRequestPermissionsResult under STORAGE_REQUEST_GALLERY.
                this.RequestPermissions(perStrings.ToArray(), STORAGE_REQUEST_GALLERY);
            }
        }

        /// <summary>
        /// Asks for the storage permissions (below API 29 only) and the camera permission, leaving
        /// out any already granted; an empty list sends no request.
        /// </summary>
        void CheckFirstTimePermissionsForCamera()
        {
            List<string> perStrings = new List<string>();
            if ((int)Android.OS.Build.VERSION.SdkInt < 29)
            {
                if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                {
                    perStrings.Add(Android.Manifest.Permission.WriteExternalStorage);
                }
                if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                {
                    perStrings.Add(Android.Manifest.Permission.ReadExternalStorage);
                }
            }
            if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
            {
                perStrings.Add(Android.Manifest.Permission.Camera);
            }
            if (perStrings.Any())
            {
                this.RequestPermissions(perStrings.ToArray(), STORAGE_REQUEST_CAMERA);
            }
        }

        /// <summary>
        /// Below API 33 it needs a pending rationale for ReadExternalStorage and, below API 29,
        /// also for WriteExternalStorage. On API 33+ only ReadMediaImages counts.
        /// </summary>
        bool CheckGalleryRationaleStatus()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 33)
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(Ctx, Android.Manifest.Permission.ReadMediaImages))
                {
                    return true;
                }
                return false;
            }
            else
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(Ctx, Android.Manifest.Permission.ReadExternalStorage))
                {
                    if ((int)Android.OS.Build.VERSION.SdkInt < 29)
                    {
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(Ctx, Android.Manifest.Permission.WriteExternalStorage))
                        {
                            return true;
                        }
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Mirrors the rationale check: ReadMediaImages on API 33+, otherwise read access plus
        /// write access below API 29.
        /// </summary>
        bool CheckGalleryRelatedPermissions()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 33)
            {
                if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadMediaImages) == Permission.Granted)
                {
                    return true;
                }
                return false;
            }
            else
            {
                if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                {
                    if ((int)Android.OS.Build.VERSION.SdkInt < 29)
                    {
                        if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                        {
                            return true;
                        }
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }

        public void onImgFromGallery()
        {
            // The pick intent browses the shared external images collection, and the chosen item's
            // URI comes back in OnActivityResult under STORAGE_REQUEST.
            var intent = new Intent(Intent.ActionPick,
                       MediaStore.Images.Media.ExternalContentUri);
            StartActivityForResult(intent, STORAGE_REQUEST);
        }

        /// <summary>
        /// Builds the output file and its FileProvider URI first, storing mediaFile and picUri, so
        /// OnActivityResult can find and read the photo the camera writes.
        /// </summary>
        public void onImgProfile()
        {

            var intent = new Intent(MediaStore.ActionImageCapture);
            picUri = getOutputMediaFileUri(MEDIA_TYPE_IMAGE);
            intent.PutExtra(MediaStore.ExtraOutput, picUri);
            StartActivityForResult(intent, CAMERA_REQUEST);
        }

        /// <summary>
        /// Dispatches on the request code used when the permissions were asked for; codes not
        /// handled here go to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(
            int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == STORAGE_REQUEST_CAMERA)
            {
                // Granted unless some entry is Denied; an empty result array also counts as
                // granted.
                bool isPermissionGranted = true;
                foreach (var permission in grantResults)
                {
                    if (permission == Permission.Denied)
                    {
                        isPermissionGranted = false;
                    }
                }
                if (isPermissionGranted)
                {
                    // Even after every result was granted, the camera permission is checked again;
                    // a pending rationale leads to settings, and otherwise the camera alone is
                    // requested again.
                    if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
                    {
                        onImgProfile();
                    }
                    else if (ActivityCompat.ShouldShowRequestPermissionRationale(Ctx, Android.Manifest.Permission.Camera))
                    {
                        SettingHelper.GotoSetting(Ctx, this.Resources.GetString(Resource.String.camera_permission_required_show_again));
                    }
                    else
                    {
                        List<string> perStrings = new List<string>();
                        if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
                        {
                            perStrings.Add(Android.Manifest.Permission.Camera);
                        }
                        // This request goes through the activity under CAMERA_REQUEST, not through
                        // the fragment's own RequestPermissions.
                        ActivityCompat.RequestPermissions(Ctx, perStrings.ToArray(), CAMERA_REQUEST);
                    }
                }
                else
                {
                    SettingHelper.GotoSetting(Ctx, this.Resources.GetString(Resource.String.camera_permission_required_launch_setting));
                }
            }
            else if (requestCode == CAMERA_REQUEST)
            {
                bool isPermissionGranted = true;
                foreach (var permission in grantResults)
                {
                    if (permission == Permission.Denied)
                    {
                        isPermissionGranted = false;
                    }
                }
                if (isPermissionGranted)
                {
                    onImgProfile();
                }
                else
                { 
                    SettingHelper.GotoSetting(Ctx, this.Resources.GetString(Resource.String.camera_permission_required_show_again));
                }
            }
            else if (requestCode == STORAGE_REQUEST)
            {
                // Only the first result is read, so the array must have at least one entry.
                if (grantResults[0] == Permission.Granted)
                {
                    onImgFromGallery();
                }
                else
                {
                    SettingHelper.GotoSetting(Ctx, this.Resources.GetString(Resource.String.gallery_permission_required_launch_setting));
                }
            }
            else if (requestCode == STORAGE_REQUEST_GALLERY)
            {
                bool isPermissionGranted = true;
                foreach (var permission in grantResults)
                {
                    if (permission == Permission.Denied)
                    {
                        isPermissionGranted = false;
                    }
                }
                if (isPermissionGranted)
                {
                    onImgFromGallery();
                }
                else
                {
                    // On API 33+ a pending rationale leads to settings, and without one nothing
                    // happens. Below API 33 the missing storage permissions are requested again
                    // through the activity.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 33)
                    {
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(Ctx, Android.Manifest.Permission.ReadMediaImages))
                        {
                            SettingHelper.GotoSetting(Ctx, this.Resources.GetString(Resource.String.gallery_permission_required_launch_setting));
                            return;
                        }
                    }
                    else
                    {
                        List<string> perStrings = new List<string>();
                        if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                        {
                            perStrings.Add(Android.Manifest.Permission.ReadExternalStorage);
                        }
                        if ((int)Android.OS.Build.VERSION.SdkInt < 29)
                        {
                            if (Ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                            {
                                perStrings.Add(Android.Manifest.Permission.WriteExternalStorage);
                            }
                        }
                        ActivityCompat.RequestPermissions(Ctx, perStrings.ToArray(), STORAGE_REQUEST_GALLERY);
                        return;
                    }
                }
            }
            else
            {
                // Codes this fragment did not issue are handed to the base implementation.
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }


        /// <summary>
        /// Saves the bitmap into the shared images collection with a title of "MyTitle" plus a
        /// timestamp, and returns the new item's URI.
        /// </summary>
        public static Android.Net.Uri writeToTempImageAndGetPathUri(Context inContext, Bitmap inImage)
        {
            MemoryStream bytes = new MemoryStream();
            inImage.Compress(Bitmap.CompressFormat.Jpeg, 100, bytes);
            // The timestamp pattern is precise to the second, so two saves in the same second get
            // the same title.
            var timeStamp = new SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Date());
            return Android.Net.Uri.Parse(MediaStore.Images.Media.InsertImage(inContext.ContentResolver, inImage, "MyTitle" + timeStamp, null));
        }


        /// <summary>
        /// The authority is the package name plus ".fileprovider" and must match a FileProvider
        /// declared in the manifest, or GetUriForFile throws.
        /// </summary>
        private Android.Net.Uri getOutputMediaFileUri(int type, string suffix = "")
        {
            return FileProvider.GetUriForFile(Ctx, Android.App.Application.Context.PackageName + ".fileprovider", getOutputMediaFile(type, suffix));
        }

        private Java.IO.File getOutputMediaFile(int type, string suffix = "")
        {
            // Uses the app-specific external Pictures directory and creates it when missing, so no
            // storage permission is needed to write there.
            mediaStorageDir = Ctx.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            if (!mediaStorageDir.Exists())
            {
                mediaStorageDir.Mkdirs();
            }

            var timeStamp = new SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Date());
            if (type == MEDIA_TYPE_IMAGE)
            {
                // Names the file IMG_ plus a second-precision timestamp, the optional suffix and
                // .jpg. Constructing the File object only builds the path; it does not create the
                // file.
                mediaFile = new Java.IO.File(mediaStorageDir.Path + Java.IO.File.Separator + "IMG_" + timeStamp + suffix + ".jpg");
            }
            else
            {
                return null;
            }
            return mediaFile;
        }



        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The result code is not read. The existence check on mediaFile decides whether a
            // photo was written, because the path alone creates no file.
            if (requestCode == CAMERA_REQUEST)
            {
                try
                {
                    if (mediaFile.Exists())
                    {
                        try
                        {
                            // The camera app writes its full-size JPEG to picUri, so EXIF
                            // orientation is read from there; 1 (normal) is the default when the
                            // tag is missing, which leaves rotate at 0.
                            var orientation = new AndroidX.ExifInterface.Media.ExifInterface(Ctx.ContentResolver.OpenInputStream(picUri)).GetAttributeInt(AndroidX.ExifInterface.Media.ExifInterface.TagOrientation, 1);
                            // EXIF 6, 3 and 8 map to 90, 180 and 270 degrees clockwise; any other
                            // value, including the mirrored orientations, leaves rotate at 0.
                            rotate = 0;
                            switch (orientation)
                            {
                                // rotate is reset to 0 before the switch, so an earlier photo's
                                // angle does not carry over to a later one.
                                case 6:
                                    rotate = 90;
                                    break;
                                case 3:
                                    rotate = 180;
                                    break;
                                case 8:
                                    rotate = 270;
                                    break;
                            }
                            // Runs only after rotate holds the EXIF angle, because setImageData
                            // rotates by that field's value.
                            setImageData();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else if (requestCode == STORAGE_REQUEST)
            {
                // A gallery pick reads no EXIF, so rotate is reset to 0 and the picked image is
                // used as stored. A null data intent, as on cancel, changes nothing.
                try
                {
                    if (data != null)
                    {
                        picUri = data.Data;
                        rotate = 0;
                        setImageData();
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Decodes the image at picUri, saves an unrotated copy and points picUri at it, rotates
        /// and shows the bitmap, then saves the rotated JPEG to MediaStore and reads its bytes into
        /// imageBytes. Any exception is swallowed, leaving the cross and add icons as they were.
        /// </summary>
        public void setImageData()
        {
            try
            {
                var selectedImagePath = Ctx.ContentResolver.OpenInputStream(picUri);
                if (selectedImagePath != null)
                {
                    // Decodes at full resolution, so a large camera photo takes its whole pixel
                    // count in memory.
                    Bitmap myBitmap = BitmapFactory.DecodeStream(selectedImagePath);
                    var uri = writeToTempImageAndGetPathUri(Ctx, myBitmap);
                    picUri = Android.Net.Uri.Parse(uri.ToString());
                    // Every later step, including the saved JPEG that supplies imageBytes, uses
                    // the rotated bitmap.
                    myBitmap = getScaledBitMapBaseOnScreenSize(myBitmap, rotate);
                    SelectedImage.SetImageBitmap(myBitmap);
                    var timeStamp = new SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Date());
                    ContentValues values = new ContentValues();
                    values.Put(MediaStore.MediaColumns.DisplayName, "MyTitle" + timeStamp);
                    values.Put(MediaStore.MediaColumns.MimeType, "image/jpeg");
                    // On API 29+ RelativePath puts the file in a "RenleDex" subfolder inside the
                    // shared Pictures collection.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
                        values.Put(MediaStore.MediaColumns.RelativePath, Android.OS.Environment.DirectoryPictures + "/RenleDex/");
                    var resolver = Android.App.Application.Context.ContentResolver;
                    Android.Net.Uri pathUri = MediaStore.Images.Media.ExternalContentUri;
                    // Insert can return null. imageBytes then keeps its earlier value, while the
                    // cross icon below still appears.
                    pathUri = resolver.Insert(pathUri, values);
                    if (pathUri != null)
                    {
                        var stream = resolver.OpenOutputStream(pathUri);
                        // Quality 100 keeps the bytes as large as possible; the upload uses
                        // maxImageSize to flag large files for more compression.
                        myBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                        stream.Close();
                        var theStream = resolver.OpenInputStream(pathUri);
                        byte[] bitmapData = null;
                        // Only the reader's BaseStream is copied, so the bytes are the raw JPEG
                        // with no text decoding.
                        using (var streamReader = new StreamReader(theStream))
                        {
                            using (var ms = new MemoryStream())
                            {
                                streamReader.BaseStream.CopyTo(ms);
                                bitmapData = ms.ToArray();
                            }
                        }
                        theStream.Close();
                        imageBytes = bitmapData;
                    }
                }
                // Swaps the add icon for the cross icon so the attached photo can be discarded.
                CrossImage.Visibility = ViewStates.Visible;
                AddImage.Visibility = ViewStates.Gone;

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Rotates the whole bitmap about its origin with filtering on; it does not scale. For
        /// example, 4000x3000 at rotate 90 gives a 3000x4000 bitmap, and any exception returns
        /// null.
        /// </summary>
        private Bitmap getScaledBitMapBaseOnScreenSize(Bitmap bitmapOriginal, int rotate)
        {
            Bitmap result = null;
            try
            {
                int width = bitmapOriginal.Width;
                int height = bitmapOriginal.Height;
                Matrix matrix = new Matrix();
                matrix.PostRotate(rotate);

                result = Bitmap.CreateBitmap(bitmapOriginal
                   , 0, 0, width, height, matrix, true);
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        /// <summary>
        /// Scales to a fixed height of 400 while keeping the aspect ratio. For example, 1600x1200
        /// gives a ratio of 1.333, so the result is 533x400, with filtering off.
        /// </summary>
        public Bitmap resizePhoto(Bitmap bitmap)
        {

            int width = bitmap.Width;
            int height = bitmap.Height;

            double proportion = (double)width / height;
            int newSize = 400;
            int newWidth = (int)(newSize * proportion);
            return Bitmap.CreateScaledBitmap(bitmap, newWidth, newSize, false);
        }
    }
}
