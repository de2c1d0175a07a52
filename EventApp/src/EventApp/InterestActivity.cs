/*
 * Lets the signed-in participant pick interests for the current event and save them. OnCreate
 * reads the app id, auth token and event id from secure storage and loads local records. It then
 * finds views, wires buttons, applies theme colors and builds the list, in that order, since each
 * later step uses views or data set by an earlier one. The static selectedRows list of interest
 * titles holds the selection. LoadInterest fills it from the local database, row taps toggle it,
 * and SaveInterest sends it to the server and, on success, writes it back locally before moving to
 * the start page.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.CustomAndHud;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static System.Collections.Specialized.BitVector32;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, Theme = "@style/TransparentStatusBar", Exported = false)]
    public class InterestActivity : Activity
    {
        private ConstraintLayout ParentConstraintView;
        private TextView headerText;
        private Button BtnContinue;
        private Button laterButton;

        private RecyclerView RecyclerView;
        private ImageView BackgroundImage;

        private InterestAdapter adapter;
        private string _authToken = string.Empty;
        /// <summary>
        /// One row per event interest, in the order the adapter shows them, so a tapped position
        /// indexes straight into this list.
        /// </summary>
        private List<InterestBaseClass> tableItems = new List<InterestBaseClass>();

        private int _appId;
        private int _eventId;
        private ApplicationInformation _applicationInfo;

        private Participant _myParticipantInfo;
        /// <summary>
        /// Titles of the chosen interests. It is public and static, so every instance shares it,
        /// and it is cleared and refilled each time LoadInterest runs. Rows are matched against it
        /// by title, not by id.
        /// </summary>
        public static List<string> selectedRows = new List<string>();
        private List<Interest> _eventInterestList;

        /// <summary>
        /// Event record whose CustomBrandingTheme colors style the two buttons; when it is null,
        /// that styling is skipped.
        /// </summary>
        private AllEvents _eventInfoForTheming;


protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Util.SetStatusBarColorTransparent(this);
            SetContentView(Resource.Layout.activity_interest);

            // Each value below is awaited synchronously through Result. An exception anywhere in
            // this block is only logged, and every later step, including view setup, is skipped.
            try
            {

                _appId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                _authToken = Core.HelperClasses.SecureStorageWrapper.Get(Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken")).Result;
                _eventId = Core.HelperClasses.SecureStorageWrapper.GetEventId(_appId).Result;

                _applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecord<ApplicationInformation>(null);
                _myParticipantInfo = Core.HelperClasses.EventHelper.GetMyParticipantInfo();
                _eventInfoForTheming = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;

                // Order matters: ButtonsClick and SetColors use the views InitViews finds, and
                // LoadInterest must fill selectedRows before the rows are built.
                InitViews();
                ButtonsClick();
                SetColors();
                LoadInterest();
            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception stackTrace1: " + ex.StackTrace);
            }
        }

        public void InitViews()
        {
            ParentConstraintView = FindViewById<ConstraintLayout>(Resource.Id.cl_CenterLayout);

            headerText = FindViewById<TextView>(Resource.Id.heading);
            BtnContinue = FindViewById<Button>(Resource.Id.btn_continue);
            RecyclerView = FindViewById<RecyclerView>(Resource.Id.recyler);
            BackgroundImage = FindViewById<ImageView>(Resource.Id.backgroundImage);

            laterButton = FindViewById<Button>(Resource.Id.btn_start);
        }

        /// <summary>
        /// Applies event branding to both buttons, then either the start background image or the
        /// app's start colors, and finally disables Continue until a selection exists.
        /// </summary>
        public void SetColors()
        {
            if (_eventInfoForTheming != null)
            {
                BtnContinue.SetTextColor(Color.ParseColor(_eventInfoForTheming.CustomBrandingTheme.CTAFontColor));

                BtnContinue.Background.SetTint((int)Android.Graphics.Color.ParseColor(_eventInfoForTheming.CustomBrandingTheme.CTABackgroundColor));

                laterButton.SetTextColor(Color.ParseColor(_eventInfoForTheming.CustomBrandingTheme.CTABackgroundColor));

            }

            if (_applicationInfo != null)
            {
                if (!string.IsNullOrEmpty(_applicationInfo.startBackgroundImageUri))
                {
                    // With an image URI, the header turns white and Glide loads the image into the
                    // background view over the img_start placeholder.
                    BackgroundImage.Visibility = ViewStates.Visible;
                    headerText.SetTextColor(Util.GetColorEx(this, Resource.Color.white));

                    Glide.With(this).Load(_applicationInfo.startBackgroundImageUri).Placeholder(Resource.Drawable.img_start).Into(BackgroundImage);

                BackgroundImage.SetImageResource(Resource.Drawable.dim_start);




                }
                else
                {
                    if (ExtensionHelper.IsValidString(_applicationInfo.startBackgroundColor) && ExtensionHelper.IsValidString(_applicationInfo.startForegroundColor))
                    {
                        // The colors are applied unless both strings are exactly "#000000". For
                        // example, background "#000000" with foreground "#FFFFFF" still applies
                        // both.
                        if (!_applicationInfo.startBackgroundColor.Equals("#000000") || !_applicationInfo.startForegroundColor.Equals("#000000"))
                        {
                            ParentConstraintView.SetBackgroundColor(Color.ParseColor(_applicationInfo.startBackgroundColor));
                            headerText.SetTextColor(Color.ParseColor(_applicationInfo.startForegroundColor));
                        }
                    }

                    Util.StatusBarColorLightDarkMode(this);
                }
            }
            // Continue starts disabled; GetAllInterest re-enables it when stored selections exist.
            SubmitButtonEnable(false);
        }

        public void ButtonsClick()
        {
            // ShowMenu defaults to true when the extra is absent. SaveInterest only schedules the
            // request, so this flag is set before any navigation the save leads to.
            BtnContinue.Click += delegate
            {
                SaveInterest();
                if (Intent.GetBooleanExtra("ShowMenu", true))
                {
                    Core.Utils.showSlider = true;
                }
            };

            // Skips saving and goes straight to the start page, leaving the stored interests
            // untouched.
            laterButton.Click += delegate
            {
                if (Intent.GetBooleanExtra("ShowMenu", true))
                {
                    Core.Utils.showSlider = true;
                }
                StartActivity(Util.NavigateStartPage(this, "AddEvent", "", "", ""));
                OverridePendingTransition(Resource.Animation.from_right, Resource.Animation.from_left);

            };
        }

        /// <summary>
        /// Sends the current selection as the participant id plus the interest titles. The progress
        /// HUD shown here is dismissed on both paths: at once when offline, and in the
        /// continuation's finally block when online.
        /// </summary>
        public void SaveInterest()
        {
            var segmentsSetModel = new InterestsSetRequestModel();
            segmentsSetModel.participantId = _myParticipantInfo.Id;
            segmentsSetModel.selectedInterests = selectedRows;

            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.inter_detail));
            try
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    // The API call runs off the UI thread. ContinueWith runs whether the call
                    // succeeded or failed, and RunOnUiThread brings the database writes, toast and
                    // navigation back to the UI thread.
                    Task.Run(async () =>
                    {
                        await ParticipantsAPI.GetInstance(Util.DBManagerParams).SetParticipantInterests(_authToken, segmentsSetModel, _eventId).ContinueWith(t2 =>
                        {
                            RunOnUiThread(() =>
                            {
                                try
                                {
                                    if (t2.IsCompletedSuccessfully)
                                    {
                                        // The local copy is replaced, not merged: every stored
                                        // interest for this participant and event is deleted, then
                                        // one row per selected title is added. For example,
                                        // selections "Music" and "Art" leave exactly two rows.
                                        ParticipantSQLClient.GetInstance(Util.DBManagerParams).DeleteRecordsWithoutChildren<ParticipantInterest>(x => x.EventId == _eventId && x.ParticipantId == _myParticipantInfo.Id);
                                        var participantInterestList = new List<ParticipantInterest>();

                                        foreach (var item in selectedRows)
                                        {
                                            participantInterestList.Add(new ParticipantInterest() { EventId = _eventId, ParticipantId = _myParticipantInfo.Id, Title = item });
                                        }

                                        ParticipantSQLClient.GetInstance(Util.DBManagerParams).AddRecords(participantInterestList);

                                        // Unanswered dialogues for the event are removed, and the
                                        // event's dialogue datetime is set to the fixed value 1
                                        // January 2000.
                                        DialogueSQLClient.GetInstance(Util.DBManagerParams).DeleteUnAnsweredDialgouesForEvent(_eventId);
                                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateDialogueDatetime(_eventId, new DateTime(2000, 1, 1));

                                        StartActivity(Util.NavigateStartPage(this, "AddEvent", "", "", ""));
                                        OverridePendingTransition(Resource.Animation.from_right, Resource.Animation.from_left);
                                    }
                                    else
                                    {
                                        Toast.MakeText(this, Resources.GetString(Resource.String.cant_receive_data), ToastLength.Long).Show();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Exception stackTrace2: " + ex.StackTrace);
                                }
                                finally
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                }
                            });
                        });
                    });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    // When offline, the retry dialog calls HandleSaveInterest, which calls
                    // SaveInterest again only when it is passed true.
                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.retry), Resources.GetString(Resource.String.txt_ok), Resources.GetString(Resource.String.no_internet), HandleSaveInterest);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception stackTrace3: " + ex.StackTrace);

            }
        }


        /// <summary>
        /// Reloads the stored selection for this participant and event into selectedRows before the
        /// rows are built, so the list opens with earlier choices ticked.
        /// </summary>
        public void LoadInterest()
        {
            var participantSelectedInterestsOfTheEvent = ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipantInterests(_myParticipantInfo.Id, _eventId).Result;

            selectedRows.Clear();
            if (participantSelectedInterestsOfTheEvent != null && participantSelectedInterestsOfTheEvent.Any())
            {
                for (int i = 0; i < participantSelectedInterestsOfTheEvent.Count; i++)
                {
                    selectedRows.Add(participantSelectedInterestsOfTheEvent[i].Title);
                }
            }
            GetAllInterest();
        }

        public void GetAllInterest()
        {
            try
            {
                // Takes the event's interests sorted by name; each row is marked selected when its
                // name appears in selectedRows.
                _eventInterestList = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecords<Interest>(x => x.EventId == _eventId).Result.OrderBy(c => c.Name).ToList();
              
                if (_eventInterestList != null && _eventInterestList.Any())
                {
                    for (int i = 0; i < _eventInterestList.Count; i++)
                    {
                        bool Selected = selectedRows.Exists(x => x == _eventInterestList[i].Name);

                        tableItems.Add(new InterestBaseClass() { InterestsTitle = _eventInterestList[i].Name, listId = _eventInterestList[i].Id, Selected = Selected });
                    }

                    adapter = new InterestAdapter(tableItems);
                    adapter.ItemClick += InterestListAdapter_ItemClick;
                    RecyclerView.SetAdapter(adapter);

                    // Continue is enabled only if at least one stored selection was found.
                    SubmitButtonEnable(selectedRows.Count > 0);
                }
                else
                {
                    // With no interests, a toast is shown and no adapter is set.
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.no_record), ToastLength.Short).Show();
                }

            }
            catch (Exception ex)
            {

                Console.WriteLine("Exception stackTrace6: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// e is the tapped position in tableItems. A tap toggles the title in selectedRows and the
        /// row's Selected flag together, redraws that row and announces the title. Continue stays
        /// enabled only while at least one title is selected; for example, removing the last
        /// selected title drops the count to 0 and disables it.
        /// </summary>
        private void InterestListAdapter_ItemClick(object sender, int e)
        {
            try
            {
                var item = tableItems[e];

                if (selectedRows.Exists(x => x == item.InterestsTitle))
                {
                    selectedRows.Remove(item.InterestsTitle);
                    item.Selected = false;
                }
                else
                {
                    selectedRows.Add(item.InterestsTitle);
                    item.Selected = true;
                }

                adapter.NotifyItemChanged(e);
                Util.AnnounceTheEvent(this, item.InterestsTitle);

                SubmitButtonEnable(selectedRows.Count > 0);

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Retry callback for the offline dialog: true repeats the save, false does nothing.
        /// </summary>
        public void HandleSaveInterest(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    SaveInterest();
                }
            }
            catch (Exception ex)
            {

                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Reloads the stored selections and rebuilds the rows only when passed true.
        /// </summary>
        public void HandleLoadInterest(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    LoadInterest();
                }
            }
            catch (Exception ex)
            {

                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Closes the shared HUD in case a save was still pending when the activity was
            // destroyed.
            CustomAndHudDialog.Shared.Dismiss();
        }

        private void SubmitButtonEnable(bool isEnabled)
        {
            BtnContinue.Enabled = isEnabled;
            // When disabled, the button background uses alpha 95 of 255, about 37% opacity; when
            // enabled, it returns to the full 255.
            BtnContinue.Background.SetAlpha(isEnabled ? 255 : 95);
        }

        protected override void AttachBaseContext(Context @base)
        {
            // Wraps the base context through LocaleHelper.onAttach before the activity attaches
            // it, so resources resolve through the wrapped context.
            var newContext = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(newContext);
        }
    }
}
