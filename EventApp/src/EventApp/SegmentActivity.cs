/*
 * Shows the participant's segment questions from the server, collects an answer for each one and
 * submits them. OnCreate reads the app id, event id, application info and auth token from storage.
 * It then runs InitViews, BindViews, SetButtonClicks and LoadSegments in that order, and BindViews
 * must come before LoadSegments because it creates segmentResponses, which LoadSegments fills.
 * LoadSegments fetches the questions on a background task and builds one display item and one
 * SegmentResponse per segment, in the same order. Adapter clicks update the matching response, and
 * SendSegmentsResponse posts all responses, then navigates based on GoToAddEventActivity and
 * _eventId.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using EventApp.Adapter;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// Portrait-only and not exported; AdjustResize lets the layout shrink when the soft keyboard
    /// opens.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize,Exported =false,Theme ="@style/TransparentStatusBar")]
    public class SegmentActivity : Activity
    {
        TextView Header;
        TextView Intrduction;
        Button NextButton;
        ImageView BackgroundImage;
        RecyclerView SegemntRecyclerView;
        /// <summary>
        /// Display copies of the fetched segments in their sorted order; LoadSegments appends to
        /// this list each time it gets a non-null result.
        /// </summary>
        List<RenleDex.Standard.Model.Segment> SegmentsItems = new List<RenleDex.Standard.Model.Segment>();
        private SegmentAdapter segmentAdapter;
        ConstraintLayout ParentView;
        /// <summary>
        /// Holds one response per segment, matched by Id. It is created in BindViews, filled in
        /// LoadSegments, edited in SegmentAdapter_ItemClick and posted by SendSegmentsResponse.
        /// </summary>
        private SegmentResponseObject segmentResponses;
        private string _authToken = string.Empty;
        /// <summary>
        /// Assigned on the background task in LoadSegments and read afterwards inside
        /// RunOnUiThread.
        /// </summary>
        ParticipantSegment participantSegmentQuestion;
        private ApplicationInformation applicationInfo = new ApplicationInformation();
        /// <summary>
        /// When true, a successful submit opens AddEventActivity whatever the event id is.
        /// </summary>
        private bool GoToAddEventActivity = false;
        /// <summary>
        /// An event id above zero selects event branding and the group-selection check after
        /// submit.
        /// </summary>
        private int _eventId;
        private int _appId;
        /// <summary>
        /// Reads the stored ids first, because the event id, application info and token lookups are
        /// all keyed by _appId.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Util.SetStatusBarColorTransparent(this);
            SetContentView(Resource.Layout.activity_segment);
            // Any exception during setup is only written to the console, so the screen keeps
            // whatever was set up before the failure.
            try
            {
                Bundle extras = Intent.Extras;
                if (extras != null)
                {
                    GoToAddEventActivity = extras.GetBoolean("goToAddEventActivity");
                }
                // The deep-link flag can only turn the value on, so a false or missing extra still
                // becomes true here.
                if (Utils.FromFireBaseDeepLink)
                {
                    GoToAddEventActivity = true; 

                }
                // Each .Result waits synchronously for its storage or database task before the
                // next lookup runs.
                _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId).Result;
                _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken")).Result;
                var culture = new CultureInfo("en-US");
                DateTimeFormatInfo dateTimeFormat = culture.DateTimeFormat;
                // Uses the en-US "f" pattern (full date plus short time) whatever the device
                // culture is, so the stored text has a fixed format.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", dateTimeFormat));
                InitViews();
                BindViews();
                SetButtonClicks();
                LoadSegments();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception stackTrace: " + e.StackTrace);
            }
        }
        private void InitViews()
        {


            ParentView = FindViewById<ConstraintLayout>(Resource.Id.parentView);
            Header = FindViewById<TextView>(Resource.Id.testHeading);
            Intrduction = FindViewById<TextView>(Resource.Id.testIntro);
            BackgroundImage = FindViewById<ImageView>(Resource.Id.backImageView);
            NextButton = FindViewById<Button>(Resource.Id.buttonNext);
            SegemntRecyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerview);
        }


        /// <summary>
        /// Styles the Next button and background, then prepares the empty response container and
        /// disables submission.
        /// </summary>
        void BindViews()
        {
            // When an event is known, event branding is used and the app color profile is ignored.
            // If that event has no branding, the button keeps its layout colors.
            if (_eventId > 0)
            {
                CustomBranding branding = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result.CustomBrandingTheme;
                if (branding != null)
                {

                    NextButton.SetTextColor(Android.Graphics.Color.ParseColor(branding.CTAFontColor));
                    NextButton.Background.SetTint((int)Android.Graphics.Color.ParseColor(branding.CTABackgroundColor));
                }

            }
            else if(applicationInfo != null)
            {
                NextButton.SetTextColor(Android.Graphics.Color.ParseColor(applicationInfo.colorProfile.CTAFontColor));
                NextButton.Background.SetTint((int)Android.Graphics.Color.ParseColor(applicationInfo.colorProfile.CTABackgroundColor));
            }
            if (applicationInfo != null)
            {
                // A background image takes precedence over the start colors, and the header turns
                // white to stay readable over it.
                if (!string.IsNullOrEmpty(applicationInfo.startBackgroundImageUri))
                {
                    BackgroundImage.Visibility = ViewStates.Visible;
                    Header.SetTextColor(Util.GetColorEx(this, Resource.Color.pure_white));
                    Glide.With(this).Load(applicationInfo.startBackgroundImageUri).Into(BackgroundImage);
                }
                else
                {
                    // The default background is set first and overridden only when both start
                    // colors are valid and not both "#000000". A pair of all-black colors is left
                    // at the default.
                    ParentView.SetBackgroundColor(Util.GetColorEx(this, Resource.Color.newPrimaryBackground));
                    if (applicationInfo.startBackgroundColor.IsValidString() && applicationInfo.startForegroundColor.IsValidString())
                    {
                        if (!(applicationInfo.startBackgroundColor.Equals("#000000") && applicationInfo.startForegroundColor.Equals("#000000")))
                        {
                            ParentView.SetBackgroundColor(Android.Graphics.Color.ParseColor(applicationInfo.startBackgroundColor));
                            Header.SetTextColor(Android.Graphics.Color.ParseColor(applicationInfo.startForegroundColor));
                        }
                    }
                    Util.StatusBarColorLightDarkMode(this);
                }

            }
            // The same flag also disables the back button in OnBackPressed.
            if (Util.isSegmentUpdated)
            {
                CommonHelper.Instance.ShowOkDialog(this, Resources.GetString(Resource.String.this_page_has_been_updated));
            }
            // Must exist before LoadSegments adds to it and before the adapter click handler reads
            // it.
            segmentResponses = new SegmentResponseObject
            {
                SegmentResponses = new List<SegmentResponse>()
            };
            // Starts disabled and is re-evaluated only in SegmentAdapter_ItemClick, so even
            // segments that arrive with saved values need one adapter click before the user can
            // submit.
            SubmitButtonEnable(false);
        }

        private void SubmitButtonEnable(bool isEnabled)
        {
            NextButton.Enabled = isEnabled;
            // An alpha of 95 out of 255 dims a disabled button to about 37% opacity.
            NextButton.Background.SetAlpha(isEnabled ? 255 : 95);
        }

        void SetButtonClicks()
        {
            NextButton.Click += delegate
            {

                SendSegmentsResponse();

            };
        }
        /// <summary>
        /// Callback for the offline dialog in SendSegmentsResponse: true retries the submit and
        /// false does nothing.
        /// </summary>
        public void HandleSendSegmentsResponse(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    SendSegmentsResponse();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Posts segmentResponses with the stored token and event id on a background task. UI work
        /// happens in the continuation on the UI thread.
        /// </summary>
        void SendSegmentsResponse()
        {
            if (Networking.IsNetworkAvailable(this))
            {
                try
                {
                    // The HUD stays visible until the continuation dismisses it on the UI thread.
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.logging_in));
                    Task.Run(async () =>
                    {
                        try
                        {
                            // ContinueWith runs whether the call succeeded or failed. IsFaulted is
                            // checked before Result, so a failed call shows the toast instead of
                            // rethrowing, and RunOnUiThread is needed because the dialog, toast
                            // and navigation touch views.
                            await SegmentsAPI.GetInstance(Util.DBManagerParams).SendSegmentsResponse(_authToken, _eventId, segmentResponses).ContinueWith(t =>
                              {
                                  RunOnUiThread(() =>
                                  {
                                      try
                                      {
                                          CustomAndHudDialog.Shared.Dismiss();
                                          if (!t.IsFaulted && t.Result)
                                          {
                                              // On success, cached brand rows are deleted and the
                                              // stored brand timestamp is reset to a fixed early
                                              // date.
                                              SQLClient.getInstance().deleteAllBrand();
                                              SQLClient.getInstance().UpdateBrandDatetime(new DateTime(2000, 1, 1));
                                              // Navigation order: the flag comes first, then an
                                              // event id above zero, then AddEventActivity. In the
                                              // event branch the start page opens only when the
                                              // query returns a non-null empty list. A null or
                                              // non-empty result starts nothing, but the activity
                                              // still finishes below.
                                              if (GoToAddEventActivity)
                                              {
                                                  StartActivity(typeof(AddEventActivity));
                                              }
                                              else if (_eventId > 0)
                                              {
                                                  var unAnsweredGroupSelectionQuestions = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetUnAnswredGroupSelectionQuestions(_eventId);
                                                  if (unAnsweredGroupSelectionQuestions?.Any() == false)
                                                  {
                                                      StartActivity(Util.NavigateStartPage(this, "", "", "", ""));
                                                  }
                                              }
                                              else
                                              {
                                                  StartActivity(new Intent(this, typeof(AddEventActivity)));
                                              }

                                              // Runs after every success branch, so this screen
                                              // closes even when no new activity was started.
                                              Finish();
                                              OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.slide_out_up);

                                          }
                                          else
                                          {
                                              Toast.MakeText(this, "Something went wrong, try again!", ToastLength.Long).Show();
                                          }
                                      }
                                      catch (Exception e)
                                      {
                                          Console.WriteLine("Exception stackTrace: " + e.StackTrace);
                                      }
                                  });
                              });
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Exception stackTrace: " + e.StackTrace);
                        }
                    });
                }
                catch (Exception e)
                {
                    Toast.MakeText(this, e.Message, ToastLength.Short).Show();
                    Console.WriteLine("Exception stackTrace: " + e.StackTrace);
                }

            }
            else
            {
                // Offline: offers a retry that goes through HandleSendSegmentsResponse.
                CustomAndHudDialog.Shared.Dismiss();
                DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.try_again), Resources.GetString(Resource.String.cancel), Resources.GetString(Resource.String.no_internet) + "\n" + Resources.GetString(Resource.String.connect_to_the_internet), HandleSendSegmentsResponse);
            }

        }


        /// <summary>
        /// Shows the HUD, fetches the questions off the UI thread, then fills the header,
        /// introduction, list and responses on the UI thread. The finally block there dismisses the
        /// HUD whether filling succeeded or not.
        /// </summary>
        void LoadSegments()
        {
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.logging_in));
            if (Networking.IsNetworkAvailable(this))
            {
                Task.Run(async () =>
                {
                    try
                    {
                        participantSegmentQuestion = await SegmentsAPI.GetInstance(Util.DBManagerParams).GetParticipantSegmentQuestions(_authToken);
                        RunOnUiThread(() =>
                        {
                            try
                            {
                                if (participantSegmentQuestion != null)
                                {

                                    Header.Text = participantSegmentQuestion.Title;
                                    Intrduction.Text = participantSegmentQuestion.Introduction;
                                    // Sorts by Type descending, then SortOrder ascending. For
                                    // example, (Type 0, order 2), (Type 1, order 5) and (Type 0,
                                    // order 1) are listed as (1,5), (0,1), (0,2).
                                    foreach (var segment in participantSegmentQuestion.Segments.OrderByDescending(x => x.Type).ThenBy(x=>x.SortOrder))
                                    {
                                        SegmentsItems.Add(new RenleDex.Standard.Model.Segment
                                        {
                                            Name = segment.Name,
                                            Id = segment.Id,
                                            Type = segment.Type,
                                            Choices = segment.Choices,
                                            Value = segment.Value,
                                            SelectedChoice = segment.SelectedChoice
                                        });
                                        // Free-text segments seed their response from Value and
                                        // all others from SelectedChoice, so answers saved earlier
                                        // become the starting responses.
                                        if (segment.Type == ChoiceType.FreeText)
                                        {
                                            segmentResponses.SegmentResponses.Add(new SegmentResponse
                                            {
                                                Id = segment.Id,
                                                Value = segment.Value

                                            });
                                        }
                                        else
                                        {
                                            segmentResponses.SegmentResponses.Add(new SegmentResponse
                                            {
                                                Id = segment.Id,
                                                Value = segment.SelectedChoice
                                            });
                                        }
                                    }

                                    // The adapter receives the items and the response list, and
                                    // its ItemClick reports edited responses to
                                    // SegmentAdapter_ItemClick.
                                    segmentAdapter = new SegmentAdapter(SegmentsItems, segmentResponses.SegmentResponses);
                                    segmentAdapter.ItemClick += SegmentAdapter_ItemClick;
                                    SegemntRecyclerView.SetAdapter(segmentAdapter);

                                }
                                else
                                {
                                    // A null result is handled like a connection failure;
                                    // HandleService then either relaunches or closes this
                                    // activity.
                                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.ok), Resources.GetString(Resource.String.cancel), Resources.GetString(Resource.String.no_internet) + "\n" + Resources.GetString(Resource.String.connect_to_the_internet), HandleService);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Console.WriteLine("Exception message: " + ex.Message);
                                Console.WriteLine("Exception StackTrace: " + ex.StackTrace);
                            }
                            finally
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Exception stackTrace: " + e.StackTrace);
                    }
                });
            }
            else
            {
                CustomAndHudDialog.Shared.Dismiss();
                // Offline: the retry button calls HandleLoadSegments, which runs this method
                // again.
                DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.try_again), Resources.GetString(Resource.String.cancel), Resources.GetString(Resource.String.no_internet) + "\n" + Resources.GetString(Resource.String.connect_to_the_internet), HandleLoadSegments);
            }

        }
        /// <summary>
        /// Callback for the offline dialog in LoadSegments: true reloads and false does nothing.
        /// </summary>
        public void HandleLoadSegments(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    LoadSegments();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Copies the clicked value into the first response with the same Id; an Id with no match
        /// changes nothing. Submit is then enabled only if no response is null or blank after
        /// ToString. For example, values "abc" and " " keep it disabled, while an empty response
        /// list enables it.
        /// </summary>
        private void SegmentAdapter_ItemClick(object sender, SegmentResponse e)
        {
            try
            {
                if (segmentResponses.SegmentResponses.Any())
                {
                    foreach (var reponseItem in segmentResponses.SegmentResponses)
                    {
                        if (reponseItem.Id == e.Id)
                        {
                            reponseItem.Value = e.Value;
                            break;
                        }
                    }

                }
                SubmitButtonEnable(!segmentResponses.SegmentResponses.Any(x => x.Value == null || string.IsNullOrWhiteSpace(x.Value.ToString())));
            }
            catch (Exception E)
            {
                Console.WriteLine("Exception stackTrace: " + E.StackTrace);
            }
        }

        /// <summary>
        /// While Util.isSegmentUpdated is set, back does nothing, so the user must submit to leave.
        /// Otherwise the activity closes with a slide-down animation without calling the base
        /// handler.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Util.isSegmentUpdated)
            {
                return;
            }
            Finish();
            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.slide_out_down);
            
        }
        
        /// <summary>
        /// Callback for the dialog shown when questions come back null. true finishes the activity
        /// and starts it again with the same Intent and extras; false just closes it.
        /// </summary>
        public void HandleService(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    Intent intent = Intent;
                    Finish();
                    StartActivity(intent);
                }
                else
                {
                    Finish();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// The base context is swapped for the one LocaleHelper.onAttach returns before attaching,
        /// so strings and resources for this activity resolve through it.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
            {
            Context wrapped = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(wrapped);

        }

    }
}
