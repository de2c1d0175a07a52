/*
 * Hosts the chat web page inside a drawer activity and answers the page's script through the
 * IChatNavigation and IChatInformation members. On create, the app, event, participant, token and
 * branding values come from intent extras when an app id is passed, and otherwise from secure
 * storage and the local databases. Then, on the main thread, it colors the status bar, builds the
 * embedded hybrid web view, reads the launch mode and channel extras, and opens the menu. The page
 * later asks for its page type, colors and credentials as JSON strings. File picker and permission
 * results are handed back through MyMauiWebChromeClient's static callback.
 */
using Android.Runtime;
using Newtonsoft.Json;
using System.Diagnostics;
using Ixvovik.Chat.CustomViews;
using Ixvovik.Core.Interfaces.Chat;
using RenleDex.Standard.Interface.Chat;
using LaunchMode = EventApp.Core.HelperClasses.LaunchMode;

namespace Ixvovik.Android.Modules.Chat.Views;

[Activity(Label = "", WindowSoftInputMode = SoftInput.AdjustResize, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
internal sealed class ChatWebActivity : EventApp.DrawerBaseActivity, IChatNavigation, IChatInformation
{
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // OnCreate does not wait for this call, so the content view is only set later, once
        // loading has finished.
        LoadAndSetupAsync();
    }

    private async void LoadAndSetupAsync()
    {
        _appId = Intent.GetIntExtra("_appId", 0);
        // A positive app id means the caller packed every value as extras. A missing extra reads
        // as 0 and falls back to the stored values.
        if (_appId > 0)
        {
            _eventId = Intent.GetIntExtra("_eventId", 0);
            participantId = Intent.GetIntExtra("participantId", 0);
            _participantGroups = Intent.GetStringExtra("participantGroups");
            _authToken = Intent.GetStringExtra("_authToken");
            _applicationInfo = EventApp.Util.GetObject<RenleDex.Standard.Model.ApplicationInformation>(Intent, "applicationInfo");
            _currentEventInfo = EventApp.Util.GetObject<RenleDex.Standard.Model.AllEvents>(Intent, "_currentEventInfo");
            _myParticipantInfo = EventApp.Util.GetObject<RenleDex.Standard.Model.Participant>(Intent, "_myParticipantInfo");
        }
        else
        {
            // Any failure in this chain is only logged, and the fields after the failing step keep
            // their defaults. The main-thread setup below still runs.
            try
            {
                _appId = await EventApp.Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId();
                _eventId = (await EventApp.Core.HelperClasses.SecureStorageWrapper.GetEventId(_appId));
                _authToken = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"));
                _applicationInfo = (await RenleDex.Standard.DB.RenleDexSQLClient.GetInstance(EventApp.Util.DBManagerParams).GetRecordById<RenleDex.Standard.Model.ApplicationInformation>(_appId));
                participantId = await EventApp.Core.HelperClasses.SecureStorageWrapper.GetParticipantId(_appId);
                // Order matters here: _authToken and participantId must be loaded before this
                // lookup, and _myParticipantInfo.Id is needed by the groups query below.
                _myParticipantInfo = await Task.Run(() =>  EventApp.Core.HelperClasses.EventHelper.GetMyParticipantInfo(_appId, _authToken, participantId));
                _currentEventInfo = await((RenleDex.Standard.DB.RenleDexSQLClient)RenleDex.Standard.DB.EventSQLClient.GetInstance(EventApp.Util.DBManagerParams)).GetRecordById<RenleDex.Standard.Model.AllEvents>(_eventId);
                eventCode = _currentEventInfo.EventCode;
                _participantGroups = await RenleDex.Standard.DB.ParticipantSQLClient.GetInstance(EventApp.Util.DBManagerParams).GetParticipantGroupsString(_eventId, _myParticipantInfo.Id);
                customBranding = _currentEventInfo.CustomBrandingTheme;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in GetValuesFromPrefsAsync: " + ex.Message);
            }
        }
        // Fills the event code and branding on the intent path, where the try block did not run.
        if(_currentEventInfo!=null)
        {
            eventCode = _currentEventInfo.EventCode;
            customBranding = _currentEventInfo.CustomBrandingTheme;
        }
        // GetPageType later reads the _launchMode, _entityId and _messageId values that are set in
        // these steps.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            EventApp.Util.StatusBarColor(this, customBranding, true);
            SetupHybridWebView();
            _launchMode = GetLaunchMode();
            ExtractIntents();
            Menu_Open();
        });
    }

    private EventApp.Core.HelperClasses.LaunchMode GetLaunchMode()
    {
        // COME_FROM is read as a byte, and a missing extra gives 0. Any value that LaunchMode does
        // not define falls back to Home.
        var comeFrom = Intent.GetByteExtra("COME_FROM", 0);
        if (Enum.IsDefined(typeof(EventApp.Core.HelperClasses.LaunchMode), (byte)comeFrom)) return (EventApp.Core.HelperClasses.LaunchMode)(byte)comeFrom;
        return EventApp.Core.HelperClasses.LaunchMode.Home;
    }
    /// <summary>
    /// Created in SetupHybridWebView. PerformBackAction calls into its page script.
    /// </summary>
    CustomHybridWebView _mauiView;
    private void SetupHybridWebView()
    {
        SetContentView(Resource.Layout.ChatLayout);

        var rootLayout = FindViewById<ConstraintLayout>(Resource.Id.ChatLayout);
        // Opening the chat clears the stored unread-message flag for this app and event.
        EventApp.Core.HelperClasses.SecureStorageWrapper.Set(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, _eventId, "UnreadMessage"), "false");
        // The loading dialog stays up until the page reports that it has finished through
        // OnFinishedLoading.
        EventApp.CustomAndHud.CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading));
        // The page is build/index.html. JSInvokeTarget is this activity, so the page's script
        // calls the public methods below.
        _mauiView = new(this)
        {
            HybridAssetRoot = "build",
            MainFile = "index.html",
            JSInvokeTarget=this
        };

        var mauiContext = EventApp.MyApp.GetMauiContext(this);
        // Turns the MAUI view into a native Android view, using this activity's MAUI context.
        var mauiViewHandler = Microsoft.Maui.Controls.EmbeddedExtensions.ToPlatformEmbedded(_mauiView, mauiContext);
        mauiViewHandler.SetBackgroundColor(global::Android.Graphics.Color.White);

        var layoutParams = new ConstraintLayout.LayoutParams(
           ConstraintLayout.LayoutParams.MatchParent,
           ConstraintLayout.LayoutParams.MatchParent);

        // MatchParent size plus constraints on all four edges to the parent make the web view fill
        // the layout.
        layoutParams.TopToTop = ConstraintLayout.LayoutParams.ParentId;
        layoutParams.BottomToBottom = ConstraintLayout.LayoutParams.ParentId;
        layoutParams.StartToStart = ConstraintLayout.LayoutParams.ParentId;
        layoutParams.EndToEnd = ConstraintLayout.LayoutParams.ParentId;
        // On API level 35 and later, 45dp of bottom padding is added. Example: at density 2.75, 45
        // × 2.75 + 0.5 = 124.25, which truncates to 124 px.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.VanillaIceCream)
        {
            var paddingDp = 45f; // Padding in DP units
            var density = Resources.DisplayMetrics.Density; // Get density for conversion
            int paddingPx = (int)(paddingDp * density + 0.5f); // Convert DP to pixel
            // Apply padding to the bottom of the root layout
            rootLayout.SetPadding(
                rootLayout.PaddingLeft,
                rootLayout.PaddingTop,
                rootLayout.PaddingRight,
                paddingPx // Set the padding for bottom
            );
        }
        rootLayout.AddView(mauiViewHandler, layoutParams);
    }

    private int GetNavigationBarHeight()
    {
        int navigationBarHeight = 0;
        int resourceId = Resources.GetIdentifier("navigation_bar_height", "dimen", "android");

        if (resourceId > 0)
        {
            navigationBarHeight = Resources.GetDimensionPixelSize(resourceId);
        }

        return navigationBarHeight;
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
    {
        // A single denial counts as refusal. An empty grantResults array counts as granted.
        bool grant = true;
        foreach (global::Android.Content.PM.Permission permission in grantResults)
        {
            if (permission == global::Android.Content.PM.Permission.Denied)
            {
                grant = false;
            }
        }
        if (!grant)
        {
            if (MyMauiWebChromeClient.file_path != null)
            {
                // The pending file chooser gets an empty array, and the callback is cleared so it
                // is answered only once. Settings open only when such a callback was pending.
                MyMauiWebChromeClient.file_path.OnReceiveValue((Java.Lang.Object)new global::Android.Net.Uri[0]);
                MyMauiWebChromeClient.file_path = null;
                EventApp.HelperClasses.SettingHelper.GotoSetting(this, base.GetString(Resource.String.permission_denied));
            }
        }
        else
        {
            // With every permission granted, the media selection dialog is shown.
            MyMauiWebChromeClient.ShowMediaSelectionDialog();
        }
    }

    /// <summary>
    /// Releasing the back key is treated as back navigation; other keys keep their default handling.
    /// </summary>
    public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
    {
        if (keyCode != Keycode.Back)
        {
            return base.OnKeyUp(keyCode, e);
        }
        // Returning true marks the key release as handled.
        base.OnBackPressed();
        return true;
    }

    /// <summary>
    /// Set from COME_FROM during setup. It decides which page GetPageType asks for and whether
    /// NavigationHandle finishes the activity.
    /// </summary>
    LaunchMode _launchMode;
    public string _entityId;
    public string _messageId;

    private void ExtractIntents()
    {
        // For Home the channel and message ids stay null, and GetPageType takes its list branch,
        // which does not read them.
        if (_launchMode != LaunchMode.Home)
        {
            _entityId = Intent.GetStringExtra("ChannelId");
            _messageId = Intent.GetStringExtra("messageId");
        }
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
        global::Android.Net.Uri[] results = null;
        // Only the file chooser's request code is handled here; other results are ignored.
        if (requestCode == MyMauiWebChromeClient.file_req_code)
        {
            // A cancelled picker answers the page with null.
            if (resultCode == Result.Canceled)
            {
                if (MyMauiWebChromeClient.file_path != null)
                {
                    MyMauiWebChromeClient.file_path.OnReceiveValue(null);
                }
                return;
            }
            if (resultCode == Result.Ok)
            {
                try
                {
                    // With no returned data or clip data this builds a one-element array holding
                    // the camera uri.
                    if (data == null || (data.Data == null && data.ClipData == null))
                    {
                        results = new global::Android.Net.Uri[] { MyMauiWebChromeClient.picUri };
                    }
                    else
                    {
                        var clipData = data.ClipData;
                        var stringData = data.DataString;

                        // Multiple selections arrive as ClipData and take precedence over a single
                        // DataString.
                        if (clipData != null)
                        {
                            var count = clipData.ItemCount;
                            results = new global::Android.Net.Uri[count];
                            for (var i = 0; i < count; i++)
                            {
                                results[i] = clipData.GetItemAt(i).Uri;
                            }
                        }
                        else if (!string.IsNullOrEmpty(stringData))
                        {
                            results = new global::Android.Net.Uri[] { global::Android.Net.Uri.Parse(stringData) };
                        }
                    }
                    // When nothing usable came back, the camera uri is used if one exists;
                    // otherwise null is passed to the page.
                    if (results == null && MyMauiWebChromeClient.picUri != null)
                    {
                        results = new global::Android.Net.Uri[] { MyMauiWebChromeClient.picUri };
                    }
                }
                catch (Exception ex)
                {
                    // A failure while reading the uris is only logged, and whatever results holds
                    // at that point is still delivered.
                    Console.WriteLine(ex);
                }

                if (MyMauiWebChromeClient.file_path == null)
                {
                    return;
                }
                // The callback is cleared after its one answer.
                MyMauiWebChromeClient.file_path.OnReceiveValue((Java.Lang.Object)results);
                MyMauiWebChromeClient.file_path = null;
            }
        }
    }

    /// <summary>
    /// Called by the page. The loading dialog is dismissed only when isFinished is true, but the
    /// drawer closes either way.
    /// </summary>
    public void OnFinishedLoading(bool isFinished)
    {
        if (isFinished)
        {
            EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
        }
        drawerLayout.CloseDrawers();
    }

    public void ToggleMenu()
    {
        // Clears the unread flag before opening the drawer, as SetupHybridWebView does on entry.
        EventApp.Core.HelperClasses.SecureStorageWrapper.Set(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, _eventId, "UnreadMessage"), "false");
        OpenDrawer();
    }

    public void SlidingGesture(bool enable)
    {
    }

    /// <summary>
    /// Records the receiver as the active chat participant for this app. It also empties
    /// _messageId, so a later GetPageType in Chat mode no longer forwards that push message id.
    /// </summary>
    public void PushHandle(string ReceiverUserId)
    {
        EventApp.Core.HelperClasses.SecureStorageWrapper.Set(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "CurrentlyActiveChatParticipantId"), ReceiverUserId);
        _messageId = "";
    }

    /// <summary>
    /// When enabled, the activity finishes in every launch mode except Chat, where it stays open.
    /// </summary>
    public void NavigationHandle(bool enable)
    {
        if (enable)
        {
            if (_launchMode != LaunchMode.Chat)
            {
                Finish();
            }
        }
    }

    public void PerformBackAction()
    {
        // The JS call is made on the UI thread, and its returned task is discarded.
        RunOnUiThread(() =>
        {
            _ = _mauiView.InvokeJsMethodAsync("PerformBackAction", new object[] { });
        });
    }

    public string GetPlatformType()
    {
        return "Mobile";
    }

    public string GetPageType()
    {
        RenleDex.Standard.Model.Chat.ChatPageNavigation? currentLaunchMode;
        // ProgramChat builds a channel hash id from the app id, the event id and the two entity
        // ids, with the smaller numeric id first. Example: app 3, event 9, participant 40 and
        // entity "12" give "3_9_12_40"; participant 5 with the same entity gives "3_9_5_12".
        if (_launchMode == LaunchMode.ProgramChat)
        {
            int programId = 0;
            // A null or non-numeric _entityId leaves programId at 0, so the entity id comes first
            // for any positive participant id.
            int.TryParse(_entityId, out programId);
            string channelHashId;
            if (_myParticipantInfo.Id > programId)
            {
                channelHashId = $"{_appId}_{_eventId}_{_entityId}_{_myParticipantInfo.Id}";
            }
            else
            {
                channelHashId = $"{_appId}_{_eventId}_{this._myParticipantInfo.Id}_{_entityId}";
            }
            // EntityId joins the app id and entity id with a hyphen, for example "3-12".
            currentLaunchMode = new RenleDex.Standard.Model.Chat.ChatPageNavigation
            {
                ChatPageType = RenleDex.Standard.Model.Chat.ChatPageType.Chat,
                EntityType = RenleDex.Standard.Model.Chat.ModuleType.Program,
                EntityId = $"{_appId}-{_entityId}",
                ChannelHashId = channelHashId,
                PushMessageId = string.Empty
            };
        }
        else if (_launchMode == LaunchMode.Topics)
        {
            // Topics passes the raw channel id as the entity id, or an empty string when none was
            // given.
            currentLaunchMode = new RenleDex.Standard.Model.Chat.ChatPageNavigation
            {
                ChatPageType = RenleDex.Standard.Model.Chat.ChatPageType.Chat,
                EntityType = RenleDex.Standard.Model.Chat.ModuleType.Topic,
                EntityId = _entityId ?? "",
                ChannelHashId = string.Empty,
                PushMessageId = string.Empty
            };
        }
        else if (_launchMode == LaunchMode.Chat)
        {
            // Chat mode also forwards the push message id, which PushHandle empties.
            currentLaunchMode = new RenleDex.Standard.Model.Chat.ChatPageNavigation
            {
                ChatPageType = RenleDex.Standard.Model.Chat.ChatPageType.Chat,
                EntityType = RenleDex.Standard.Model.Chat.ModuleType.Chat,
                EntityId = _entityId ?? "",
                PushMessageId = _messageId ?? "",
                ChannelHashId = string.Empty
            };
        }
        else if (_launchMode == LaunchMode.GroupChat)
        {
            // Group chat uses the fixed entity id "-1".
            currentLaunchMode = new RenleDex.Standard.Model.Chat.ChatPageNavigation
            {
                ChatPageType = RenleDex.Standard.Model.Chat.ChatPageType.Chat,
                EntityType = RenleDex.Standard.Model.Chat.ModuleType.GroupChat,
                EntityId = "-1",
                PushMessageId = String.Empty,
                ChannelHashId = string.Empty,
            };
        }
        else
        {
            // Every other launch mode opens the chat list, with EntityType left at its default. It
            // also resets the stored active participant to "-1".
            currentLaunchMode = new RenleDex.Standard.Model.Chat.ChatPageNavigation
            {
                ChatPageType = RenleDex.Standard.Model.Chat.ChatPageType.List,
                EntityId = "-1",
                ChannelHashId = string.Empty,
                PushMessageId = string.Empty
            };            
            EventApp.Core.HelperClasses.SecureStorageWrapper.Set(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "CurrentlyActiveChatParticipantId"), "-1");
        }
        // The navigation goes back to the page as a JSON string.
        return JsonConvert.SerializeObject(currentLaunchMode);
    }

    public void SendNewMessageUpdate(RenleDex.Standard.Model.Chat.ChannelDataModel channelData)
    {
        if (null != channelData)
        {
            // Only channels of type public_without_membership that have an entity id are recorded,
            // and that entity id must convert to an int to build the storage key.
            if (channelData.ChannelType == "public_without_membership" && RenleDex.Standard.HelperClasses.ExtensionHelper.IsValidString(channelData.EntityId))
            {
                // The update time is converted through its string form to UTC and stored under a
                // key built from the event id and entity id.
                DateTime recordDateTime = Convert.ToDateTime(channelData.LastChannelUpdatedAt.ToString()).ToUniversalTime();
                EventApp.Core.HelperClasses.SecureStorageWrapper.Set(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_eventId, Convert.ToInt32(channelData.EntityId), "lastMessageAtProgram"), recordDateTime.ToString());
            }
        }
        Console.WriteLine($"sdhsbdjds");
    }

    public string GetApplicationColors()
    {
        // Only the top bar and call-to-action colors of the event's branding are sent. This needs
        // the event and its branding theme to be loaded.
        RenleDex.Standard.Model.Chat.ApplicationColor applicationColor = new()
        {
            TopNavBackgroundColor = _currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor,
            TopNavForegroundColor = _currentEventInfo.CustomBrandingTheme.PrimaryFontColor,
            CtaBackgroundColor = _currentEventInfo.CustomBrandingTheme.CTABackgroundColor,
            CtaFontColor = _currentEventInfo.CustomBrandingTheme.CTAFontColor,
        };
        string colors = JsonConvert.SerializeObject(applicationColor);
        return colors;
    }

    public string GetClientCredential()
    {
        // Every path below completes tcs1 before it is read, so reading its Result does not block.
        // A false result marks a missing token.
        var tcs1 = new TaskCompletionSource<bool>();
        // The chat user id joins the app id and participant id with a hyphen, for example "3-40".
        string ChatUserId = $"{this._appId}-{this._myParticipantInfo.Id}";
        string ChatToken = null;
        string ChatTeamId = null;
        // The token state is fetched on a worker thread, and this call blocks until the fetch
        // completes.
        var result = Task.Run(async () => await Ixvovik.Core.HelperClasses.Chat.SocialTokenHelper.FetchSocialTokenState(_appId)).Result;
        // A state of Success or None fetches a new chat token from the API and caches its token
        // and team in secure storage. Any other state reuses the cached pair.
        if (result == RenleDex.Standard.ServiceLayer.SocialTokenState.Success || result == RenleDex.Standard.ServiceLayer.SocialTokenState.None)
        {
            RenleDex.Standard.Model.Chat.ChatToken? chatToken = Task.Run(async () => await (new RenleDex.Standard.Api.SocialAPI(EventApp.Util.DBManagerParams)).GetSocialToken(_authToken)).Result;
            if (chatToken.HasValue)
            {
                ChatToken = chatToken.Value.Token;
                ChatTeamId = chatToken.Value.Team;
                EventApp.Core.HelperClasses.SecureStorageWrapper.Set(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "ChatToken"), chatToken.Value.Token);
                EventApp.Core.HelperClasses.SecureStorageWrapper.Set(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "ChatTeamId"), chatToken.Value.Team);
                tcs1.SetResult(true);
            }
            else
            {
                // Without a token from the API, the method returns null to the page.
                tcs1.SetResult(false);
            }
        }
        else
        {
            ChatToken = EventApp.Core.HelperClasses.SecureStorageWrapper.Get(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "ChatToken")).Result;
            ChatTeamId = EventApp.Core.HelperClasses.SecureStorageWrapper.Get(EventApp.Core.HelperClasses.SecureStorageWrapper.GetFormattedKey(_appId, "ChatTeamId")).Result;
            tcs1.SetResult(true);
        }
        if (tcs1.Task.Result == false)
        {
            return null;
        }
        // EventName is always sent empty.
        RenleDex.Standard.Model.Chat.ClientCredential credentials = new()
        {
            UserId = ChatUserId,
            UserToken = ChatToken,
            TeamId = ChatTeamId,
            EventId = _eventId,
            EventName = string.Empty
        };
        string cred = JsonConvert.SerializeObject(credentials);
        return cred;
    }

    /// <summary>
    /// The page always gets a fixed font size of 100.
    /// </summary>
    public int GetFontSize()
    {
        return 100;
    }

    /// <summary>
    /// The language is always LocaleHelper's default.
    /// </summary>
    public string GetLanguage()
    {
        return EventApp.HelperClasses.LocaleHelper.Default_Lang;
    }
}
