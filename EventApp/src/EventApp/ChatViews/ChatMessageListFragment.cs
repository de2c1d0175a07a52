/*
 * Shows one chat conversation with a single participant and lets the user send messages and block
 * or unblock that participant. OnAttach must capture the hosting ChatActivity first, because
 * OnCreate reads the session data (app info, own participant, auth token) from it and loads cached
 * messages into a flat list of date-header and message items. OnViewCreated then builds the views
 * and adapter, binds that list, applies the event's colours and wires the clicks. Sent messages
 * are appended locally, then posted to the server on a background task and saved to the DB only on
 * success. Incoming messages arrive through the IChatMessageResource callback, whose observers are
 * registered in OnResume and unregistered in OnStop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Ixvovik.Android.Adapter;
using Ixvovik.Android.Models.Chat;
using Ixvovik.Android.ServiceLayers.Chat;
using SlidingMenuSharp;
using Ixvovik.Android.Shared;

namespace EventApp.ChatViews {
    internal sealed class ChatMessageListFragment : AndroidX.Fragment.App.Fragment, IChatMessageResource, View.IOnLayoutChangeListener {
        /// <summary>
        /// Assigned only in OnAttach, and only when the host is a ChatActivity; OnCreate, the click
        /// handlers and the lifecycle overrides all read it.
        /// </summary>
        private ChatActivity _activity = null;
        private RecyclerView _recyclerView;
        private EditText _editText;
        private ChatMessageListAdapter _adapter;
        private ApplicationInformation _applicationInfo;
        private Participant _myParticipantInfo;
        private string _authToken;
        /// <summary>
        /// When true, back navigation and the slider icon finish the whole activity; otherwise they
        /// pop this fragment off the activity's back stack.
        /// </summary>
        private readonly bool _isSingleFragment;
        internal static readonly string TagName = nameof(ChatMessageListFragment);
        private readonly ChatParticipantModel _chatParticipantModel;
        private readonly ChatMessageResource _chatMessageResource;
        /// <summary>
        /// Backing list for the adapter, holding date headers and message bubbles in display order.
        /// Indexes here are adapter positions, so every append must be followed by a Notify call
        /// starting at the old Count.
        /// </summary>
        private List<ChatRecyclerViewModel>? _chatRecyclerViewModels;
        ConstraintLayout _relativeTopNav;
        private TextView txtSliderIcon;
        private TextView heading;
        private TextView txtViewSend;
        private TextView txtBlock;

        internal int ChatParticipantId { get => _chatParticipantModel.Id; }

        /// <summary>
        /// The resource keeps only a weak reference back to this fragment as its delegate, so its
        /// callbacks can reach OnMessageReceived without holding the fragment in memory.
        /// </summary>
        internal ChatMessageListFragment(ChatParticipantModel chatParticipantModel, bool isSingleFragment) {
            _isSingleFragment = isSingleFragment;
            _chatParticipantModel = chatParticipantModel;
            _chatMessageResource = new ChatMessageResource {
                @delegate = new WeakReference<IChatMessageResource>(this)
            };
        }

        /// <summary>
        /// Runs after OnAttach, so _activity is already set when InitDataFields and the back
        /// callback read it.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            InitDataFields();
            RegisterBackPressCallback();
        }

        private void RegisterBackPressCallback() {
            // Passing this as the lifecycle owner ties the callback to the fragment's lifecycle;
            // the true argument creates it enabled.
            _activity.OnBackPressedDispatcher.AddCallback(this, new BackPressCallback(() => {
                if (_isSingleFragment) {
                    _activity.Finish();
                } else {
                    _activity.SupportFragmentManager.PopBackStack();
                }
            }, true));
        }

        private void InitDataFields() {
            _applicationInfo = _activity._applicationInfo;
            _myParticipantInfo = _activity._myParticipantInfo;
            _authToken = _activity._authToken;

            // The conversation is looked up by the participant's id, the user's own participant id
            // and the participant's name, and the result is converted into header and message
            // items.
            var messagesForParticipantMap = _chatMessageResource.GetChatMessagesForParticipant(_chatParticipantModel.Id, _myParticipantInfo.Id, _chatParticipantModel.Name);
            _chatRecyclerViewModels = ChatMessageListAdapter.GetChatRecyclerViewModels(messagesForParticipantMap);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            return inflater.Inflate(Resource.Layout.ChatMessageViewLayout, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            SetupActivity();
            SetupViews(view);
            BindDataToViews();
            SetColors();
            AttachClicks();
        }

        /// <summary>
        /// Depends on SetupViews having created _adapter and found the views, which is why
        /// OnViewCreated calls it after SetupViews.
        /// </summary>
        private void BindDataToViews() {
            heading.Text = _chatParticipantModel.Name;

            _adapter.Update(_chatRecyclerViewModels);
            heading.ContentDescription = heading.Text;

            var blockStatus = _chatParticipantModel.Blocked ? ChatMessageViewBlockStatus.block : ChatMessageViewBlockStatus.unblock;
            SetBlockStatus(blockStatus);
        }

        private void AttachClicks() {
            txtSliderIcon.Click += TxtSliderIcon_Click;
            txtViewSend.Click += TxtViewSend_Click;
            txtBlock.Click += TxtBlock_Click;
        }

        /// <summary>
        /// The block state is toggled optimistically: local model, UI and DB change first, then the
        /// server is updated. A confirmation popup appears only when the server reports success; on
        /// failure or exception the local change stays and the button is simply re-enabled.
        /// </summary>
        private void TxtBlock_Click(object? sender, EventArgs e) {
            if (!EventApp.HelperClasses.Networking.IsNetworkAvailable(_activity)) {
                Toast.MakeText(Context, Resources.GetString(Resource.String.InternetNotAvailable), ToastLength.Short).Show();
                return;
            }

            _chatParticipantModel.Blocked = !_chatParticipantModel.Blocked;
            var blockStatus = _chatParticipantModel.Blocked ? ChatMessageViewBlockStatus.block : ChatMessageViewBlockStatus.unblock;
            SetBlockStatus(blockStatus);

            if (_chatParticipantModel.Blocked) {
                _chatMessageResource.MarkParticipantBlockInDB(_chatParticipantModel.Id);
            } else {
                _chatMessageResource.MarkParticipantUnBlockInDB(_chatParticipantModel.Id);
            }

            //* Update Server */
            txtBlock.Clickable = false;
            _ = Task.Run(async () => {
                try {
                    if (_chatParticipantModel.Blocked) {
                        // Blocked has already been flipped above, so this branch sends the new
                        // state, not the old one.
                        var isSuccess = (await _chatMessageResource.MarkParticipantBlockInServer(_authToken, ChatParticipantId)).Success;
                        if (isSuccess) {
                            _activity.RunOnUiThread(() => {
                                var message = Resources.GetString(Resource.String.UserBlockedFromChat);
                                ShowPopup(message);
                            });
                        }
                    } else {
                        var isSuccess = (await _chatMessageResource.MarkParticipantUnBlockInServer(_authToken, ChatParticipantId)).Success;
                        if (isSuccess) {
                            _activity.RunOnUiThread(() => {
                                var message = _activity.Resources.GetString(Resource.String.UserUnblockedFromChat);
                                ShowPopup(message);
                            });
                        }
                    }
                } catch (Exception exception) {
                    ExtensionHelper.Print(exception, false);
                } finally {
                    _activity.RunOnUiThread(() => {
                        txtBlock.Clickable = true;
                    });
                }
            });
        }

        /// <summary>
        /// Builds and shows a dialog, so it must run on the UI thread; both server callbacks reach
        /// it through RunOnUiThread. The OK handler is empty, so the button only closes the dialog.
        /// </summary>
        void ShowPopup(string message) {

            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(_activity, Resource.Style.AlertDialogTheme);

            alert.SetTitle(string.Empty);
            alert.SetMessage(message);

            alert.SetPositiveButton(Resource.String.OkMessage, (sender, args) => {

            });

            Dialog dialog = alert.Create();
            dialog.Window.SetLayout(-2, -2);
            dialog.Show();
        }

        /// <summary>
        /// Returns early, leaving the list unchanged, for blank input, no network, or an
        /// uninitialised message resource. Otherwise the message is shown at once, before the
        /// server has confirmed it.
        /// </summary>
        private void TxtViewSend_Click(object? sender, EventArgs e) {
            string enteredMessage = _editText.Text;
            if (string.IsNullOrWhiteSpace(enteredMessage)) {
                return;
            }

            if (!HelperClasses.Networking.IsNetworkAvailable(_activity)) {
                Toast.MakeText(Context, Resources.GetString(Resource.String.InternetNotAvailable), ToastLength.Short).Show();
                return;
            }

            if (!ChatMessageResource.IsInitialized)
                return;

            var chatMessageModel = _chatMessageResource.GetMessageModelItem(enteredMessage);
            var chatMessageRecyclerViewModel = ChatMessageListAdapter.GetChatMessageRecyclerViewModel(chatMessageModel);

            string headerString = ChatMessageResource.GetDateHeaderString(chatMessageModel.Timestamp);
            var chatDateRecyclerViewModel = ChatMessageListAdapter.GetChatRecyclerViewModel(headerString);

            if (_chatRecyclerViewModels == null) {
                _chatRecyclerViewModels = new List<ChatRecyclerViewModel>();
            }

            int startPosition = _chatRecyclerViewModels.Count;
            int itemCount = 0;
            // A date header is added only if no header with the same text exists yet. With an
            // empty list: header plus message are added at 0, itemCount is 2, so
            // NotifyItemRangeInserted(0, 2). With 5 items and today's header present: only the
            // message is added, so NotifyItemInserted(5).
            if (!_chatRecyclerViewModels.Exists(x => x.Type == ChatViewHolderType.Date && x.DateHeader == chatDateRecyclerViewModel.DateHeader)) {
                itemCount++;
                _chatRecyclerViewModels.Add(chatDateRecyclerViewModel);
            }
            itemCount++;
            _chatRecyclerViewModels.Add(chatMessageRecyclerViewModel);

            if (itemCount == 1) {
                _adapter.NotifyItemInserted(startPosition);
            } else {
                _adapter.NotifyItemRangeInserted(startPosition, itemCount);
            }

            _editText.Text = string.Empty;

            // Keeps the participant model's last-message text, time and formatted string in step
            // with what was just sent.
            _chatParticipantModel.LastMessage = enteredMessage;
            _chatParticipantModel.LastMessageDateTime = DateTime.Now;
            _chatParticipantModel.LastMessageDateTimeString = ChatParticipantListResource.GetLastMessageFormattedDateString(_chatParticipantModel.LastMessageDateTime);

            // Fire-and-forget send; the message is saved to the DB only when the server reports
            // success, and a failed send leaves the bubble in the list without any feedback.
            _ = Task.Run(async () => {
                var response = await _chatMessageResource.SendMessageToServer(_authToken, enteredMessage, _chatParticipantModel.Id);
                if (response.Success) {
                    _chatMessageResource.SaveMessageToDB(_myParticipantInfo.Id, _chatParticipantModel.Id, enteredMessage);
                }
            });


            ScrollToBottomIfPossible(true);
        }

        /// <summary>
        /// Scrolls to the last item; does nothing while the list is null or empty. The animated
        /// path is used after new messages, the instant one on resume.
        /// </summary>
        private void ScrollToBottomIfPossible(bool animation = false) {
            if (_chatRecyclerViewModels != null && _chatRecyclerViewModels.Count > 0) {
                int itemPosition = _chatRecyclerViewModels.Count - 1;
                if (animation) {
                    _recyclerView.SmoothScrollToPosition(itemPosition);
                } else {
                    _recyclerView.ScrollToPosition(itemPosition);
                }
            }
        }

        /// <summary>
        /// Same choice as the back-press callback: finish the activity when this is the only
        /// fragment, otherwise pop the back stack.
        /// </summary>
        private void TxtSliderIcon_Click(object? sender, EventArgs e) {
            if (_isSingleFragment) {
                _activity.Finish();
                return;
            }

            _activity.SupportFragmentManager.PopBackStack();
        }

        /// <summary>
        /// InitViews must run first, because the icon font and glyph text are set on the views it
        /// finds; the adapter is created empty here and filled later by BindDataToViews.
        /// </summary>
        private void SetupViews(View view) {
            InitViews(view);

            txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(Context), Android.Graphics.TypefaceStyle.Normal);
            txtSliderIcon.Text = "\uF104";

            txtBlock.SetTypeface(FontFactory.GetFontAwesome(Context), Android.Graphics.TypefaceStyle.Normal);

            txtViewSend.Text = "\uF1D8";
            txtViewSend.SetTypeface(FontFactory.GetFontAwesome(Context), Android.Graphics.TypefaceStyle.Normal);

            _adapter = new ChatMessageListAdapter();

            _recyclerView.SetAdapter(_adapter);
        }

        private void SetupActivity() {
            // Turns off the activity's sliding menu gestures while the conversation is open.
            _activity.SlidingMenu.IsSlidingEnabled = false;
        }

        private void InitViews(View view) {
            _relativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.RelativeTopNav);

            txtSliderIcon = view.FindViewById<TextView>(Resource.Id.txtSliderIcon);
            heading = view.FindViewById<TextView>(Resource.Id.txtHeading);
            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _editText = view.FindViewById<EditText>(Resource.Id.msgEditText);
            txtViewSend = view.FindViewById<TextView>(Resource.Id.sendTextView);
            txtBlock = view.FindViewById<TextView>(Resource.Id.txtBlock);

        }

        /// <summary>
        /// Blocks on the async secure-storage and DB lookups to find the current event, then picks
        /// contrasting colours. If the primary background colour is light, the top bar and status
        /// bar use the font colour and the text uses the background colour; otherwise the two are
        /// swapped. Nothing changes when no event is found.
        /// </summary>
        private void SetColors() {

            var currentAppId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;

            var eventId = EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(currentAppId).Result;

            var allEvents = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;

            if (allEvents != null) {

                if (!Util.IsColorDark(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryBackgroundColor))) {

                    _relativeTopNav.SetBackgroundColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryFontColor));
                    Activity.Window.SetStatusBarColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryFontColor));

                    txtSliderIcon.SetTextColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryBackgroundColor));

                    heading.SetTextColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryBackgroundColor));

                    txtBlock.SetTextColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryBackgroundColor));

                } else {

                    _relativeTopNav.SetBackgroundColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryBackgroundColor));
                    Activity.Window.SetStatusBarColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryBackgroundColor));

                    txtSliderIcon.SetTextColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryFontColor));

                    heading.SetTextColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryFontColor));

                    txtBlock.SetTextColor(Color.ParseColor(allEvents.CustomBrandingTheme.PrimaryFontColor));

                }
            }
        }

        /// <summary>
        /// Registers the layout listener and message observers, paired with their removal in
        /// OnStop, and clears the participant's unread flag because the conversation is now on
        /// screen.
        /// </summary>
        public override void OnResume() {
            base.OnResume();
            _recyclerView.AddOnLayoutChangeListener(this);
            _chatMessageResource.RegisterObservers();

            _chatParticipantModel.HasUnreadMessage = false;
            _activity.SlidingMenu.Enabled = false;

            ScrollToBottomIfPossible();
        }


        /// <summary>
        /// Stops live updates first, then records the participant's last message as read and
        /// refreshes the menu's message count.
        /// </summary>
        public override void OnStop() {
            base.OnStop();
            _chatMessageResource.UnregisterObservers();

            _chatMessageResource.ChangeLastMessageRead(ChatParticipantId);
            _chatMessageResource.UpdateMenuMessageCount();

            _recyclerView.RemoveOnLayoutChangeListener(this);
        }

        public override void OnAttach(Context context) {
            base.OnAttach(context);
            // The pattern check leaves _activity unset when the host is any other kind of context.
            if (context is ChatActivity chatActivity) {
                _activity = chatActivity;
            }
        }

        /// <summary>
        /// Blocking clears any draft and disables both input and send; unblocking re-enables them
        /// and restores the placeholder hint. The block icon and its accessibility label always
        /// show the action that is currently available.
        /// </summary>
        private void SetBlockStatus(ChatMessageViewBlockStatus status) {
            if (status == ChatMessageViewBlockStatus.unblock) {
                _editText.Enabled = true;
                _editText.Hint = Resources.GetString(Resource.String.TypeMessageHerePlaceholder);
                txtViewSend.Enabled = true;
                txtBlock.Text = "\uF05E";
                txtBlock.ContentDescription = Resources.GetString(Resource.String.blockparticipant_label);
            } else {
                _editText.Text = string.Empty;
                _editText.Enabled = false;
                _editText.Hint = Resources.GetString(Resource.String.SendNotAllowed);

                txtViewSend.Enabled = false;
                txtBlock.Text = "\uF13E";
                txtBlock.ContentDescription = Resources.GetString(Resource.String.unblockparticipant_label);
            }
        }

        #region IChatMessageResource Implementation -- Observers method
        /// <summary>
        /// Accepts only messages from this conversation's participant or from the user themself,
        /// and drops any whose key is already in the list, so a message that arrives twice is shown
        /// once. The filtering runs on the calling thread; building and inserting items is moved to
        /// the UI thread.
        /// </summary>
        public void OnMessageReceived(int fromPId, string message, DateTime timestamp, string key) {
            if (fromPId != _chatParticipantModel.Id && fromPId != _myParticipantInfo.Id) {
                return;
            }

            if (_chatRecyclerViewModels.Any(x => x.Key == key)) {
                return;//* No need to add, existed already */
            }

            _activity.RunOnUiThread(() => {
                bool isSent = fromPId == _myParticipantInfo.Id;
                // The incoming timestamp is converted to local time, and that local value drives
                // the bubble time, the date header and the participant's last-message time.
                var dateUtcValue = timestamp.ToLocalTime();

                var chatMessageRecyclerViewModel = ChatMessageListAdapter.GetChatMessageRecyclerViewModel("", isSent, key, message, ChatMessageResource.GetBubbleDateString(dateUtcValue));

                string headerString = ChatMessageResource.GetDateHeaderString(dateUtcValue);
                var chatDateRecyclerViewModel = ChatMessageListAdapter.GetChatRecyclerViewModel(headerString);

                if (_chatRecyclerViewModels == null) {
                    _chatRecyclerViewModels = new List<ChatRecyclerViewModel>();
                }

                int startPosition = _chatRecyclerViewModels.Count;
                int itemCount = 0;
                // Same header rule as in sending: a new day's header is added once, before the
                // first message of that day.
                if (!_chatRecyclerViewModels.Exists(x => x.Type == ChatViewHolderType.Date && x.DateHeader == chatDateRecyclerViewModel.DateHeader)) {
                    itemCount++;
                    _chatRecyclerViewModels.Add(chatDateRecyclerViewModel);
                }
                itemCount++;
                _chatRecyclerViewModels.Add(chatMessageRecyclerViewModel);

                // Always notifies as a range, whether 1 or 2 items were appended at startPosition.
                _adapter.NotifyItemRangeInserted(startPosition, itemCount);

                _chatParticipantModel.LastMessage = message;
                _chatParticipantModel.LastMessageDateTime = dateUtcValue;
                _chatParticipantModel.LastMessageDateTimeString = ChatParticipantListResource.GetLastMessageFormattedDateString(dateUtcValue);

                // Posted to the RecyclerView's queue with a 200 ms delay, so the scroll runs after
                // this insertion has been handled.
                _recyclerView.PostDelayed(() => ScrollToBottomIfPossible(true), 200);
            });
        }
        #endregion IChatMessageResource Implementation -- Observers method

        /// <summary>
        /// Reacts only when the list's bottom edge moves up, for example from 1800 to 1100, and
        /// then scrolls to the newest item after 100 ms so it stays in view.
        /// </summary>
        public void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom) {
            if (bottom < oldBottom) {
                _recyclerView.PostDelayed(() => ScrollToBottomIfPossible(true), 100);
            }
        }
    }
}
