/*
 * Shows the dialogue list for one event. OnCreate shows a wait dialog and loads the app, event and
 * participant context on a background task, either from intent extras or from stored values. Back
 * on the UI thread it may switch the launcher to another app's databases, records push state,
 * tracks the view and adds DialogueMainListingFragment. The public query methods turn notification
 * records into DialogueItemModel rows: top-level items, folder summaries, and the items of one
 * folder. GetFolderValuesFromDataBase fills FoldersDictionary and GetFolderItemsFromDataBase reads
 * it, so the first must run before the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using EventApp.CustomAndHud;
using EventApp.DialogueViews;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.LauncherLib;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using RenleDex.Standard.HelperClasses;
using Ixvovik.Android.HelperClasses;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;

namespace EventApp
{
    [Activity(Label = "",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class DialogActivity : DrawerBaseActivity
    {
        /// <summary>
        /// Receives the "ComeFrom" extra in OnCreate; the value "Push" marks a launch from a push
        /// notification.
        /// </summary>
        public string PushEvent = string.Empty;
        /// <summary>
        /// Receives the "NotificationId" extra as text and is converted to an int when the listing
        /// fragment is created.
        /// </summary>
        public string DialogueId = "";
        public string ResponseCode;
        public string NotificationId;
        public string NotificationType;
        public string GroupName;
        private FragmentContainerView? frameLayout;
        /// <summary>
        /// Any nonzero value makes GetTopLevelValuesFromDataBaseAsync return every record of the
        /// event instead of the top-level query.
        /// </summary>
        public int FilterSelectedIndex;
        public int SortSelectedIndex;
        /// <summary>
        /// Maps a folder name to its notifications. It stays null until GetFolderValuesFromDataBase
        /// has run, and it is replaced on each call.
        /// </summary>
        Dictionary<string, List<RenleDex.Standard.Model.Notification>>? FoldersDictionary;

        /// <summary>
        /// When set, Back in OnKeyUp goes straight to OnBackPressed instead of popping fragments.
        /// </summary>
        public bool fromLeftMenu;
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_dialog_single_container);

            // The wait dialog goes up before the background load starts, so the screen shows
            // progress while the intent or stored values are read.
            CustomAndHudDialog.Shared.Show(this, "Please wait...");
            // This uses customBranding as it stands before the load, which may replace it a few
            // lines later.
            Util.StatusBarColor(this, this.customBranding, true);

            // Intent reads and the stored-value load run off the UI thread, and every view change
            // is passed back through RunOnUiThread.
            Task.Run(async () =>
            {
                _appId = Intent.GetIntExtra("_appId", 0);

                // A missing "_appId" extra reads as 0, so the context is loaded from stored
                // values. A positive id, for example 12, takes every value from the intent
                // instead.
                if (_appId <= 0)
                {
                    await GetValuesFromPrefsAsync();
                }
                else
                {
                    _eventId = Intent.GetIntExtra("_eventId", 0);
                    participantId = Intent.GetIntExtra("participantId", 0);
                    _participantGroups = Intent.GetStringExtra("participantGroups");
                    _authToken = Intent.GetStringExtra("_authToken");
                    _applicationInfo = Util.GetObject<ApplicationInformation>(Intent, "applicationInfo");
                    _currentEventInfo = Util.GetObject<AllEvents>(Intent, nameof(_currentEventInfo));
                    _myParticipantInfo = Util.GetObject<Participant>(Intent, nameof(_myParticipantInfo));
                }

                // Event code and branding are only overwritten when an event was actually loaded.
                if (_currentEventInfo != null)
                {
                    eventCode = _currentEventInfo.EventCode;
                    customBranding = _currentEventInfo.CustomBrandingTheme;
                }

                RunOnUiThread(() =>
                {
                    try
                    {
                        if (EventApp.Core.Utils.IsLauncherApp())
                        {
                            int newAppId = _appId;
                            // This applies only to launcher builds. If the current app is 5 and
                            // the intent carries 12, the launcher switches to app 12, stores 12 as
                            // AppId and sets the database file name to "EventApp_56_12.sqlite".
                            if (newAppId > 0 && newAppId != SecureStorageWrapper.GetCurrentAppId().Result)
                            {
                                LauncherApp.SwitchAppOnPushReceive(newAppId.ToString(), MobileOS.Android);
                                SecureStorageWrapper.Set("AppId", newAppId);

                                // Dispose previous instance of sql client
                                EventApp.Core.HelperClasses.DBFactory.db_file = string.Format("EventApp_{0}_{1}.sqlite", 56, newAppId);
                                // The file name is set before the clients are disposed, so the
                                // instances recreated below open the new app's database.
                                RenleDexSQLClient.Dispose();
                                APIClient.DisposeInstance();
                                ChatSQLClient.DisposeSQLClient(false);
                                SQLClient.DisposeSQLClient(false);

                                // The fresh API client is given the newly created SQL client, and
                                // the chat client is recreated so later queries all use the
                                // switched database.
                                APIClient.getInstance()._sqlClient = SQLClient.getInstance();
                                ChatSQLClient.getInstance();
                            }
                        }

                        // GetStringExtra gives null for absent extras, so both fields can be null
                        // here.
                        DialogueId = Intent.GetStringExtra("NotificationId");
                        PushEvent = Intent.GetStringExtra("ComeFrom");

                        // IsValidString runs first, so Equals is only reached for a string that
                        // extension accepts.
                        if (PushEvent.IsValidString() && PushEvent.Equals("Push"))
                        {
                            // WE NEED THIS VALUE LATER TO SHOW DIALOGUE LIST OR APP SLIDEMENU
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "RefereshMenuOnPush"), Convert.ToString(true));
                            // Marks the app as started and broadcasts a ChatStartMessage through
                            // MessagingCenter to any subscribers.
                            ChatHelperDroid.isAppStarted = true;
                            Microsoft.Maui.Controls.MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
                        }
                        var culture = new System.Globalization.CultureInfo("en-US", true);
                        var format = culture.DateTimeFormat;

                        DateTime d = DateTime.Now;
                        var dateWithTime = Convert.ToDateTime(d.ToString("f", format), format);

                        frameLayout = FindViewById<FragmentContainerView>(Resource.Id.frameLayout);

                        // The analytics call is not awaited, so fragment setup does not wait for
                        // it. Its exceptions also do not reach the catch below.
                        Task.Run(async () =>
                        {
                            await EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackViewAppear("Dialogue", _eventId, _authToken, _appId);
                        });

                        // The fragment is added only on first creation, since a recreated activity
                        // gets it back from the fragment manager. Convert.ToInt32 turns a null id
                        // into 0 and "42" into 42. Non-numeric text throws, and the catch below
                        // shows that as a toast.
                        if (savedInstanceState == null)
                        {
                            SupportFragmentManager.BeginTransaction()
                                    .Add(Resource.Id.frameLayout, new DialogueMainListingFragment(PushEvent, Convert.ToInt32(DialogueId)))
                                    .Commit();
                        }

                        Menu_Open();
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the UI-thread setup is shown as a short toast with the
                        // exception message, and the activity stays open.
                        Android.Widget.Toast.MakeText(this, ex.Message, Android.Widget.ToastLength.Short).Show();
                    }
                });
            });
        }

        protected override void OnSaveInstanceState(Bundle? outState)
        {
            // Nothing extra is saved. The non-null bundle on recreation is still what stops
            // OnCreate from adding the listing fragment twice.
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Builds the top-level dialogue rows for the current event. The list is created up front
        /// and never replaced, so the result is an empty list, not null, when there are no records
        /// or an error occurs.
        /// </summary>
        public async Task<List<EventApp.Models.DialogueItemModel>?> GetTopLevelValuesFromDataBaseAsync()
        {
            var DialogueTopLevelList = new List<EventApp.Models.DialogueItemModel>();
            var DialogueItems = new List<RenleDex.Standard.Model.Notification>();

            try
            {
                // The query runs on the thread pool, so the blocking Result call holds a pool
                // thread, not the UI thread.
                DialogueItems = await Task.Run(() =>
                {
                    if (FilterSelectedIndex != 0)
                    {
                        return DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecords<RenleDex.Standard.Model.Notification>(x => x.eventId == _eventId).Result;
                    }
                    return DialogueSQLClient.GetInstance(Util.DBManagerParams).GetDialogueTopLevelItemList(_eventId);
                });

                if (DialogueItems?.Any() == true)
                {
                    // Only records with ParentQuestionnaireId 0 become rows. Their children are
                    // counted against the whole fetched list.
                    DialogueItems
                    .Where(x => x.ParentQuestionnaireId == 0)
                    .ToList()
                    .ForEach((item) =>
                    {
                        // A missing publish date falls back to the property type's default value.
                        var DialogueItemObject = new DialogueItemModel
                        {
                            DialogueItemId = item.Id,
                            Title = item.Title,
                            DialogueType = item.NotificationType,
                            IsAnswered = item.IsAnswered,
                            SubItemsCount = GetSubItemsCount(DialogueItems, item.NotificationType, item.Id),
                            ItemFolderName = item.Group,
                            IsRead = item.IsRead,
                            PublishedUTCDate = item.PublishedUTCDate ?? default,
                            Code = item.Code,
                            ImageUrl = item.ImageUrl,
                            ThumbnailUrl = item.ThumbnailUrl,
                            Description = item.Description,
                            EnableClientShowResults = item.EnableClientShowResults,
                            EnableResponseAnonymously = item.EnableResponseAnonymously,
                            IsRespondOnlyOnce = item.IsRespondOnlyOnce,
                            IsAllowNoResponse = item.IsAllowNoResponse,
                            ParentQuestionnaireId = item.ParentQuestionnaireId,
                            ShowCorrectFeedbackToClients = item.ShowCorrectFeedbackToClients,
                            NotificationCorrectOption = item.NotificationCorrectOption,
                            UserEnteredText = item.TextAnswer,
                            IsItemInsideFolder = false,
                            NotificationLinkedItems = item.NotificationLinkedItems
                        };

                        // Relative time and spoken text are filled only for items that have a
                        // publish date.
                        if (item.PublishedUTCDate.HasValue)
                        {
                            (DialogueItemObject.PublishedTime, DialogueItemObject.SpeakableText) = DialogHelper.DiffDateTime(this, item.PublishedUTCDate.Value);
                        }
                        DialogueTopLevelList.Add(DialogueItemObject);
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console, and any rows built before the failure
                // are still returned.
                Console.WriteLine("Error in GetTopLevelValuesFromDataBaseAsync: " + ex.Message);
            }
            return DialogueTopLevelList;
        }

        /// <summary>
        /// Builds the same folder summaries as GetFolderValuesFromDataBase on a pool thread. It
        /// does not store FoldersDictionary, so GetFolderItemsFromDataBase cannot use its result.
        /// Any exception yields an empty list.
        /// </summary>
        public async Task<List<DialogueItemModel>?> LoadDialogueFoldersAsync()
        {
            try
            {
                var res = await Task.Run(() =>
                {
                    var dialogueFolderList = new List<DialogueItemModel>();
                    var folders = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetDialogueFolders(_eventId);
                    if (folders?.Any() == true)
                    {
                        // Folder names are sorted with the default string comparer, so rows appear
                        // alphabetically.
                        foreach (var folderName in folders.Keys.OrderBy(x => x).ToList())
                        {
                            // Folders whose records are all child items produce no row.
                            var folderGroupItem = folders[folderName].Where(x => x.ParentQuestionnaireId == 0).ToList();
                            if (folderGroupItem.Any())
                            {
                                // The id is the folder name's hash code and the count covers
                                // top-level items only. IsRead is true only when every item is
                                // read; for example, 3 items with 2 read gives false.
                                var folderItemObject = new DialogueItemModel
                                {
                                    DialogueItemId = folderName.GetHashCode(),
                                    Title = folderName,
                                    SubItemsCount = folderGroupItem.Count,
                                    DialogueType = nameof(DialoguesItemType.ItemFolder),
                                    IsRead = folderGroupItem.TrueForAll(x => x.IsRead),
                                };

                                // In a descending sort, null dates come after every real date. The
                                // folder therefore takes the newest published date when at least
                                // one item has one.
                                var notification = folderGroupItem.OrderByDescending(x => x.PublishedUTCDate).FirstOrDefault();
                                if (notification?.PublishedUTCDate != null)
                                {
                                    (folderItemObject.PublishedTime, folderItemObject.SpeakableText) = DialogHelper.DiffDateTime(this, notification.PublishedUTCDate.Value);
                                    folderItemObject.PublishedUTCDate = notification.PublishedUTCDate.Value;
                                }
                                dialogueFolderList.Add(folderItemObject);
                            }
                        }
                    }
                    return dialogueFolderList;
                });
                return res;
            }
            catch (Exception)
            {
                return new List<DialogueItemModel>();
            }
        }

        /// <summary>
        /// A synchronous version of the folder summary that runs on the caller's thread. It also
        /// caches the folder map that GetFolderItemsFromDataBase needs.
        /// </summary>
        public List<DialogueItemModel>? GetFolderValuesFromDataBase()
        {
            var DialogueFolderList = new List<DialogueItemModel>();
            FoldersDictionary = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetDialogueFolders(_eventId);
            if (FoldersDictionary?.Any() == true)
            {
                FoldersDictionary.Keys.OrderBy(x => x).ToList().ForEach((GroupName) =>
                {
                    var FolderGroupItem = FoldersDictionary[GroupName].Where(x => x.ParentQuestionnaireId == 0).ToList();
                    if (FolderGroupItem.Any())
                    {
                        var FolderItemObject = new DialogueItemModel
                        {
                            DialogueItemId = GroupName.GetHashCode(),
                            Title = GroupName,
                            SubItemsCount = FolderGroupItem.Count,
                            DialogueType = nameof(DialoguesItemType.ItemFolder),
                            IsRead = FolderGroupItem.TrueForAll(x => x.IsRead),
                        };

                        // The newest dated item sets the folder's relative time and publish date.
                        var notification = FolderGroupItem.OrderByDescending(x => x.PublishedUTCDate).FirstOrDefault();
                        if (notification.PublishedUTCDate != null)
                        {
                            (FolderItemObject.PublishedTime, FolderItemObject.SpeakableText) = DialogHelper.DiffDateTime(this, notification.PublishedUTCDate.Value);
                            FolderItemObject.PublishedUTCDate = notification.PublishedUTCDate.Value;
                        }
                        DialogueFolderList.Add(FolderItemObject);
                    }
                });
            }
            return DialogueFolderList;
        }

        /// <summary>
        /// Returns the rows of the folder named by Utils.FolderName, taken from the cached map. The
        /// indexer throws when no folder has that name.
        /// </summary>
        public List<DialogueItemModel>? GetFolderItemsFromDataBase()
        {
            var FolderItemsList = new List<DialogueItemModel>();
            var FolderGroupItem = FoldersDictionary[EventApp.Core.Utils.FolderName];
            if (FolderGroupItem?.Any() == true)
            {
                // Records keep their stored order and only top-level ones become rows. Sub-item
                // counts use this folder's list, and every row is flagged as inside a folder.
                FolderGroupItem.ForEach((item) =>
                {
                    if (item.ParentQuestionnaireId == 0)
                    {
                        var FolderItemObject = new DialogueItemModel
                        {
                            DialogueItemId = item.Id,
                            Title = item.Title,
                            DialogueType = item.NotificationType,
                            IsAnswered = item.IsAnswered,
                            SubItemsCount = GetSubItemsCount(FolderGroupItem, item.NotificationType, item.Id),
                            ItemFolderName = item.Group,
                            IsRead = item.IsRead,
                            PublishedUTCDate = item.PublishedUTCDate ?? default,
                            Code = item.Code,
                            ImageUrl = item.ImageUrl,
                            ThumbnailUrl = item.ThumbnailUrl,
                            Description = item.Description,
                            EnableClientShowResults = item.EnableClientShowResults,
                            EnableResponseAnonymously = item.EnableResponseAnonymously,
                            IsAllowNoResponse = item.IsAllowNoResponse,
                            IsRespondOnlyOnce = item.IsRespondOnlyOnce,
                            ParentQuestionnaireId = item.ParentQuestionnaireId,
                            ShowCorrectFeedbackToClients = item.ShowCorrectFeedbackToClients,
                            NotificationCorrectOption = item.NotificationCorrectOption,
                            UserEnteredText = item.TextAnswer,
                            IsItemInsideFolder = true,
                            NotificationLinkedItems = item.NotificationLinkedItems
                        };

                        if (item.PublishedUTCDate.HasValue)
                        {
                            (FolderItemObject.PublishedTime, FolderItemObject.SpeakableText)= DialogHelper.DiffDateTime(this, item.PublishedUTCDate.Value);
                        }
                        FolderItemsList.Add(FolderItemObject);
                    }
                });
            }
            return FolderItemsList;
        }

        public int GetSubItemsCount(List<RenleDex.Standard.Model.Notification> from, string itemType, int dialogueId)
        {
            // Every type other than ViewAllItem gets -1.
            if (itemType != nameof(DialoguesItemType.ViewAllItem))
            {
                return -1;
            }
            // For a ViewAllItem with id 7 and three records whose ParentQuestionnaireId is 7, the
            // result is 3.
            return from.Count(x => x.ParentQuestionnaireId == dialogueId);
        }

        /// <summary>
        /// When opened from the left menu, back closes the activity; otherwise key-up of Back pops
        /// one fragment, and with no fragment left to pop goes to the default handling.
        /// </summary>
        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent? e)
        {
            if (fromLeftMenu && keyCode == Keycode.Back)
            {
                OnBackPressed();
            }
            else if (keyCode == Keycode.Back && SupportFragmentManager.BackStackEntryCount > 0)
            {
                // PopBackStack is asynchronous, so the fragment leaves after this handler returns.
                SupportFragmentManager.PopBackStack();
            }
            else
            {
                return base.OnKeyUp(keyCode, e);
            }
            // The Back cases handled above report the key-up as not consumed by returning false.
            return false;
        }
    }
}
