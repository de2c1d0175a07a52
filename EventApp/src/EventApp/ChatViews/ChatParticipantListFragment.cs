/*
 * Shows the chat participant list inside a ChatActivity and switches between a set-up-profile
 * prompt, a connection status message, an empty-list message and the participant list. OnAttach
 * captures the host activity, OnCreate copies the activity's application and participant info and
 * loads the list from ChatParticipantListResource, and OnViewCreated binds the views, applies the
 * event's branding colors and renders the current state. The resource reports connection changes
 * and new messages through IChatParticipantListResource, and those callbacks move to the UI thread
 * before touching the list or views. Observers are registered in OnResume and removed in OnStop,
 * and a successful result from the profile setup activity marks the profile as created and
 * re-renders.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Ixvovik.Android;
using Ixvovik.Android.Adapter;
using Ixvovik.Android.Models.Chat;
using Ixvovik.Android.ServiceLayers.Chat;
using Ixvovik.Android.Shared;

namespace EventApp.ChatViews
{
    /// <summary>
    /// Receives chat callbacks from its own resource instance and activity results from the profile
    /// setup screen launched by this fragment.
    /// </summary>
    internal sealed class ChatParticipantListFragment : Fragment, IChatParticipantListResource, AndroidX.Activity.Result.IActivityResultCallback
    {
        #region ---------- Views Defined In File ---------
        private ConstraintLayout RelativeTopNav;
        private TextView TxtSliderIcon, TxtHeading, TxtEmptyList;
        private Button SetUpProfileButton;
        private TextView TxtConnectionStatus;
        private RecyclerView _recyclerView;
        private ChatParticipantListAdapter _adapter;
        #endregion

        #region ---------- Vars ---------
        private ChatActivity _activity;
        private Participant _myParticipantInfo;
        /// <summary>
        /// Used as the fragment tag when this fragment is added to a transaction.
        /// </summary>
        internal static readonly string TagName = typeof(ChatParticipantListFragment).Name;
        private ApplicationInformation _applicationInfo;
        /// <summary>
        /// The resource holds this fragment only through a WeakReference delegate, so the resource
        /// alone does not keep the fragment reachable.
        /// </summary>
        private readonly ChatParticipantListResource _chatParticipantListResource;
        /// <summary>
        /// Stays null until participant info exists. Adapter_ItemClick indexes it by adapter
        /// position, so it must stay in step with the list handed to the adapter.
        /// </summary>
        private List<ChatParticipantModel> _chatParticipants;
        private bool _isProfileCreated;
        private AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncher;
        #endregion

        #region ---------- Constructor ---------

        internal ChatParticipantListFragment()
        {
            _chatParticipantListResource = new ChatParticipantListResource() { @delegate = new WeakReference<IChatParticipantListResource>(this) };
        }
        #endregion

        #region ---------- Fragment LifeCycle Methods ---------

        /// <summary>
        /// _activity is set only when the host is a ChatActivity, and nearly every later method
        /// dereferences it, so any other host fails at OnCreate.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is ChatActivity chatActivity)
            {
                _activity = chatActivity;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Depends on _activity from OnAttach, and must run before the views are bound because
            // SetDataIntoViews reads the profile flag and the list it fills.
            InitDataFields();
            // AndroidX requires result launchers to be registered before the fragment is started,
            // which is why this happens in OnCreate and not on click.
            RegisterFragmentForCallback();
            RegisterBackPressCallback();
        }

        private void InitDataFields()
        {
            _applicationInfo = _activity._applicationInfo;
            _myParticipantInfo = _activity._myParticipantInfo;
            _isProfileCreated = IsProfileCreated();
            UpdateChatParticipantsLocalList();
        }

        private void RegisterFragmentForCallback()
        {
            _activityResultLauncher = RegisterForActivityResult(new AndroidX.Activity.Result.Contract.ActivityResultContracts.StartActivityForResult(), this);
        }

        private void RegisterBackPressCallback()
        {
            // The callback is bound to this fragment's lifecycle, so while the fragment is active
            // a back press toggles the sliding menu instead of leaving the screen.
            _activity.OnBackPressedDispatcher.AddCallback(this, new BackPressCallback(() => _activity.Toggle(), true));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.ChatParticipantListingLayout, null);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _activity.SlidingMenu.IsSlidingEnabled = true;
            SetupViews(view);
            SetColors();
            // Passing true forces a full adapter refresh on the first binding.
            SetDataIntoViews(true);
            AttachClicks();
            // Content descriptions copy the texts as they are now; later text changes, such as a
            // new status message, do not update them.
            TxtHeading.ContentDescription = TxtHeading.Text;
            TxtEmptyList.ContentDescription = TxtEmptyList.Text;
            SetUpProfileButton.ContentDescription = SetUpProfileButton.Text;
            TxtConnectionStatus.ContentDescription = TxtConnectionStatus.Text;
        }

        private void SetupViews(View view)
        {
            InitViews(view);
            TxtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            TxtSliderIcon.Text = "\uF0C9";
            _adapter = new ChatParticipantListAdapter();
            _recyclerView.SetAdapter(_adapter);
        }

        /// <summary>
        /// The int argument is the clicked adapter position. The message list replaces this
        /// fragment in frame_container and is put on the back stack, so Back returns to this list.
        /// </summary>
        private void Adapter_ItemClick(object sender, int e)
        {
            ChatParticipantModel model = _chatParticipants[e];
            Activity.SupportFragmentManager.BeginTransaction()
                .SetCustomAnimations(Resource.Animation.fragment_slide_right_enter, Resource.Animation.fragment_slide_right_exit, Resource.Animation.fragment_slide_left_enter, Resource.Animation.fragment_slide_left_exit)
                .Replace(Resource.Id.frame_container, new ChatMessageListFragment(model, false), ChatMessageListFragment.TagName)
                .AddToBackStack(null)
                .Commit();
        }

        private void InitViews(View view)
        {
            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.RelativeTopNav);
            TxtSliderIcon = view.FindViewById<TextView>(Resource.Id.txtSliderIcon);
            TxtHeading = view.FindViewById<TextView>(Resource.Id.txtHeading);
            TxtEmptyList = view.FindViewById<TextView>(Resource.Id.txtEmptyList);
            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            SetUpProfileButton = view.FindViewById<Button>(Resource.Id.setupProfilebutton);
            TxtConnectionStatus = view.FindViewById<TextView>(Resource.Id.connectionStatusTextView);
        }

        private void SetColors()
        {
            try
            {
                // Blocks on the async lookups: it resolves the event id for the current app id and
                // then loads that event from the local event list.
                int eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
                AllEvents currentEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
                if (currentEvent != null)
                {
                    SetUpProfileButton.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.CTAFontColor));
                    SetUpProfileButton.Background.SetTint(Color.ParseColor(currentEvent.CustomBrandingTheme.CTABackgroundColor));
                    // On a light primary background the two theme colors swap roles. For example,
                    // with a white background and a dark blue font color, the top bar and status
                    // bar turn dark blue and the icon and heading turn white.
                    if (!Util.IsColorDark(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryBackgroundColor)))
                    {
                        RelativeTopNav.SetBackgroundColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));
                        _activity.Window.SetStatusBarColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));
                        TxtSliderIcon.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryBackgroundColor));
                        TxtHeading.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryBackgroundColor));
                    }
                    else
                    {
                        RelativeTopNav.SetBackgroundColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryBackgroundColor));
                        _activity.Window.SetStatusBarColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryBackgroundColor));
                        TxtSliderIcon.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));
                        TxtHeading.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an unparsable color string or a missing theme, is only
                // printed, and the views keep their layout colors.
                ex.Print();
            }
        }

        /// <summary>
        /// Without a profile, only the setup prompt is shown. With a profile, UpdateViews chooses
        /// between the list, the empty message and the connection status.
        /// </summary>
        private void SetDataIntoViews(bool notifyAdapter = false)
        {
            if (!_isProfileCreated)
            {
                SetUpProfileButton.Visibility = ViewStates.Visible;
                TxtEmptyList.Text = Resources.GetString(Resource.String.SetUpAccountFirst);
                TxtEmptyList.Visibility = ViewStates.Visible;
                TxtConnectionStatus.Visibility = ViewStates.Gone;
                _recyclerView.Visibility = ViewStates.Invisible;
            }
            else
            {
                SetUpProfileButton.Visibility = ViewStates.Gone;
                UpdateViews(notifyAdapter);
            }
        }

        private void UpdateViews(bool notifyAdapter = false)
        {
            // The list is shown only once chat is initialized. Before that, the status line
            // reports whether initialization is still running or has failed.
            if (_chatParticipantListResource.IsInitialized)
            {
                TxtConnectionStatus.Visibility = ViewStates.Gone;
                if (_chatParticipants != null && _chatParticipants.Count > 0)
                {
                    TxtEmptyList.Visibility = ViewStates.Gone;
                    _recyclerView.Visibility = ViewStates.Visible;
                    // The adapter gets the current list every time, but it is told to redraw
                    // everything only when notifyAdapter is true.
                    _adapter.UpdateList(_chatParticipants);
                    if (notifyAdapter)
                    {
                        _adapter.NotifyDataSetChanged();
                    }
                }
                else
                {
                    TxtEmptyList.Text = Resources.GetString(Resource.String.NoActiveConversations);
                    TxtEmptyList.Visibility = ViewStates.Visible;
                    _recyclerView.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                TxtConnectionStatus.Visibility = ViewStates.Visible;
                TxtEmptyList.Visibility = ViewStates.Invisible;
                _recyclerView.Visibility = ViewStates.Invisible;

                if (_chatParticipantListResource.IsInitializing)
                {
                    TxtConnectionStatus.Text = "Initializing...";
                }
                else
                {
                    TxtConnectionStatus.Text = "Chat Initialization failed.";
                }
            }
        }

        private void AttachClicks()
        {
            TxtSliderIcon.Click += (sender, e) => _activity.Toggle();
            SetUpProfileButton.Click += SetUpProfileButtonClick;
            _adapter.ItemClick += Adapter_ItemClick;
        }

        private void SetUpProfileButtonClick(object sender, EventArgs e)
        {
            // The profile screen opens only when a network is available. Otherwise a short toast
            // is shown and nothing is launched.
            if (Networking.IsNetworkAvailable(_activity))
            {
                var intent = new Intent(_activity, typeof(ProfileListActivity));
                // These extras tell the profile list activity that it was opened from chat and
                // that it should handle back presses.
                intent.PutExtra("needbackpress", true);
                intent.PutExtra("fromChat", "Chat");
                _activityResultLauncher.Launch(intent);
            }
            else
            {
                Toast.MakeText(_activity, Resources.GetString(Resource.String.InterNetConnectioNotAvailable), ToastLength.Short).Show();
            }
        }

        private void UpdateChatParticipantsLocalList()
        {
            // With no participant info the previous list is kept, which is null on the first call,
            // so UpdateViews shows the no-conversations message.
            if (_myParticipantInfo == null)
            {
                return;
            }
            _chatParticipants = _chatParticipantListResource.GetChatParticipants(_myParticipantInfo.Id);
        }
        #endregion

        #region ---------- IChatParticipantListResource ---------
        public void OnConnectionChange(ChatConnectionStatus status)
        {
            // The resource may call from another thread, so all list and view work runs on the UI
            // thread.
            _activity.RunOnUiThread(() =>
            {
                // The list is reloaded only once initialized. Other states only update the status
                // views.
                if (status == ChatConnectionStatus.Initialized)
                {
                    UpdateChatParticipantsLocalList();
                }
                SetDataIntoViews(true);
            });
        }

        public void OnNewParticipantMessageReceived(ChatParticipantModel chatParticipantModel)
        {
            _activity.RunOnUiThread(() =>
            {
                // The new entry goes to the front without checking for an existing entry. Only the
                // adapter is notified, so the empty-message and list visibility are not recomputed
                // here.
                _chatParticipants ??= new List<ChatParticipantModel>();
                _chatParticipants.Insert(0, chatParticipantModel);
                _adapter.NotifyDataSetChanged();
            });
        }
        #endregion

        public override void OnResume()
        {
            base.OnResume();
            // Paired with UnregisterObservers in OnStop, so callbacks arrive only between resume
            // and stop.
            _chatParticipantListResource.RegisterObservers();
            _activity.SlidingMenu.Enabled = true;

            if (_chatParticipantListResource.IsComeFromAPNS)
            {
                // The restart runs off the UI thread, and the push flag is cleared only after it
                // finishes. A resume before then sees the flag still set and starts another
                // restart.
                Task.Run(async () =>
                {
                    await _chatParticipantListResource.RestartChatService();
                    _chatParticipantListResource.SetAPNSPUSH(false);
                });
            }
            else if (_chatParticipants != null && _chatParticipants.Count != 0)
            {
                // Re-sorts the list already held without fetching it again, then hands the sorted
                // list to the adapter.
                _chatParticipants = _chatParticipantListResource.SortParticipants(_chatParticipants);
                _adapter.UpdateList(_chatParticipants);
                _adapter.NotifyDataSetChanged();
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            _chatParticipantListResource.UnregisterObservers();
        }

        public void OnActivityResult(Java.Lang.Object result)
        {
            // Only an OK result counts as a created profile. Any other result code leaves the
            // setup prompt in place.
            if (result is AndroidX.Activity.Result.ActivityResult activityResult)
            {
                if (activityResult.ResultCode == (int)Android.App.Result.Ok)
                {
                    _isProfileCreated = true;
                    SetDataIntoViews(true);
                }
            }
        }

        /// <summary>
        /// Both names must be non-empty. For example, a participant with first name "Ana" and an
        /// empty last name still counts as having no profile.
        /// </summary>
        private bool IsProfileCreated()
        {
            if (_myParticipantInfo == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(_myParticipantInfo.FirstName) || string.IsNullOrEmpty(_myParticipantInfo.LastName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reloads the list and re-renders directly, without RunOnUiThread, so callers must already
        /// be on the UI thread.
        /// </summary>
        internal void OnMessageReveivedExternal()
        {
            UpdateChatParticipantsLocalList();
            SetDataIntoViews(true);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Releases the launcher registered in OnCreate so it no longer delivers results to
            // this fragment.
            _activityResultLauncher.Unregister();
        }
    }
}
