/*
 * Lets the user pick or unlock an event for the current app and switches the session to it.
 * OnCreate reads notification extras and secure storage, may swap the per-app database and
 * clients, and sets the current event. InitViews then applies event or app colours, and BindViews
 * chooses between a deep-link switch and the normal list flow. The list comes from the local
 * database or, when that is empty or refreshed, from the events API; picking an entry or typing a
 * code validates it and opens the event detail screen. Push and deep-link flows call the
 * change-event API, store the new session token and the global event id and code, and then
 * continue to group selection, interests, a notification target or the start page. Network work
 * mostly runs on Task.Run with results posted back through RunOnUiThread, and the shared loading
 * dialog is shown and dismissed across these steps.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using EventApp.Adapter;
using AndroidX.RecyclerView.Widget;
using AndroidX.ConstraintLayout.Widget;
using EventApp.Adapter.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using EventApp.CustomAndHud;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using Android.Content;
using System.Globalization;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using AndroidX.SwipeRefreshLayout.Widget;
using RenleDex.LauncherLib;
using Android.Views.InputMethods;
using Ixvovik.Core;
using BranchSDK;
using EventApp.Core.Gamification;
using Android.Graphics.Drawables;
using Android.Graphics;
using EventApp.Core.HelperClasses.APICalls;
using Ixvovik.Android.Modules.Chat.Views;
using Ixvovik.Core.HelperClasses.Chat;
using Ixvovik.Android.Activity;
using Bumptech.Glide;
using AndroidX.Fragment.App;
using Android.Runtime;
using Android.Content.PM;
using Android.Util;
using Android.Views;
using Android.Text;
using Microsoft.Maui.Storage;
using Utils = EventApp.Core.Utils;
using DBFactory = EventApp.Core.HelperClasses.DBFactory;

namespace EventApp
{
    /// <summary>
    /// Portrait only. AdjustResize lets the window shrink when the keyboard opens, and Exported =
    /// false means the activity can only be started by intents from inside this app.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, Theme = "@style/TransparentStatusBar", Exported = false)]
    public class AddEventActivity : AppCompatActivity
    {
        TextView Header;
        TextView takingyouText;
        ImageView BackgroundImage;
        ImageView SearchIcon, helpIcon;
        ImageView EmptyListItemIcon;
        EditText EventCodeEdittext;
        AndroidX.RecyclerView.Widget.RecyclerView EventListRecyclerView;
        Button CancelButton;
        /// <summary>
        /// CardView, Header and helpIcon are hidden together during a deep-link switch and shown
        /// again together whenever that flow falls back to the normal screen.
        /// </summary>
        ConstraintLayout EventSearchButton, parentConstraintLayout, HelpLayout, CardView;
        SwipeRefreshLayout SwipeRefresher;
        /// <summary>
        /// Starts as an empty instance but OnCreate replaces it with the database record for
        /// _appId, which can be null. InitViews and every UpdateColorProfileAtEventLevel call read
        /// its colorProfile.
        /// </summary>
        ApplicationInformation _applicationInfo = new ApplicationInformation();
        /// <summary>
        /// Events in the order the adapter shows them. SetValuesFromDatabase stores the sorted list
        /// back here before handing it to the adapter, so an item-click position indexes this list
        /// directly. An empty list is the signal for SetValuesFromDatabase to reload from the
        /// database.
        /// </summary>
        List<AllEvents> listItems = new List<AllEvents>();
        /// <summary>
        /// Static events let EventAccessCodeFragment report an entered access code and a dismissal
        /// back here. Because they are static, a handler stays attached past this activity's
        /// lifetime until it is removed, as OnDestroy does for AccessCodeDismiss.
        /// </summary>
        public static event Action<string> AccessCodeValue;
        public static event Action<bool> AccessCodeDismiss;
        /// <summary>
        /// Notification extras copied in OnCreate and forwarded by OpenPushTarget once a
        /// push-driven event switch finishes. Each is null when its extra is absent from the
        /// intent.
        /// </summary>
        string DialogueId = string.Empty, IndexId = string.Empty, StartDate = string.Empty, Title = string.Empty;
        /// <summary>
        /// _authToken is the session token for _appId and is replaced by SessionIdentifier after
        /// each successful change-event call. PushEvent holds the ComeFrom extra and is compared
        /// against "Push".
        /// </summary>
        string _authToken = string.Empty, PushEvent = string.Empty, _pushEventId = string.Empty;
        /// <summary>
        /// EventListItems is the local record of the deep-link event, later read by NavigateToEvent
        /// for its group-selection date. _currentEventItem is the event that was current when the
        /// screen opened, and its branding theme is copied onto refreshed records of the same
        /// event.
        /// </summary>
        AllEvents EventListItems, _currentEventItem;
        string _eventCode = string.Empty, channelId = string.Empty, messageId = string.Empty;
        string CurrentAppName = string.Empty;
        /// <summary>
        /// _eventId is the current event, from storage or a push. _deepLinkEventId comes from the
        /// deep link. _selectedEventId is the list entry last clicked and is the one
        /// HandleIncorrectCode deletes. Zero means none in each case.
        /// </summary>
        int _appId, _programId, _deepLinkEventId, _eventId, _selectedEventId;
        /// <summary>
        /// Built in InitViews with both colour sources; it raises ItemClick with a list position.
        /// </summary>
        NewEventListingAdapter EventListingAdapter;

        #region OnCreate
        /// <summary>
        /// SetContentView runs before the first await, so the layout is on screen while storage
        /// reads complete. InitViews and SetButtonClicks run only after every await, so they see
        /// the final _appId, _eventId and _currentEventItem. Exceptions inside the try are only
        /// logged, and the views are still set up afterwards.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Util.SetStatusBarColorTransparent(this);
            SetContentView(Resource.Layout.activity_addevent);

            try
            {
                PushEvent = Intent.GetStringExtra("ComeFrom");
                DialogueId = Intent.GetStringExtra("NotificationId");
                channelId = Intent.GetStringExtra("channelId");
                messageId = Intent.GetStringExtra("messageId");
                _programId = Intent.GetIntExtra("ProgramId", 0);
                IndexId = Intent.GetStringExtra("IndexId");
                StartDate = Intent.GetStringExtra("StartDate");
                Title = Intent.GetStringExtra("Title");

                // Starts from the stored app id; a launcher build can override it below from the
                // notification's ApplicationId extra.
                _appId = await SecureStorageWrapper.GetCurrentAppId();

                if (Utils.IsLauncherApp())
                {
                    // A missing or non-numeric extra parses to 0, which keeps the stored app id.
                    int.TryParse(Intent.GetStringExtra("ApplicationId"), out int tempAppId);
                    if (tempAppId > 0)
                    {
                        _appId = tempAppId;
                    }

                    // When the notification targets a different app than the stored one, the code
                    // switches to it. It stores the new id and points the database file at that
                    // app's name; for id 57 the file becomes EventApp_56_57.sqlite. It then
                    // disposes the SQL, API and chat clients so the next getInstance calls open
                    // the new file, and hands the API client the new SQL client explicitly.
                    if (_appId > 0 && _appId != SecureStorageWrapper.GetCurrentAppId().Result)
                    {
                        LauncherApp.SwitchAppOnPushReceive(_appId.ToString(), MobileOS.Android);
                        SecureStorageWrapper.Set("AppId", _appId);
                        DBFactory.db_file = $"EventApp_56_{_appId}.sqlite";
                        RenleDexSQLClient.Dispose();
                        SQLClient.DisposeSQLClient(false);
                        APIClient.DisposeInstance();
                        ChatSQLClient.DisposeSQLClient(false);
                        APIClient.getInstance()._sqlClient = SQLClient.getInstance();
                        ChatSQLClient.getInstance();
                    }
                }

                // All later reads use keys built from _appId, so they must come after the possible
                // app switch above.
                _authToken = await SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, "AuthToken"));
                _eventId = await SecureStorageWrapper.GetEventId(_appId);
                _applicationInfo = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "");
                // For a push, the event id saved under PushInstanceId takes priority over the
                // stored current event.
                if (PushEvent == "Push")
                {
                    _pushEventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "PushInstanceId")).Result;
                    if (_pushEventId.IsValidString())
                    {
                        // int.TryParse writes 0 into _eventId when the stored value is not
                        // numeric, and a 0 skips the whole event block below.
                        int.TryParse(_pushEventId, out _eventId);
                    }
                }

                if (_eventId > 0)
                {
                    _currentEventItem = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
                    // The stored event is not in the local list, so the stored global id and code
                    // are reset. These writes are not awaited, and _eventId itself keeps its
                    // value.
                    if (_currentEventItem == null)
                    {
                        _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventId"), "0");
                        _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventCode"), string.Empty);
                    }

                    // With no branding theme, which includes a null event, the app colour profile
                    // is applied at event level and saved. Otherwise the code records whether the
                    // event skips the application code. For a push it then starts the automatic
                    // switch right away, before the views are set up.
                    if (_currentEventItem?.CustomBrandingTheme == null)
                    {
                        _currentEventItem = EventsAPI.GetInstance(Util.DBManagerParams).UpdateColorProfileAtEventLevel(_currentEventItem, _applicationInfo.colorProfile);
                        EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(_currentEventItem, "");
                    }
                    else
                    {
                        if (!_currentEventItem.RequiresApplicationCode)
                        {
                            // Static flag, so once set it stays set for every instance of this
                            // activity in the process.
                            hideCodeEvent = true;
                        }

                        if (PushEvent == "Push")
                        {
                            AutoChangeEvent();
                        }
                    }
                }
            }
            catch (Exception ex)
            { Console.WriteLine("Exception stackTrace1: " + ex.StackTrace); }

            // Order matters here. InitViews assigns every view field and ends by calling
            // BindViews, so SetButtonClicks must run after it to attach handlers to non-null
            // views.
            InitViews();
            SetButtonClicks();
        }

        /// <summary>
        /// Looks up the views and colours them from the current event's branding theme or the app
        /// colour profile. It then sets the screen background, creates the list adapter and hands
        /// over to BindViews.
        /// </summary>
        private void InitViews()
        {
            Header = FindViewById<TextView>(Resource.Id.Header);
            takingyouText = FindViewById<TextView>(Resource.Id.takingyouText);
            BackgroundImage = FindViewById<ImageView>(Resource.Id.backgroundImage);
            helpIcon = FindViewById<ImageView>(Resource.Id.helpIcon);
            SearchIcon = FindViewById<ImageView>(Resource.Id.searchIcon);
            EmptyListItemIcon = FindViewById<ImageView>(Resource.Id.emptyListItemIcon);
            EventCodeEdittext = FindViewById<EditText>(Resource.Id.event_code_edittext);
            EventListRecyclerView = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.eventListRecyclerView);
            CancelButton = FindViewById<Button>(Resource.Id.cancelButton);
            EventSearchButton = FindViewById<ConstraintLayout>(Resource.Id.eventSearchButton);
            parentConstraintLayout = FindViewById<ConstraintLayout>(Resource.Id.parentConstraintLayout);
            HelpLayout = FindViewById<ConstraintLayout>(Resource.Id.HelpLayout);
            CardView = FindViewById<ConstraintLayout>(Resource.Id.CardView);
            SwipeRefresher = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefresher);

            helpIcon.ContentDescription = Resources.GetString(Resource.String.Action_NeedAHand) + Resources.GetString(Resource.String.Action_Help_Text);
            DisplayMetrics displayMetrics = Resources.DisplayMetrics;

            // Rounded background for CancelButton. The corner radius and stroke widths are pixel
            // values as GradientDrawable takes them, and the shape replaces the button background
            // at the end of this method.
            GradientDrawable shape = new GradientDrawable();

            shape.SetShape(ShapeType.Rectangle);
            shape.SetCornerRadius(72);

            // Event colours are used only when there is a current event that has a theme. With a
            // current event but no theme, nothing in this block changes. The app profile is used
            // only when there is no current event.
            if (_eventId > 0)
            {
                if (_currentEventItem != null && _currentEventItem.CustomBrandingTheme != null)
                {
                    CancelButton.SetBackgroundColor(Android.Graphics.Color.ParseColor(_currentEventItem.CustomBrandingTheme.CTABackgroundColor));
                    shape.SetColor(Android.Graphics.Color.ParseColor(_currentEventItem.CustomBrandingTheme.CTABackgroundColor));
                    shape.SetStroke(5, Android.Graphics.Color.ParseColor(_currentEventItem.CustomBrandingTheme.CTABackgroundColor));
                    CancelButton.SetTextColor(Android.Graphics.Color.ParseColor(_currentEventItem.CustomBrandingTheme.CTAFontColor));
                    // Tablets get a thinner 3 px stroke instead of 5 px.
                    if (Util.IsTablet(this, displayMetrics))
                    {
                        shape.SetStroke(3, Android.Graphics.Color.ParseColor(_currentEventItem.CustomBrandingTheme.CTABackgroundColor));
                    }
                    // Contrast swap for the search button. On a light primary background, the
                    // button is tinted with the font colour and the icon with the background
                    // colour; on a dark one the roles reverse, so button and icon take opposite
                    // theme colours.
                    if (!Util.IsColorDark(Color.ParseColor(_currentEventItem.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
                        EventSearchButton.Background.SetTint(Color.ParseColor(_currentEventItem.CustomBrandingTheme.PrimaryFontColor));
                        SearchIcon.SetColorFilter(new PorterDuffColorFilter(Android.Graphics.Color.ParseColor(_currentEventItem.CustomBrandingTheme.PrimaryBackgroundColor), PorterDuff.Mode.SrcIn));
                    }
                    else
                    {
                        EventSearchButton.Background.SetTint(Color.ParseColor(_currentEventItem.CustomBrandingTheme.PrimaryBackgroundColor));
                        SearchIcon.SetColorFilter(new PorterDuffColorFilter(Android.Graphics.Color.ParseColor(_currentEventItem.CustomBrandingTheme.PrimaryFontColor), PorterDuff.Mode.SrcIn));
                    }
                }
            }
            else if (_applicationInfo != null)
            {
                // Same styling from the app colour profile, using the top-navigation colours in
                // place of the event's primary colours.
                CancelButton.SetBackgroundColor(Android.Graphics.Color.ParseColor(_applicationInfo.colorProfile.CTABackgroundColor));
                shape.SetColor(Android.Graphics.Color.ParseColor(_applicationInfo.colorProfile.CTABackgroundColor));
                shape.SetStroke(5, Android.Graphics.Color.ParseColor(_applicationInfo.colorProfile.CTABackgroundColor));
                CancelButton.SetTextColor(Android.Graphics.Color.ParseColor(_applicationInfo.colorProfile.CTAFontColor));
                if (Util.IsTablet(this, displayMetrics))
                {
                    shape.SetStroke(3, Android.Graphics.Color.ParseColor(_applicationInfo.colorProfile.CTABackgroundColor));
                }
                if (!Util.IsColorDark(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor)))
                {
                    EventSearchButton.Background.SetTint(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                    SearchIcon.SetColorFilter(new PorterDuffColorFilter(Android.Graphics.Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor), PorterDuff.Mode.SrcIn));
                }
                else
                {
                    EventSearchButton.Background.SetTint(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    SearchIcon.SetColorFilter(new PorterDuffColorFilter(Android.Graphics.Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor), PorterDuff.Mode.SrcIn));
                }
            }

            // A background image takes precedence over background colours. It forces a white help
            // icon and 80% white text so they stand out on the picture, and Glide loads the image
            // asynchronously into the view.
            if (_applicationInfo != null)
            {
                if (_applicationInfo.startBackgroundImageUri.IsValidString())
                {
                    BackgroundImage.Visibility = ViewStates.Visible;
                    helpIcon.SetColorFilter(new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcIn));
                    takingyouText.SetTextColor(Util.GetColorEx(this, Resource.Color.white80pc));
                    Header.SetTextColor(Util.GetColorEx(this, Resource.Color.white80pc));
                    Glide.With(this).Load(_applicationInfo.startBackgroundImageUri).Into(BackgroundImage);
                }
                else
                {
                    if (_applicationInfo.startBackgroundColor.IsValidString() && _applicationInfo.startForegroundColor.IsValidString())
                    {
                        // The colours are applied unless both are exactly "#000000". For example,
                        // a "#000000" background with "#FFFFFF" text is applied, while black on
                        // black is skipped. The status bar mode is refreshed in either case.
                        if (!_applicationInfo.startBackgroundColor.Equals("#000000") || !_applicationInfo.startForegroundColor.Equals("#000000"))
                        {
                            parentConstraintLayout.SetBackgroundColor(Color.ParseColor(_applicationInfo.startBackgroundColor));
                            Header.SetTextColor(Color.ParseColor(_applicationInfo.startForegroundColor));
                            takingyouText.SetTextColor(Color.ParseColor(_applicationInfo.startForegroundColor));
                            helpIcon.SetColorFilter(new PorterDuffColorFilter(Android.Graphics.Color.ParseColor(_applicationInfo.startForegroundColor), PorterDuff.Mode.SrcIn));
                        }
                    }
                    Util.StatusBarColorLightDarkMode(this);
                }
            }
            // The help icon is shown only in launcher builds. The app name read from the launcher
            // database is appended to the help popup text.
            if (Utils.IsLauncherApp())
            {
                helpIcon.Visibility = ViewStates.Visible;
                CurrentAppName = LauncherApp.GetMyAppInfoFromDB(_appId.ToString(), MobileOS.Android).Name;
            }

            CancelButton.Background = shape;
            // Vertical list with divider lines. The adapter receives its items later through
            // updateList in SetValuesFromDatabase, and either colour argument may be null.
            LinearLayoutManager mLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            EventListRecyclerView.SetLayoutManager(mLayoutManager);
            EventListRecyclerView.AddItemDecoration(new MyRecyclerViewItemDecoration(this, Resource.Drawable.divider_line));
            EventListingAdapter = new NewEventListingAdapter(_applicationInfo?.colorProfile, _currentEventItem?.CustomBrandingTheme);
            EventListingAdapter.ItemClick += EventListingAdapter_ItemClick;
            EventListRecyclerView.SetAdapter(EventListingAdapter);

            // Cancel returns to the current event, so it shows only when one exists; the
            // list-loading steps may hide or show it again.
            CancelButton.Visibility = _eventId > 0 ? ViewStates.Visible : ViewStates.Gone;
            BindViews();
        }

        /// <summary>
        /// Decides what the screen shows first. A pending deep link with no open access-code dialog
        /// starts the deep-link switch; otherwise SetValues loads the event list. When a deep link
        /// is pending but the dialog is open or the id is blank, neither path runs here.
        /// </summary>
        private void BindViews()
        {
            // AccessCodeDismiss is static, so this handler is removed again in OnDestroy.
            SwipeRefresher.Refresh += HandleRefresh;
            AccessCodeDismiss += AddEventActivity_AccessCodeDismiss;
            // The search button starts disabled; the TextChanged handler enables it once the code
            // field holds non-blank text.
            SubmitButtonEnable(false);
            if (Utils.FromFireBaseDeepLink)
            {
                if (!isAccessCodeOpen)
                {
                    if (!string.IsNullOrEmpty(Utils.FireBaseDeepLinkEventID?.Trim()))
                    {
                        // A non-numeric id leaves _deepLinkEventId at 0. The normal screen is
                        // hidden behind the "taking you" text while the switch runs.
                        int.TryParse(Utils.FireBaseDeepLinkEventID, out _deepLinkEventId);
                        CardView.Visibility = ViewStates.Gone;
                        Header.Visibility = ViewStates.Gone;
                        helpIcon.Visibility = ViewStates.Gone;
                        takingyouText.Visibility = ViewStates.Visible;
                        takingyouText.Text = Resources.GetString(Resource.String.taking_you_to_the_search_private_event);
                        CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.message_loading));

                        // Fetches the full event list from the API first, and only checks whether
                        // the result is null. AutoChangeEventWithDeepLink then reads the event
                        // from the local database. Exceptions are reported on the UI thread with a
                        // toast and a log entry.
                        _ = Task.Run(async () =>
                        {
                            try
                            {
                                List<AllEvents> result = await EventsAPI.GetInstance(Util.DBManagerParams).GetAllEvents(_authToken);
                                RunOnUiThread(() =>
                                {
                                    if (result != null)
                                    {
                                        AutoChangeEventWithDeepLink();
                                    }
                                    else
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        Toast.MakeText(this, "No event data found.", ToastLength.Short).Show();
                                    }
                                });
                            }
                            catch (Exception ex)
                            {
                                RunOnUiThread(() =>
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, "Something went wrong.", ToastLength.Short).Show();
                                    Android.Util.Log.Error("DeepLink", "Error: " + ex.Message);
                                });
                            }
                        });
                    }
                }
            }
            else
            {
                SetValues();
            }
        }

        PopupWindow popupWindow;

        /// <summary>
        /// Wires the code field, search button, help popup and cancel button. Every handler reads
        /// this activity's fields at the time it fires.
        /// </summary>
        private void SetButtonClicks()
        {
            // The keyboard's Search action goes through the same click path as the button, but
            // only for non-blank text; blank text shows a toast instead.
            EventCodeEdittext.EditorAction += (sender, e) =>
            {
                if (e.ActionId == ImeAction.Search)
                {
                    var text = EventCodeEdittext.Text.Trim();
                    if (text.IsValidString())
                    {
                        EventSearchButton.PerformClick();
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.err_enter_the_code), ToastLength.Short).Show();
                    }
                }
            };

            // Re-evaluated on every keystroke, so whitespace-only input keeps the search button
            // disabled.
            EventCodeEdittext.TextChanged += (sender, e) =>
            {
                SubmitButtonEnable(!string.IsNullOrEmpty(EventCodeEdittext.Text.Trim()));
            };

            EventSearchButton.Click += (sender, e) =>
            {
                SearchPrivateEventButtonClick();
            };

            // A new popup is built on every tap and the latest one is kept in popupWindow. It
            // opens as a drop-down under the icon, offset 100 px right and 10 px down.
            helpIcon.Click += (sender, e) =>
            { 
                View popupView = ((LayoutInflater)GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.NeedHelpPopup_layout, null);
              
                popupWindow = new PopupWindow(popupView, ActionBar.LayoutParams.WrapContent, ActionBar.LayoutParams.WrapContent, true);
                popupWindow.ShowAsDropDown(helpIcon,100, 10);

                popupWindow.OutsideTouchable = true;
                popupWindow.Focusable = true;
                TextView needSupport = popupView.FindViewById<TextView>(Resource.Id.NeedSupportText);
                ConstraintLayout backArrow = popupView.FindViewById<ConstraintLayout>(Resource.Id.HelpLayout);
                string helpText = GetString(Resource.String.Action_NeedAHand);
                needSupport.Text = helpText + " " +CurrentAppName;
                // The popup's HelpLayout resets the menu state, clears the deep-link flag and the
                // language override, and sends the shared broadcast. It then restarts at
                // WelcomeActivity with a cleared task, and FinishAffinity closes this activity and
                // those below it in the task.
                backArrow.Click += (s, args) =>
                {                   
                    try
                    {
                        popupWindow.Dismiss();
                        Utils.menuItemClick = MenuItemClickType.None;
                        Utils.FromFireBaseDeepLink = false;
                        Intent i = new Intent("com.renledexevent.killpip");
                        SendBroadcast(i);
                        BaseActivityHelper.runoncet1?.Stop();
                        LocaleHelper.changeLanguage(null);
                        Intent intent = new Intent(this, typeof(WelcomeActivity));
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask | ActivityFlags.NewTask);
                        StartActivity(intent);
                        OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
                        FinishAffinity();
                    }
                    catch (Exception ex) { Console.WriteLine("Exception stackTrace4: " + ex.StackTrace); }
                };
            };
            // Goes back to the current event without switching. It reloads the event from the
            // database and applies its language. When it is the same event, it copies the theme
            // kept from OnCreate onto the stored record, then opens the start page. The lookup
            // blocks the UI thread through .Result.
            CancelButton.Click += (sender, e) =>
            {
                AllEvents currentEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
                LocaleHelper.changeLanguage(currentEvent.LanguageCode);
                if (_eventId > 0 && _eventId == currentEvent.Id)
                {
                    currentEvent.CustomBrandingTheme = _currentEventItem.CustomBrandingTheme;
                    EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(currentEvent, "");
                }
                StartActivity(Util.NavigateStartPage(this, "", "", "", ""));
                OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
            };
        }

        /// <summary>
        /// Hides the keyboard and, when online, looks the typed code up through the events API on a
        /// background task, continuing in HandleEventByEventCodeResponse. Offline, a retry dialog
        /// calls back into HandleSearchPrivateEventButtonClick.
        /// </summary>
        private void SearchPrivateEventButtonClick()
        {
            try
            {
                // Read once, so the request and its continuation use the same trimmed code even if
                // the field changes in the meantime.
                string enteredCode = EventCodeEdittext.Text?.Trim();
                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                if (Networking.IsNetworkAvailable(this))
                {
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.message_loading)); 
                    // ContinueWith runs whether the lookup succeeded, failed or was cancelled; the
                    // handler deals with each outcome.
                    _ = Task.Run(async () => await EventsAPI.GetInstance(Util.DBManagerParams).GetEventByEventCode(_authToken, enteredCode, true).ContinueWith(HandleEventByEventCodeResponse(enteredCode)));
                }
                else
                {
                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.RetryButton), Resources.GetString(Resource.String.LogoutConfirmationCancelButton),
                          Resources.GetString(Resource.String.ConnectionOffline), HandleSearchPrivateEventButtonClick, false);
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace3: " + ex.StackTrace); }
        }

        /// <summary>
        /// Retry-dialog callback: isClick true repeats the search with whatever is now in the
        /// field, and false does nothing.
        /// </summary>
        public void HandleSearchPrivateEventButtonClick(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    SearchPrivateEventButtonClick();
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace: " + ex.StackTrace); }
        }

        /// <summary>
        /// The disabled state is shown by lowering the background alpha from 255 to 95, about 37%
        /// opacity.
        /// </summary>
        private void SubmitButtonEnable(bool isEnabled)
        {
            EventSearchButton.Enabled = isEnabled;
            EventSearchButton.Background.SetAlpha(isEnabled ? 255 : 95);
        }

        /// <summary>
        /// Returns the continuation for an event-code lookup, closing over the code that was sent.
        /// Its work always runs on the UI thread. Reading t2.Result rethrows a failed request as an
        /// exception, and the catch then only dismisses the loading dialog.
        /// </summary>
        private Action<Task<AllEvents>> HandleEventByEventCodeResponse(string enteredCode) => (Task<AllEvents> t2) =>
        {
            RunOnUiThread(() =>
            {
                try
                {
                    var eventInfo = t2.Result;
                    // A found event (Id > 0) is opened; a null or zero-id result shows the
                    // invalid-code message instead.
                    if (eventInfo != null && eventInfo.Id > 0)
                    {
                        // For the event that is already current, the branding theme from OnCreate
                        // is put on the freshly returned record before it is saved.
                        if (_eventId > 0 && _eventId == eventInfo.Id)
                        {
                            eventInfo.CustomBrandingTheme = _currentEventItem.CustomBrandingTheme;
                            EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(eventInfo, "");
                        }

                        CustomAndHudDialog.Shared.Dismiss();
                        // The code is remembered as the app's global code and in
                        // Utils.visitedEvents keyed by event id. The field text for visitedEvents
                        // is read before the field is cleared below, so this order must stay.
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), enteredCode);
                        if (Utils.visitedEvents.ContainsKey(eventInfo.Id))
                        {
                            Utils.visitedEvents[eventInfo.Id] = EventCodeEdittext.Text.Trim();
                        }
                        else
                        {
                            Utils.visitedEvents.Add(eventInfo.Id, EventCodeEdittext.Text.Trim());
                        }
                        EventCodeEdittext.Text = string.Empty;

                        // EventDetailActivity receives only the event id, in the EVENT_ID extra.
                        Intent intent = new Intent(this, typeof(EventDetailActivity));
                        intent.PutExtra("EVENT_ID", eventInfo.Id);
                        this.StartActivity(intent);
                        this.OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
                    }
                    else
                    {
                        CustomAndHudDialog.Shared.Dismiss();
                        DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.invalid_event_code), (_) =>
                        {
                            return;
                        }, false);
                    }
                }
                catch (Exception ex)
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    Console.WriteLine("Exception stackTrace2: " + ex.StackTrace);
                }
            });
        };

        /// <summary>
        /// Callback of the invalid-code dialog shown after a list click. With isClick true, it
        /// deletes the clicked event from the database and the list and refreshes the adapter. When
        /// that event was the current one, it also resets the stored id and code and hides Cancel.
        /// Afterwards _eventId is reread and the empty-state icon is toggled to match the list.
        /// </summary>
        private async void HandleIncorrectCode(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    EventSQLClient.GetInstance(Util.DBManagerParams).DeleteEvent(_selectedEventId);
                    var itemToRemove = listItems.FirstOrDefault(x => x.Id == _selectedEventId);
                    if (itemToRemove != null)
                    {
                        listItems.Remove(itemToRemove);
                    }
                    EventListingAdapter.NotifyDataSetChanged();

                    // Only the current event's stored id and code are reset; deleting another
                    // entry leaves the stored event as it was.
                    if (_eventId == _selectedEventId)
                    {
                        await SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventId"), "0");
                        await SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventCode"), string.Empty);
                        CancelButton.Visibility = ViewStates.Gone;
                    }

                    // Reread from storage so _eventId reflects the reset above before later list
                    // steps use it.
                    _eventId = SecureStorageWrapper.GetEventId(_appId).Result;

                    if (listItems?.Any() == true)
                    {
                        EmptyListItemIcon.Visibility = ViewStates.Gone;
                        EventListRecyclerView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        EventListRecyclerView.Visibility = ViewStates.Gone;
                        EmptyListItemIcon.Visibility = ViewStates.Visible;
                    }
                }
            }
            catch (Exception ex)
            { Console.WriteLine("Exception stackTrace6: " + ex.StackTrace); }
        }

        /// <summary>
        /// Switches the session to the stored or pushed event without user input. It sends the
        /// shared broadcast, shows loading, loads the event from the local database and passes its
        /// code and id to EventChangeInstance. Offline, the dialog is dismissed and Retry returns
        /// here through HandleAutoChangeEvent. An event not found locally throws inside the try,
        /// which only dismisses the dialog.
        /// </summary>
        public void AutoChangeEvent()
        {
            Intent i = new Intent("com.renledexevent.killpip");
            SendBroadcast(i);

            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.message_loading));

            try
            {
                AllEvents eventListItems = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;

                if (Networking.IsNetworkAvailable(this))
                {
                    EventChangeInstance(eventListItems.EventCode, eventListItems.Id);
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.RetryButton), Resources.GetString(Resource.String.LogoutConfirmationCancelButton),
                        Resources.GetString(Resource.String.ConnectionOffline), HandleAutoChangeEvent, false);
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Console.WriteLine("Exception stackTrace7: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Retry callback for AutoChangeEvent; false leaves the screen as it is.
        /// </summary>
        public void HandleAutoChangeEvent(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    AutoChangeEvent();
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace: " + ex.StackTrace); }
        }

        /// <summary>
        /// Pull-to-refresh. Clearing listItems first matters, because SetValuesFromDatabase reloads
        /// from the database only when the list is empty.
        /// </summary>
        private void HandleRefresh(object sender, EventArgs e)
        {
            CustomAndHudDialog.Shared.Show(this, "Please wait...");
            listItems.Clear();
            AddValuesToDatabase();
        }

        /// <summary>
        /// Shows the list. When listItems is empty it first reloads it on a background task, then
        /// on the UI thread sorts it, passes it to the adapter and decides Cancel's visibility.
        /// Cancel is hidden first and shown again only when the current event is in the list; if
        /// the event is not found there, the stored id and code are reset.
        /// </summary>
        public async void SetValuesFromDatabase()
        {
            try
            {
                await Task.Run(() =>
                {
                    if (listItems.Count <= 0)
                    {
                        listItems = EventSQLClient.GetInstance(Util.DBManagerParams).GetAllEvents(string.Empty).Result;
                    }
                    RunOnUiThread(() =>
                    {
                        CancelButton.Visibility = ViewStates.Gone;
                        if (listItems?.Any() == true)
                        {
                            EmptyListItemIcon.Visibility = ViewStates.Gone;
                            EventListRecyclerView.Visibility = ViewStates.Visible;

                            // The list scrolls to the top before the sorted list is swapped in, so
                            // a refresh starts at the first event.
                            EventListRecyclerView.ScrollToPosition(0);
                            listItems = SortEventList(listItems);
                            EventListingAdapter.updateList(listItems);
                            CustomAndHudDialog.Shared.Dismiss();
                            if (_eventId > 0)
                            {
                                AllEvents eventDetail = listItems.Where(x => x.Id == _eventId).FirstOrDefault();
                                if (eventDetail != null)
                                {
                                    // The current event is still listed, so the app colour profile
                                    // is applied to _currentEventItem and saved, and Cancel is
                                    // offered again.
                                    _currentEventItem = EventsAPI.GetInstance(Util.DBManagerParams).UpdateColorProfileAtEventLevel(_currentEventItem, _applicationInfo.colorProfile);
                                    EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(_currentEventItem, "");
                                    CancelButton.Visibility = ViewStates.Visible;
                                }
                                else
                                {
                                    _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventId"), "0");
                                    _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventCode"), string.Empty);
                                }
                            }
                        }
                        else
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            EventListRecyclerView.Visibility = ViewStates.Gone;
                            EmptyListItemIcon.Visibility = ViewStates.Visible;
                            CancelButton.Visibility = ViewStates.Gone;
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Console.WriteLine("Exception stackTrace8: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Dated events come first, latest start day first, comparing only the date part. Ties and
        /// undated events are then ordered by name ignoring case, with a null name treated as
        /// empty. For example, "zeta" and "Alpha" both starting tomorrow plus an undated "Beta"
        /// sort as Alpha, zeta, Beta.
        /// </summary>
        public List<AllEvents> SortEventList(List<AllEvents> listItems)
        {
            return listItems.OrderByDescending(e => e.StartDate.HasValue)
                .ThenByDescending(e => e.StartDate.HasValue ? e.StartDate.Value.Date : DateTime.MinValue)
                .ThenBy(e => e.Name ?? string.Empty, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Fetches all events from the API, then shows them through SetValuesFromDatabase, which
        /// reads the local database; the refresh spinner stays on for the request. On success, the
        /// current event's theme is copied onto its refreshed record, or the stored id and code are
        /// reset when the event is no longer known. A failed request offers Retry or Cancel through
        /// HandleService.
        /// </summary>
        public void AddValuesToDatabase()
        {
            SwipeRefresher.Refreshing = true;
            try
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    // The task is started without being awaited; everything after the request
                    // happens in the continuation on the UI thread.
                    Task.Run(async () => await EventsAPI.GetInstance(Util.DBManagerParams).GetAllEvents(_authToken).ContinueWith((Task<List<AllEvents>> t2) =>
                    {
                        RunOnUiThread(() =>
                        {
                            try
                            {
                                // IsCompletedSuccessfully is false for both faulted and cancelled
                                // requests, and both take the retry branch.
                                if (t2.IsCompletedSuccessfully)
                                {
                                    SwipeRefresher.Refreshing = false;
                                    if (_eventId > 0)
                                    {
                                        AllEvents currentEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
                                        if (currentEvent != null && currentEvent.Id > 0)
                                        {
                                            currentEvent.CustomBrandingTheme = _currentEventItem.CustomBrandingTheme;
                                            EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(currentEvent, "");
                                        }
                                        else
                                        {
                                            _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventId"), "0");
                                            _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventCode"), string.Empty);
                                        }
                                        // Reread so the list step below decides Cancel's
                                        // visibility from the possibly reset id.
                                        _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                                    }
                                    // On the refresh and first-load paths listItems is empty at
                                    // this point, so this call reloads the list from the database.
                                    SetValuesFromDatabase();
                                }
                                else
                                {
                                    SwipeRefresher.Refreshing = false;
                                    CustomAndHudDialog.Shared.Dismiss();
                                    // Retry refetches from the API; Cancel shows whatever the
                                    // local database holds.
                                    DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...",
                                        HandleService, false);
                                }
                            }
                            catch (Exception ex)
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                SwipeRefresher.Refreshing = false;
                                Console.WriteLine("Exception stackTrace9: " + ex.StackTrace);
                            }
                        });
                    }));
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    Toast.MakeText(this, Resources.GetString(Resource.String.message_network_failure), ToastLength.Short).Show();
                    SwipeRefresher.Refreshing = false;
                }

            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                SwipeRefresher.Refreshing = false;
                Console.WriteLine("Exception stackTrace10: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// First load: reads events from the local database in the background, then shows them
        /// directly when there are any, otherwise fetches them from the API. Whichever path follows
        /// dismisses the loading dialog shown here.
        /// </summary>
        public async void SetValues()
        {
            try
            {
                CustomAndHudDialog.Shared.Show(this, "Please wait...");

                await Task.Run(() =>
                {
                    listItems = EventSQLClient.GetInstance(Util.DBManagerParams).GetAllEvents(string.Empty).Result;
                    RunOnUiThread(() =>
                    {
                        if (listItems?.Any() == true)
                            SetValuesFromDatabase();
                        else
                            AddValuesToDatabase();
                    });
                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Console.WriteLine("Exception stackTrace11: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Callback of the failure dialog in AddValuesToDatabase: true refetches, false falls back
        /// to the local list.
        /// </summary>
        public void HandleService(bool isClick)
        {
            if (isClick)
            {
                AddValuesToDatabase();
            }
            else
            {
                SetValuesFromDatabase();
            }
        }

        /// <summary>
        /// e is the adapter position, which matches listItems because the adapter receives the same
        /// sorted list. Events that need an application code are revalidated online, using the code
        /// from the local database, before they open. Other events open EventDetailActivity
        /// directly. The keyboard is hidden and loading shown first.
        /// </summary>
        private async void EventListingAdapter_ItemClick(object sender, int e)
        {
            InputMethodManager imm = (InputMethodManager)
                            GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);

            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.message_loading));

            AllEvents itemClicked = listItems[e];
            _selectedEventId = itemClicked.Id;
            _eventCode = itemClicked.EventCode;

            if (itemClicked.RequiresApplicationCode)
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    // The code comes from the stored event rather than the list entry, and an
                    // event not found locally gives an empty code.
                    string newCodeEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_selectedEventId).Result?.EventCode ?? string.Empty;
                    try
                    {
                        await Task.Run(async () =>
                          {
                              // This continuation runs on a pool thread. The field clearing and
                              // navigation are posted with RunOnUiThread, and a failed or
                              // cancelled request is handled the same way as an invalid code.
                              await EventsAPI.GetInstance(Util.DBManagerParams).GetEventByEventCode(_authToken, newCodeEvent, true).ContinueWith((Task<AllEvents> response) =>
                                    {
                                        AllEvents eventInfo = response.IsCompletedSuccessfully ? response.Result : null;
                                        if (eventInfo != null && eventInfo.Id > 0)
                                        {
                                            if (_eventId > 0 && _eventId == eventInfo.Id)
                                            {
                                                eventInfo.CustomBrandingTheme = _currentEventItem.CustomBrandingTheme;
                                                EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(eventInfo, "");
                                            }
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // visitedEvents records the code field's current text
                                            // under the event id, not the value of newCodeEvent.
                                            if (Utils.visitedEvents.ContainsKey(eventInfo.Id))
                                            {
                                                Utils.visitedEvents[eventInfo.Id] = EventCodeEdittext.Text.Trim();
                                            }
                                            else
                                            {
                                                Utils.visitedEvents.Add(eventInfo.Id, EventCodeEdittext.Text.Trim());
                                            }
                                            RunOnUiThread(() =>
                                            {
                                                EventCodeEdittext.Text = string.Empty;

                                                Intent intent = new Intent(this, typeof(EventDetailActivity));
                                                intent.PutExtra("EVENT_ID", eventInfo.Id);
                                                this.StartActivity(intent);
                                                this.OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
                                            });
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // Dismissing the invalid-code message runs
                                            // HandleIncorrectCode, which removes this event from
                                            // the database and the list.
                                            DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.invalid_event_code), HandleIncorrectCode, false);
                                            RunOnUiThread(() =>
                                            {
                                                EventCodeEdittext.Text = string.Empty;
                                            });
                                        }
                                    });
                          });
                    }
                    catch (Exception ex)
                    {
                        CustomAndHudDialog.Shared.Dismiss();
                        Console.WriteLine("Exception stackTrace5: " + ex.StackTrace);
                    }
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    Toast.MakeText(this, Resources.GetString(Resource.String.check_network_connection), ToastLength.Short).Show();
                }

            }
            else
            {
                // No code is needed, so the event detail opens at once with the clicked id.
                CustomAndHudDialog.Shared.Dismiss();
                EventCodeEdittext.Text = string.Empty;

                Intent intent = new Intent(this, typeof(EventDetailActivity));
                intent.PutExtra("EVENT_ID", _selectedEventId);
                this.StartActivity(intent);
                this.OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
            }
        }

        /// <summary>
        /// Moves the session to another event. The app's chat credentials are removed first, then
        /// ChangeEvent runs on a background task. On success it stores the new token, the global
        /// event id and code and a refresh time. It then updates the event's theme, groups,
        /// language, check-in state, gamification and messaging token, and after the interests
        /// request it runs OpenPushTarget on the UI thread. API errors are mapped to messages.
        /// </summary>
        public void EventChangeInstance(string eventCode, int eventId)
        {
            SecureStorage.Remove(SecureStorageWrapper.GetFormattedKey(_appId, "ChatToken"));
            SecureStorage.Remove(SecureStorageWrapper.GetFormattedKey(_appId, "ChatTeamId"));
            RunOnUiThread(() =>
            {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.message_loading));
            });

            // ChangeEventInstance is the local function declared below; Task.Run keeps its network
            // calls off the UI thread.
            _ = Task.Run(async () => await ChangeEventInstance());

            async Task ChangeEventInstance()
            {
                try
                {
                    ChangeEventResponseModel login = await EventsAPI.GetInstance(Util.DBManagerParams)
                        .ChangeEvent(_authToken, eventId.ToString(), eventCode, DeviceType.android.ToString());

                    if (login != null)
                    {
                        if (login.Valid && string.IsNullOrEmpty(login.ErrorMessage))
                        {
                            //Event Analytics 
                            AnalyticsClient.Instance.TrackChangeEvent(eventId, _authToken, _appId);
                            // The tracking call above still uses the previous token; from here on,
                            // the new SessionIdentifier replaces it. An empty identifier skips all
                            // the storage and navigation steps below.
                            _authToken = login.SessionIdentifier;
                            if (!string.IsNullOrEmpty(_authToken))
                            {
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), _authToken);
                                if (Utils.IsLauncherApp())
                                {
                                    LauncherApp.UpdateMyAppAuthTokenInDB(Convert.ToString(_appId), _authToken, MobileOS.Android);
                                }
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), eventId.ToString());
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), eventCode ?? string.Empty);

                                DateTimeFormatInfo df = new CultureInfo("en-US").DateTimeFormat;
                                // Stored in the en-US "f" pattern, long date with short time, so
                                // the text has the same form whatever the device language.
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"), System.DateTime.Now.ToString("f", df));

                                AllEvents eventInfo = await EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId);
                                if (eventInfo != null)
                                {
                                    if (eventInfo?.CustomBrandingTheme == null)
                                    {
                                        eventInfo = EventsAPI.GetInstance(Util.DBManagerParams).UpdateColorProfileAtEventLevel(eventInfo, _applicationInfo.colorProfile);
                                        EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(eventInfo, "");
                                    }
                                    EventHelper.UpdateParticipantGroups(eventInfo);
                                    LocaleHelper.changeLanguage(eventInfo.LanguageCode);
                                    // Check-in state is stored per event, under a key built from
                                    // the app id and the event id.
                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(eventInfo.Id), "IsCheckIn"), Convert.ToString(eventInfo.IsCheckedIn));

                                    if (GamificationClass.Instance.GetIfGamificationEnabled(eventId))
                                    {
                                        await GamificationClass.Instance.HandleGamificationChanged(eventInfo.GamificationLastModifiedDate, _authToken, eventId);
                                    }

                                    if (eventInfo.EnableMessaging)
                                    {
                                        _ = Task.Run(async () => await SocialTokenHelper.FetchSocialTokenFromServer(_appId, _authToken, Util.DBManagerParams));
                                    }
                                }

                                // The continuation ignores the interests result and opens the
                                // notification target. ContinueWith runs it whether the request
                                // succeeded or failed.
                                await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetInterests(_authToken, eventId)
                                    .ContinueWith((Task<List<Interest>> a) => RunOnUiThread(OpenPushTarget));
                            }
                        }
                        else
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            if (!string.IsNullOrEmpty(login.ErrorMessage))
                            {
                                string apiErrorMsg = login.ErrorMessage;
                                var message = "";
                                // Known error codes map to localized messages, with a generic
                                // message for any other code. Auth_InvalidInstance also resets the
                                // stored global event id and code. The dialog appears only when
                                // ErrorMessage is non-empty.
                                switch (apiErrorMsg)
                                {
                                    case "Auth_InvalidAppCode":
                                        message = Resources.GetString(Resource.String.login_fail_invalid_account);
                                        break;
                                    case "Auth_InvalidCredentials":
                                        message = Resources.GetString(Resource.String.login_fail_wrong_email_or_password);
                                        break;
                                    case "Auth_InvalidInstance":
                                        message = Resources.GetString(Resource.String.login_fail_invalid_account);
                                        _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventId"), "0");
                                        _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventCode"), string.Empty);
                                        break;
                                    default:
                                        message = Resources.GetString(Resource.String.something_went_wrong);
                                        break;
                                }
                                DialogHelper.ShowSuccessMsg(this, "OK", message, (_) =>
                                {
                                    return;
                                }, false);
                            }
                        }
                    }
                    else
                    {
                        CustomAndHudDialog.Shared.Dismiss();
                    }
                }
                catch (Exception ex)
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    Console.WriteLine("Exception stackTrace12: " + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Opens what the notification pointed to, in priority order: a dialog notification, then a
        /// program reminder, then a chat channel. When none of these extras is set, it starts
        /// nothing.
        /// </summary>
        private void OpenPushTarget()
        {
            if (DialogueId.IsValidString())
            {
                CustomAndHudDialog.Shared.Dismiss();
                Intent intent = new Intent(this, typeof(DialogActivity));
                intent.PutExtra("ComeFrom", "Push");
                intent.PutExtra("NotificationId", DialogueId);
                intent.PutExtra("ApplicationId", _appId.ToString());
                StartActivity(intent);
                OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
            }
            else if (_programId > 0)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Intent intent = new Intent(this, typeof(ProgramListingActivity));
                // Marks the program as reached from a reminder through Utils.EnableMyProgram,
                // RemindersHelperClass and the extras. ClearTop removes any activities above an
                // existing ProgramListingActivity in the task.
                Utils.EnableMyProgram = true;
                intent.SetFlags(ActivityFlags.ClearTop);
                RemindersHelperClass.SetCameFromReminder(_programId, true);
                intent.PutExtra("IndexId", IndexId);
                intent.PutExtra("ProgramId", _programId);
                intent.PutExtra("ActivityType", "MyProgram");
                intent.PutExtra("Title", Title);
                intent.PutExtra("StartDate", StartDate);
                intent.PutExtra("CameFromReminder", "true");
                StartActivity(intent);
                OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
            }
            else if (channelId.IsValidString())
            {
                CustomAndHudDialog.Shared.Dismiss();
                Intent intent = new Intent(this, typeof(ChatWebActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                // The cast selects the byte overload of PutExtra for COME_FROM. NewTask with
                // ClearTask starts the chat screen in a task cleared of its previous activities.
                intent.PutExtra("COME_FROM", (sbyte)1);
                intent.PutExtra("ChannelId", channelId);
                intent.PutExtra("messageId", messageId);
                StartActivity(intent);
                OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
            }
        }

        /// <summary>
        /// Switches to the deep-link event. The local record supplies the code, kept in _eventCode,
        /// and ChangeEvent then runs in the background. Success with a local event applies theme,
        /// groups, language and check-in, swaps in the new token and continues in NavigateToEvent.
        /// Success without a local event falls back to the list. Auth_InvalidAppCode leads to an
        /// access-code attempt; other errors lead to a message and the list.
        /// </summary>
        public void AutoChangeEventWithDeepLink()
        {
            Intent i = new Intent("com.renledexevent.killpip");
            SendBroadcast(i);
            try
            {
                // Kept in EventListItems because NavigateToEvent later reads its group-selection
                // date.
                EventListItems = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_deepLinkEventId).Result;

                // Without a local record or code, _eventCode keeps whatever value it held before.
                if (EventListItems != null && EventListItems.EventCode != null)
                {
                    _eventCode = EventListItems.EventCode;
                }
                if (Networking.IsNetworkAvailable(this))
                {
                    _ = Task.Run(async () =>
                    {
                        ChangeEventResponseModel login = await EventsAPI.GetInstance(Util.DBManagerParams)
                                    .ChangeEvent(_authToken, _deepLinkEventId.ToString(), _eventCode, DeviceType.android.ToString());
                        // Reread after the call, blocking this background task through .Result.
                        AllEvents currentEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_deepLinkEventId).Result;
                        try
                        {
                            if (login != null)
                            {
                                if (login.Valid && string.IsNullOrEmpty(login.ErrorMessage))
                                {
                                    if (currentEvent != null)
                                    {
                                        if (currentEvent?.CustomBrandingTheme == null)
                                        {
                                            currentEvent = EventsAPI.GetInstance(Util.DBManagerParams).UpdateColorProfileAtEventLevel(currentEvent, _applicationInfo.colorProfile);
                                            EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(currentEvent, "");
                                        }

                                        EventHelper.UpdateParticipantGroups(currentEvent);

                                        LocaleHelper.changeLanguage(currentEvent.LanguageCode);
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(currentEvent.Id), "IsCheckIn"), Convert.ToString(currentEvent.IsCheckedIn));
                                        //Event Analytics 
                                        AnalyticsClient.Instance.TrackChangeEvent(_deepLinkEventId, _authToken, _appId);
                                        // The tracking call above used the old token; the new
                                        // session token replaces it in memory and in storage.
                                        _authToken = login.SessionIdentifier;
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), _authToken);
                                        RunOnUiThread(() =>
                                        {
                                            // No code is passed, so NavigateToEvent stores an
                                            // empty GlobalEventCode on this path.
                                            NavigateToEvent(_deepLinkEventId); // start event flow
                                        });
                                    }
                                    else
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            CardView.Visibility = ViewStates.Visible;
                                            Header.Visibility = ViewStates.Visible;
                                            helpIcon.Visibility = Utils.IsLauncherApp() ? ViewStates.Visible : ViewStates.Gone;
                                            takingyouText.Visibility = ViewStates.Gone;
                                            SetValuesFromDatabase();
                                        });
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(login.ErrorMessage))
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        string apiErrorMsg = login.ErrorMessage;
                                        if (apiErrorMsg.Equals("Auth_InvalidAppCode"))
                                        {
                                            // A code carried in the deep link is tried first; the
                                            // user is asked through the access-code fragment only
                                            // when there is none.
                                            if (!string.IsNullOrEmpty(Utils.FireBaseDeepLinkEventAccessCode))
                                            {
                                                _eventCode = Utils.FireBaseDeepLinkEventAccessCode;
                                                GetEventByEventCodeAndLogin();
                                            }
                                            else
                                            {
                                                RunOnUiThread(() =>
                                                {
                                                    // The handler is added each time the fragment is
                                                    // shown and removes itself after a non-empty code.
                                                    // The fragment gets the event delegates as they are
                                                    // at this moment, so later additions or removals on
                                                    // AccessCodeValue do not change the instance it
                                                    // holds.
                                                    AccessCodeValue += AddEventActivity_AccessCodeValue;
                                                    try
                                                    {
                                                        takingyouText.Visibility = ViewStates.Gone;
                                                        EventAccessCodeFragment fragment = new EventAccessCodeFragment(AccessCodeValue, AccessCodeDismiss, this);
                                                        fragment.Show(SupportFragmentManager, "accesscode");
                                                        SupportFragmentManager.BeginTransaction();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Console.WriteLine($"Exception message13: " + ex.Message);
                                                        Console.WriteLine($"Exception stacktrace13: " + ex.StackTrace);
                                                    }
                                                });
                                            }

                                        }
                                        else
                                        {
                                            // Any other error ends the deep-link flow. The flag is
                                            // cleared now, the stored deep link is cleared once
                                            // the message is dismissed, and then the normal screen
                                            // and list come back.
                                            Utils.FromFireBaseDeepLink = false;
                                            RunOnUiThread(() =>
                                            {
                                                DialogHelper.ShowSuccessMsg(this, "OK", Util.GetErrorMessage(this, apiErrorMsg), (_) =>
                                                {
                                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "FirebaseDeepLink"), string.Empty);
                                                    RunOnUiThread(() =>
                                                    {
                                                        CardView.Visibility = ViewStates.Visible;
                                                        Header.Visibility = ViewStates.Visible;
                                                        helpIcon.Visibility = Utils.IsLauncherApp() ? ViewStates.Visible : ViewStates.Gone;
                                                        takingyouText.Visibility = ViewStates.Gone;
                                                        SetValuesFromDatabase();
                                                    });
                                                }, false);
                                            });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                            }
                        }
                        catch (Exception ex)
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            Console.WriteLine("Exception stackTrace14: " + ex.StackTrace);
                        }
                    });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.RetryButton), Resources.GetString(Resource.String.LogoutConfirmationCancelButton),
                         Resources.GetString(Resource.String.ConnectionOffline), HandleAutoChangeEventWithDeepLink, false);
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Console.WriteLine("Exception stackTrace15: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Retry handler. It shows the loading dialog itself because AutoChangeEventWithDeepLink
        /// only ever dismisses it.
        /// </summary>
        public void HandleAutoChangeEventWithDeepLink(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.message_loading));
                    AutoChangeEventWithDeepLink();
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace: " + ex.StackTrace); }
        }

        /// <summary>
        /// Validates _eventCode, taken from the deep link or the access-code fragment, then logs
        /// into the deep-link event with it. As soon as the event is found, before the login result
        /// is checked, the code is recorded as the deep-link code, the global code, in
        /// visitedEvents and under a per-event key. A code that finds no event reopens the
        /// access-code fragment with an error toast, and each login error gets its own message and
        /// reset.
        /// </summary>
        private void GetEventByEventCodeAndLogin()
        {
            RunOnUiThread(() =>
            {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.message_loading));
            });

            try
            {
                if (Networking.IsNetworkAvailable(this))
                {
                    _ = Task.Run(async () =>
                      {
                          AllEvents eventInfo = await EventsAPI.GetInstance(Util.DBManagerParams).GetEventByEventCode(_authToken, _eventCode, true);

                          if (eventInfo != null && eventInfo.Id > 0)
                          {
                              // The change-event call uses _deepLinkEventId, while eventInfo.Id
                              // from the lookup keys the stored codes below.
                              ChangeEventResponseModel login = await EventsAPI.GetInstance(Util.DBManagerParams)
                                  .ChangeEvent(_authToken, _deepLinkEventId.ToString(), _eventCode, DeviceType.android.ToString());
                              try
                              {
                                  AllEvents currentEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_deepLinkEventId).Result;
                                  Utils.FireBaseDeepLinkEventAccessCode = _eventCode;
                                  AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), Utils.FireBaseDeepLinkEventAccessCode);
                                  if (Utils.visitedEvents.ContainsKey(eventInfo.Id))
                                  {
                                      Utils.visitedEvents[eventInfo.Id] = Utils.FireBaseDeepLinkEventAccessCode;
                                  }
                                  else
                                  {
                                      Utils.visitedEvents.Add(eventInfo.Id, Utils.FireBaseDeepLinkEventAccessCode);
                                  }
                                  AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, eventInfo.Id.ToString()), Utils.FireBaseDeepLinkEventAccessCode);
                                  if (login != null)
                                  {
                                      if (login.Valid && string.IsNullOrEmpty(login.ErrorMessage))
                                      {
                                          if (currentEvent != null)
                                          {
                                              if (currentEvent?.CustomBrandingTheme == null)
                                              {
                                                  currentEvent = EventsAPI.GetInstance(Util.DBManagerParams).UpdateColorProfileAtEventLevel(currentEvent, _applicationInfo.colorProfile);
                                                  EventSQLClient.GetInstance(Util.DBManagerParams).InsertOrReplaceRecordWithChildren(currentEvent, "");
                                              }
                                              LocaleHelper.changeLanguage(currentEvent.LanguageCode);
                                              AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(currentEvent.Id), "IsCheckIn"), Convert.ToString(currentEvent.IsCheckedIn));

                                              EventHelper.UpdateParticipantGroups(currentEvent);

                                              //Event Analytics 
                                              AnalyticsClient.Instance.TrackChangeEvent(_deepLinkEventId, _authToken, _appId);
                                              _authToken = login.SessionIdentifier;
                                              AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), _authToken);
                                              RunOnUiThread(() =>
                                              {
                                                  // This path passes the code, so it becomes the
                                                  // stored GlobalEventCode.
                                                  NavigateToEvent(_deepLinkEventId, _eventCode); // start event flow
                                              });
                                          }
                                          else
                                          {
                                              RunOnUiThread(() =>
                                              {
                                                  CustomAndHudDialog.Shared.Dismiss();
                                                  CardView.Visibility = ViewStates.Visible;
                                                  Header.Visibility = ViewStates.Visible;
                                                  helpIcon.Visibility = Utils.IsLauncherApp() ? ViewStates.Visible : ViewStates.Gone;
                                                  takingyouText.Visibility = ViewStates.Gone;
                                                  SetValuesFromDatabase();
                                              });
                                          }
                                      }
                                      else
                                      {
                                          if (!string.IsNullOrEmpty(login.ErrorMessage))
                                          {
                                              string apiErrorMsg = login.ErrorMessage;
                                              if (apiErrorMsg.Equals("Auth_InvalidAppCode"))
                                              {
                                                  // A rejected code reopens the fragment with a toast
                                                  // and re-adds the AccessCodeValue handler, which
                                                  // removed itself after the previous code.
                                                  RunOnUiThread(() =>
                                                  {
                                                      CustomAndHudDialog.Shared.Dismiss();
                                                      AccessCodeValue += AddEventActivity_AccessCodeValue;
                                                      try
                                                      {
                                                          takingyouText.Visibility = ViewStates.Gone;
                                                         
                                                          EventAccessCodeFragment fragment = new EventAccessCodeFragment(AccessCodeValue, AccessCodeDismiss, this);
                                                          fragment.Show(SupportFragmentManager, "accesscode");
                                                          SupportFragmentManager.BeginTransaction();
                                                          Toast.MakeText(this, Resources.GetString(Resource.String.err_enter_a_correct_code), ToastLength.Long).Show();
                                                      }
                                                      catch (Exception ex) { Console.WriteLine("Exception stackTrace16: " + ex.StackTrace); }
                                                  });
                                              }
                                              else if (apiErrorMsg.Equals("Auth_InvalidCredentials"))
                                              {
                                                  RunOnUiThread(() =>
                                                  {
                                                      CustomAndHudDialog.Shared.Dismiss();
                                                      DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.login_fail_wrong_email_or_password), (_) =>
                                                      {
                                                          return;
                                                      }, false);
                                                  });
                                              }
                                              else if (apiErrorMsg.Equals("Auth_InvalidInstance"))
                                              {
                                                  RunOnUiThread(() =>
                                                  {
                                                      CustomAndHudDialog.Shared.Dismiss();
                                                      DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.login_fail_invalid_account), (isClick) =>
                                                      {
                                                          _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventId"), "0");
                                                          _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventCode"), string.Empty);
                                                      }, false);
                                                  });
                                              }
                                              else if (apiErrorMsg.Equals("Participant_LimitReach"))
                                              {
                                                  // Both limit errors end the deep-link flow. The flag
                                                  // is cleared now; on dismissal the stored deep link
                                                  // and global event are reset and the list is shown.
                                                  CustomAndHudDialog.Shared.Dismiss();
                                                  Utils.FromFireBaseDeepLink = false;
                                                  DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.MaximumLimitTitle), Resources.GetString(Resource.String.MaximumLimitMessage), (isClick) =>
                                                  {
                                                      AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "FirebaseDeepLink"), string.Empty);
                                                      _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventId"), "0");
                                                      _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventCode"), string.Empty);
                                                      RunOnUiThread(() =>
                                                      {
                                                          CardView.Visibility = ViewStates.Visible;
                                                          Header.Visibility = ViewStates.Visible;
                                                          helpIcon.Visibility = Utils.IsLauncherApp() ? ViewStates.Visible : ViewStates.Gone;
                                                          takingyouText.Visibility = ViewStates.Gone;
                                                          SetValuesFromDatabase();
                                                      });
                                                  }, false);
                                              }
                                              else if (apiErrorMsg.Equals("Attendee_LimitReach_Application"))
                                              {
                                                  CustomAndHudDialog.Shared.Dismiss();
                                                  Utils.FromFireBaseDeepLink = false;
                                                  DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.MaximumLimitTitle), Resources.GetString(Resource.String.AppMaximumLimitMessage), (isClick) =>
                                                  {
                                                      AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "FirebaseDeepLink"), string.Empty);
                                                      _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventId"), "0");
                                                      _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventCode"), string.Empty);
                                                      RunOnUiThread(() =>
                                                      {
                                                          CardView.Visibility = ViewStates.Visible;
                                                          Header.Visibility = ViewStates.Visible;
                                                          helpIcon.Visibility = Utils.IsLauncherApp() ? ViewStates.Visible : ViewStates.Gone;
                                                          takingyouText.Visibility = ViewStates.Gone;
                                                          SetValuesFromDatabase();
                                                      });
                                                  }, false);
                                              }
                                              else if (apiErrorMsg.Equals("Auth_RequiredAppTicketCode"))
                                              {
                                                  CustomAndHudDialog.Shared.Dismiss();
                                                  DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.login_fail_invalid_account), (isClick) =>
                                                  {
                                                      _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventId"), "0");
                                                      _ = SecureStorageWrapper.SetAsync(SecureStorageWrapper.GetFormattedKey(_appId, "GlobalEventCode"), string.Empty);
                                                  }, false);
                                              }

                                              else if (apiErrorMsg.Equals("failed") || apiErrorMsg.Equals("retry"))
                                              {
                                                  // "failed", "retry" and any unrecognised code share
                                                  // the generic message; OK then goes through
                                                  // UnknownErrorHandle, which opens a new
                                                  // AddEventActivity.
                                                  CustomAndHudDialog.Shared.Dismiss();
                                                  DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.something_went_wrong), UnknownErrorHandle, false);
                                              }
                                              else
                                              {
                                                  CustomAndHudDialog.Shared.Dismiss();
                                                  DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.something_went_wrong), UnknownErrorHandle, false);
                                              }
                                          }
                                      }
                                  }
                                  else
                                  {
                                      CustomAndHudDialog.Shared.Dismiss();
                                  }
                              }
                              catch (Exception ex)
                              {
                                  CustomAndHudDialog.Shared.Dismiss();
                                  Console.WriteLine("Exception stackTrace17: " + ex.StackTrace);
                              }
                          }
                          else
                          {
                              // No event matches the code, so the access-code fragment is reopened
                              // with a correct-code toast.
                              RunOnUiThread(() =>
                              {
                                  CustomAndHudDialog.Shared.Dismiss();
                                  AccessCodeValue += AddEventActivity_AccessCodeValue;
                                  try
                                  {
                                      takingyouText.Visibility = ViewStates.Gone;
                                      EventAccessCodeFragment fragment = new EventAccessCodeFragment(AccessCodeValue, AccessCodeDismiss, this);
                                      fragment.Show(SupportFragmentManager, "accesscode");
                                      SupportFragmentManager.BeginTransaction();
                                      Toast.MakeText(this, Resources.GetString(Resource.String.err_enter_a_correct_code), ToastLength.Long).Show();
                                  }
                                  catch (Exception ex) { Console.WriteLine("Exception stackTrace18: " + ex.StackTrace); }
                              });
                          }
                      });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.RetryButton), Resources.GetString(Resource.String.LogoutConfirmationCancelButton),
                         Resources.GetString(Resource.String.ConnectionOffline), HandleGetEventByEventCodeAndLogin, false);
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Console.WriteLine("Exception stackTrace19: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Retry callback for GetEventByEventCodeAndLogin; false leaves the screen as it is.
        /// </summary>
        public void HandleGetEventByEventCodeAndLogin(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    GetEventByEventCodeAndLogin();
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception stackTrace: " + ex.StackTrace); }
        }

        /// <summary>
        /// Final step of a deep-link switch. It clears the app's chat credentials and stores the
        /// event id, code and refresh time, then in the background updates gamification and
        /// messaging and picks the next screen. GroupSelectionActivity replaces this activity when
        /// group selection is enabled and returns selections. Otherwise interests lead to
        /// InterestActivity, and no interests lead to the start page with the slider flag set.
        /// </summary>
        private void NavigateToEvent(int eventId, string eventCode = "")
        {
            SecureStorage.Remove(SecureStorageWrapper.GetFormattedKey(_appId, "ChatToken"));
            SecureStorage.Remove(SecureStorageWrapper.GetFormattedKey(_appId, "ChatTeamId"));
            takingyouText.Visibility = ViewStates.Visible;

            if (Utils.IsLauncherApp())
            {
                LauncherApp.UpdateMyAppAuthTokenInDB(Convert.ToString(_appId), _authToken, MobileOS.Android);
            }
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), eventId.ToString());
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), eventCode);

            DateTimeFormatInfo df = new CultureInfo("en-US").DateTimeFormat;
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"), System.DateTime.Now.ToString("f", df));

            _ = Task.Run(async () =>
            {
                try
                {
                    // An event not found locally makes the member reads below throw; the outer
                    // catch dismisses the dialog and logs it.
                    AllEvents currentEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;

                    if (GamificationClass.Instance.GetIfGamificationEnabled(eventId))
                    {
                        await GamificationClass.Instance.HandleGamificationChanged(currentEvent.GamificationLastModifiedDate, _authToken, eventId);
                    }
                    if (currentEvent.EnableMessaging)
                    {
                        _ = Task.Run(async () => await SocialTokenHelper.FetchSocialTokenFromServer(_appId, _authToken, Util.DBManagerParams));
                    }

                    bool isShowGroupSelection = false;
                    if (currentEvent.EnableGroupSelectionOnAppLevel)
                    {
                        // EventListItems is assigned only in AutoChangeEventWithDeepLink, so the
                        // date comes from that lookup, or is null if it never ran.
                        List<GroupSelections> groupSelections = await EventHelper.ManageGroupSelection(_appId, _authToken, eventId, EventListItems?.GroupSelectionLastModifiedDate);
                        if (groupSelections?.Any() == true)
                        {
                            isShowGroupSelection = true;
                            RunOnUiThread(() =>
                            {
                                StartActivity(typeof(GroupSelectionActivity));
                                Finish();
                            });
                        }
                    }

                    // Skipped after group selection, which has already finished this activity.
                    if (!isShowGroupSelection)
                    {
                        await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetInterests(_authToken, eventId)
                        .ContinueWith((Task<List<Interest>> response) => RunOnUiThread(() =>
                        {
                            try
                            {
                                List<Interest> interest = response.Result;
                                CustomAndHudDialog.Shared.Dismiss();
                                if (interest?.Any() == true)
                                {
                                    StartActivity(typeof(InterestActivity));
                                }
                                else
                                {
                                    Utils.showSlider = true;
                                    StartActivity(Util.NavigateStartPage(this, "AddEvent", string.Empty, string.Empty, string.Empty));
                                }
                                OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
                            }
                            catch (Exception ex)
                            {
                                takingyouText.Visibility = ViewStates.Gone;
                                CustomAndHudDialog.Shared.Dismiss();
                                Console.WriteLine("Exception stackTrace20: " + ex.StackTrace);
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    Console.WriteLine("Exception stackTrace21: " + ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Takes the code typed into the access-code fragment; a null or empty code leaves the
        /// handler subscribed and does nothing else. Removal uses a new delegate for the same
        /// method and target, which compares equal to the subscribed one.
        /// </summary>
        private void AddEventActivity_AccessCodeValue(string obj)
        {
            _eventCode = obj;
            if (obj != null && !string.IsNullOrEmpty(obj))
            {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.message_loading));
                GetEventByEventCodeAndLogin();
                AccessCodeValue -= new Action<string>(AddEventActivity_AccessCodeValue);
            }
        }

        /// <summary>
        /// Dismissing the fragment with true clears isAccessCodeOpen and restores the normal
        /// screen; the list is not reloaded here.
        /// </summary>
        private void AddEventActivity_AccessCodeDismiss(bool obj)
        {
            if (obj)
            {
                isAccessCodeOpen = false;
                CardView.Visibility = ViewStates.Visible;
                Header.Visibility = ViewStates.Visible;
                helpIcon.Visibility = Utils.IsLauncherApp() ? ViewStates.Visible : ViewStates.Gone;
                takingyouText.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// OK on the generic error opens a fresh AddEventActivity on top; this instance is not
        /// finished.
        /// </summary>
        public void UnknownErrorHandle(bool isClick)
        {
            if (isClick)
            {
                StartActivity(typeof(AddEventActivity));
                OverridePendingTransition(Resource.Animator.slide_enter_down, Resource.Animator.zoom_enter);
            }
        }

        /// <summary>
        /// Static, so the value is shared by every instance in the process and survives activity
        /// recreation. BindViews skips the deep-link switch while isAccessCodeOpen is true.
        /// </summary>
        public static bool isAccessCodeOpen = false;
        public static bool hideCodeEvent = false;
        public static bool isAnyEventJoined = false;

        /// <summary>
        /// Removing the handler from the static event stops it from keeping this destroyed activity
        /// reachable and from touching its views later.
        /// </summary>
        protected override void OnDestroy()
        {
            AccessCodeDismiss -= AddEventActivity_AccessCodeDismiss;
            base.OnDestroy();
        }

        /// <summary>
        /// LocaleHelper wraps the base context before the activity uses it, so resources load in
        /// the language last set through LocaleHelper.changeLanguage.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            Android.Content.Context context = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
        #endregion
    }
}
