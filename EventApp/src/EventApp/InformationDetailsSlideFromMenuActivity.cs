/*
 * Shows an event's information items as swipeable pages, each item coming from the local category
 * store and rendered by InformationFragmentAdapter. OnCreate runs setup on a background task: it
 * reads session values either from intent extras (when a positive "_appId" is passed) or from
 * saved preferences, then reads the item-specific extras and switches to the UI thread to bind
 * views, load items and build the pager. Page events keep the header title, the PDF share icon,
 * the stored URL and the screen orientation in step with the current item. OnActivityResult hands
 * file-chooser results to callbacks held in static fields of MyWebChromeClient.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using EventApp.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static Android.Views.ViewGroup;
using AndroidX.ViewPager.Widget;
using System.Collections.Specialized;
using System.Web;

namespace EventApp
{
    [IntentFilter(actions: new[] { "android.intent.action.VIEW" },
    DataScheme = "msteams")]

    [Activity(Label = "InformationDetails", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class InformationDetailsSlideFromMenuActivity : DrawerBaseActivity
    {
        // Built in SetUpViewPager from itemDetail, so pager positions match list indexes.
        public InformationFragmentAdapter _fragmentAdapter;
        public ViewPager _viewPager;
        private TextView txtBackIcon, ProgramImgTitle, txtShareIcon;
        // Folder id read from the "subId" extra; it picks the folder query in GetData and is saved
        // to secure storage.
        private int _InformationId;
        // Starting page index from the "IndexId" extra, or -1 when the extra is absent.
        private int position;
        // Chooses between top-level and folder queries in GetData, and decides whether the title
        // is shown on first load.
        private string ActivityType;
        private string InfoTitle;
        private RelativeLayout RelativeTopNav;
        // Starts empty and is replaced by GetData, so an unrecognised ActivityType leaves the
        // pager with no pages.
        private List<CustomCategoryItem> itemDetail = new List<CustomCategoryItem>();
        // URL used by the share dialog; it starts from the "ExternalUrl" extra and is replaced
        // when a PDF page is selected or when the share dialog unwraps a "url" query parameter.
        private string txtUrl;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.information_details_layout_slide_from_menu);

            // Uses the branding value held when OnCreate starts, which is before the background
            // task below can set it from the event info.
            Util.StatusBarColor(this, customBranding, true);
            // Runs off the UI thread so the preferences load can be awaited; all view work is sent
            // back through RunOnUiThread.
            _ = Task.Run(async () =>
            {
                // The assignment and the test happen together: a positive app id means the caller
                // passed the whole session in extras, otherwise it is loaded from preferences.
                if ((_appId = this.Intent.GetIntExtra("_appId", 0)) > 0)
                {
                    _eventId = this.Intent.GetIntExtra("_eventId", 0);
                    participantId = this.Intent.GetIntExtra("participantId", 0);
                    _participantGroups = this.Intent.GetStringExtra("participantGroups");
                    _authToken = this.Intent.GetStringExtra("_authToken");
                    _applicationInfo = Util.GetObject<ApplicationInformation>(this.Intent, "applicationInfo");
                    _currentEventInfo = Util.GetObject<AllEvents>(this.Intent, "_currentEventInfo");
                    _myParticipantInfo = Util.GetObject<Participant>(this.Intent, "_myParticipantInfo");
                }
                else
                    await GetValuesFromPrefsAsync();
                // The event info can still be null here, in which case eventCode and branding keep
                // their earlier values.
                if (_currentEventInfo != null)
                {
                    eventCode = _currentEventInfo.EventCode;
                    customBranding = _currentEventInfo.CustomBrandingTheme;
                }
                _InformationId = this.Intent.GetIntExtra("subId", 0);
                position = this.Intent.GetIntExtra("IndexId", -1);
                ActivityType = this.Intent.GetStringExtra("ActivityType");
                InfoTitle = this.Intent.GetStringExtra("InfoTitle");
                txtUrl = this.Intent.GetStringExtra("ExternalUrl");
                Console.WriteLine(InfoTitle);
                RunOnUiThread(() =>
                {
                    try
                    {
                        // Saves the current folder id under a key scoped to the app id.
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "FolderId"), _InformationId.ToString());
                        // Order matters: views must exist before the pager's page handlers write
                        // to them, and GetData must fill itemDetail before SetUpViewPager gives it
                        // to the adapter.
                        InitAllViews();
                        GetData();
                        SetUpViewPager();
                        ProgramImgTitle.Text = string.Empty;
                        // On first load the header title appears only for external-URL entries;
                        // other pages start with an empty title.
                        if (ActivityType == "FolderExternalUrl" || ActivityType == "MainExternalUrl")
                        {

                            ProgramImgTitle.Text = InfoTitle;
                        }
                        txtShareIcon.Visibility = ViewStates.Invisible;
                        if (!string.IsNullOrEmpty(txtUrl) && txtUrl.ToLower().Contains(".pdf"))
                        {
                            txtShareIcon.Visibility = ViewStates.Visible;
                        }

                        Menu_Open();
                    }
                    catch (Exception ex)
                    {
                        // Errors during setup are only logged; the screen keeps whatever was bound
                        // before the failure.
                        Console.WriteLine($"{"Information Details Slide Activity" + ex.Message}");
                    }
                });
            });

        }

        // Finds the header views, gives the icon views an icon typeface so the glyph code points
        // below render as icons, wires the clicks, then applies branding colors.
        private void InitAllViews()
        {
            txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            ProgramImgTitle = FindViewById<TextView>(Resource.Id.ProgramImgTitle);
            txtShareIcon = FindViewById<TextView>(Resource.Id.SharePdf);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);

            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);
            txtShareIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtShareIcon.Text = "\uf045";
            txtShareIcon.Click += TxtShareIcon_Click; ;

        

            txtBackIcon.Text = "\uF0C9";
            // Despite its field name, this icon opens the navigation drawer rather than going
            // back.
            txtBackIcon.Click += delegate
            {
                OpenDrawer();
            };
            SetColorsForViews();
        }

        // Color.ParseColor throws on a malformed color string, and a missing branding theme throws
        // too; either way the catch leaves the layout's default colors.
        private void SetColorsForViews()
        {
            try
            {
                if (_currentEventInfo != null)
                {
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    ProgramImgTitle.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                    txtShareIcon.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine($"{"Exception stackTrace: " + ex.StackTrace}");
            }
        }
        // "Main" types load top-level categories for the event, "Folder" types load the children
        // of _InformationId; both are filtered by the participant's groups.
        private void GetData()
        {
            if (ActivityType == "MainExternalUrl" || ActivityType == "MainNormal")
            {
                itemDetail = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetTopLevelCustomCategoryListWithParticipantGroups(_eventId, _participantGroups);
            }
            else if (ActivityType == "FolderExternalUrl" || ActivityType == "FolderNormal")
            {
                itemDetail = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetCustomCategoryListWithParticipantGroupsForFolderId(_InformationId, _eventId, _participantGroups);
            }

        }
        private void SetUpViewPager()
        {
            // Blocks on the local participant query; when nothing is stored, it calls the
            // participants API and then reads the local store again.
            var participants = Task.Run(async () => await ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_eventId)).Result;
            if (participants == null || !participants.Any())
            {
                Task.Run(async () => await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetParticipants(_authToken, eventId: _eventId, participantId)).Wait();
                participants = Task.Run(async () => await ParticipantSQLClient.GetInstance(Util.DBManagerParams).GetParticipants(_eventId)).Result;
            }

            _fragmentAdapter = new InformationFragmentAdapter(this.SupportFragmentManager, itemDetail, _appId, _eventId, _currentEventInfo, _participantGroups, _myParticipantInfo, _authToken, participants);

            _viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            _viewPager.Adapter = _fragmentAdapter;
            // ViewPager clamps a negative index such as the default -1 to the first page.
            _viewPager.SetCurrentItem(position, true);
            _viewPager.PageScrolled += _viewPager_PageScrolled;
            _viewPager.PageSelected += delegate (object sender, ViewPager.PageSelectedEventArgs e)
            {

                if (itemDetail[e.Position].ContentUrl.IsValidString() && !itemDetail[e.Position].ContentUrl.StartsWith("http://")
                    && !itemDetail[e.Position].ContentUrl.StartsWith("https://") && itemDetail[e.Position].ContentUrl.Contains("://"))
                {
                    var builder = new Android.App.AlertDialog.Builder(this);
                    builder.SetMessage("Do you want to open this url in external application?");
                    builder.SetPositiveButton("Yes", (s, args) =>
                    {
                        var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(itemDetail[e.Position].ContentUrl));
                        // ResolveActivity returns null when no installed app handles the scheme,
                        // so a toast is shown instead of starting an activity that would fail.
                        if (intent.ResolveActivity(PackageManager) != null)
                        {
                            StartActivity(intent);
                        }
                        else
                        {
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.AlertToOpenUrl), ToastLength.Short).Show();
                        }
                    });
                    builder.SetNegativeButton("No", (s, args) =>
                    {
                    });
                    builder.Create().Show();
                }

                // The title follows the selected page: the item's name for external URLs, blank
                // otherwise.
                ProgramImgTitle.Text = itemDetail[e.Position].ContentType == "ExternalUrl" ? itemDetail[e.Position].Name : string.Empty;
                // Only PDF links update txtUrl; for other pages the icon is hidden and txtUrl
                // keeps its previous value.
                if (itemDetail[e.Position].ContentType == "ExternalUrl" && itemDetail[e.Position].ContentUrl.ToLower().Contains(".pdf"))
                {
                    txtShareIcon.Visibility = ViewStates.Visible;
                    txtUrl = itemDetail[e.Position].ContentUrl;
                }
                else {
                    txtShareIcon.Visibility = ViewStates.Invisible;
                }
            };
        }

        /// <summary>
        /// Handles the Click event of the item control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void TxtShareIcon_Click(object sender, EventArgs e)
        {
            // The dialog's Which index follows this array: 0 shares, 1 opens, 2 cancels.
            string[] items = { "Share", "Open in Browser", "Cancel" };
            var builder = new Android.App.AlertDialog.Builder(this, Android.App.AlertDialog.ThemeHoloLight);
            builder.SetTitle("Select action");
            builder.SetItems(items, (innersender, innerargs) =>
            {
                if (innerargs.Which == 2) { return; }
                if (System.Uri.TryCreate(txtUrl, UriKind.Absolute, out System.Uri uriResult)
                && (uriResult.Scheme == System.Uri.UriSchemeHttp || uriResult.Scheme == System.Uri.UriSchemeHttps))
                {
                    NameValueCollection queryParameters = System.Web.HttpUtility.ParseQueryString(uriResult.Query);
                    if (queryParameters["url"] != null)
                    {
                        txtUrl = queryParameters["url"];
                    }               
                }
                Intent sharingIntent = new Intent();
                if (innerargs.Which == 0) { sharingIntent.SetAction(Intent.ActionSend); sharingIntent.PutExtra(Intent.ExtraText, txtUrl); sharingIntent.SetType("text/plain"); }
                if (innerargs.Which == 1) { sharingIntent.SetAction(Intent.ActionView); sharingIntent.SetData(Android.Net.Uri.Parse(txtUrl)); }
                // Both actions go through a system chooser so the user picks the target app.
                StartActivity(Intent.CreateChooser(sharingIntent, "Share"));

            });
            builder.Show();
        }

        // Scroll events fire repeatedly; an offset of 0 means the page has settled on e.Position.
        private void _viewPager_PageScrolled(object sender, ViewPager.PageScrolledEventArgs e)
        {
            if (e.PositionOffset == 0)
            {
                //only set orientation for wv
                Task.Factory.StartNew(async () =>
                {
                    // Non-URL pages stay in portrait, while external URL pages may follow the
                    // device rotation.
                    RequestedOrientation = itemDetail[e.Position].ContentType != "ExternalUrl"
                                ? ScreenOrientation.Portrait
                                : ScreenOrientation.Unspecified;
                });
            }

        }

        // Returns file-chooser results to the waiting callback: on API 21 and later as an array of
        // Uris through file_path, on older versions as a single Uri through file_data.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Android.Net.Uri[] results = null;
                // A null value tells the callback that no file was chosen.
                if (resultCode == Result.Canceled)
                {
                    MyWebChromeClient.file_path.OnReceiveValue(null);
                    return;
                }
                if (resultCode == Result.Ok)
                {
                    // For other request codes results stays null, and null is still delivered
                    // below.
                    if (requestCode == MyWebChromeClient.file_req_code)
                    {
                        if (null == MyWebChromeClient.file_path)
                        {
                            return;
                        }
                        Android.Content.ClipData clipData;
                        string stringData;
                        try
                        {
                            clipData = data.ClipData;
                            stringData = data.DataString;
                        }
                        catch (Exception)
                        {
                            clipData = null;
                            stringData = null;
                        }

                        // No returned data but a stored picUri means the camera captured a photo
                        // into that Uri.
                        if ((clipData == null) && (stringData == null) && (MyWebChromeClient.picUri != null))
                        {
                            results = new Android.Net.Uri[] { MyWebChromeClient.picUri };
                        }
                        else
                        {
                            // ClipData carries multiple selections, one Uri per item; otherwise
                            // the single DataString is parsed.
                            if (clipData != null)
                            {
                                results = new Android.Net.Uri[clipData.ItemCount];
                                for (int i = 0; i < clipData.ItemCount; i++)
                                {
                                    results[i] = clipData.GetItemAt(i).Uri;
                                }
                            }
                            else
                            {
                                results = new Android.Net.Uri[] { Android.Net.Uri.Parse(stringData) };
                            }
                        }
                    }
                }
                // The callback is cleared after delivery so a later result is not sent to it
                // again.
                MyWebChromeClient.file_path.OnReceiveValue(results);
                MyWebChromeClient.file_path = null;
            }
            else
            {
                if (requestCode == MyWebChromeClient.file_req_code)
                {
                    if (null == MyWebChromeClient.file_data) return;
                    // Delivers null when the result is not Ok or no intent came back.
                    Android.Net.Uri result = data == null || resultCode != Result.Ok ? null : data.Data;
                    MyWebChromeClient.file_data.OnReceiveValue(result);
                    MyWebChromeClient.file_data = null;
                }
            }
        }

        // Because the activity declares orientation and screen-size changes, rotating does not
        // recreate it; this override only passes the change to the base class.
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }
    }
}
