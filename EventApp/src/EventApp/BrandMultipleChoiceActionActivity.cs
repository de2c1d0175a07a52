/*
 * Shows one brand item's multiple-choice options, lets the user toggle them, and either posts the
 * chosen option ids or opens a screen with the collected responses. OnCreate reads the app id,
 * event and auth token from secure storage. It takes the brand id from the intent, loads the brand
 * and its options from the local database, and builds the list rows. Options already marked
 * selected in the database are put into selectedRows, so earlier choices show as checked and count
 * toward Send. Each tap keeps selectedRows, the row's Selected flag and the database flag in step.
 * Both buttons run their network call on a pool thread and return to the UI thread to dismiss the
 * loading HUD and show the outcome.
 */
namespace EventApp
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Runtime;
	using System.Threading.Tasks;
    using System.ComponentModel;
    using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.Graphics;
    using Android.Media;
    using Android.Net;
	using Android.OS;
    using Android.Provider;
	using Android.Text;
	using Android.Text.Method;
	using Android.Runtime;
	using Android.Util;
	using Android.Views;
    using Android.Widget;
    using Android.Webkit;
    using AndroidX.Core.Widget;
    using EventApp.HelperClasses;
    using EventApp.Models;
    using EventApp.Core;
    using EventApp.Core.HelperClasses;
    using System.Timers;
	[Android.App.ActivityAttribute(Label = "", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait, Theme="@style/Theme.MyMaterialAppTheme",Exported=false)]
    public class BrandMultipleChoiceActionActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
		/// <summary>
		/// Options for BrandId as stored locally; an IsSelected of 0 means not chosen, and any
		/// other value means chosen.
		/// </summary>
		private List<BrandOptions> listItems = new List<BrandOptions>(); 
        /// <summary>
        /// One row per listItems entry, in the same order, so the tap position indexes straight
        /// into this list.
        /// </summary>
        private List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();
		private NestedListView ListDialogItem;
        /// <summary>
        /// Option ids as strings, used for the duplicate check on tap and sent as-is by
        /// SendMultiBrandResponce.
        /// </summary>
        private List<string> selectedRows = new List<string>();
		private TextView txtBackIcon, txtHeading, ViewResponce, SendResponce, txtTitle, txtIcon, txtDescription;
		private LinearLayout RelativeTopNav;
        private Brand BrandlistItems;
		private DialogOptionListAdapter adapter;
        /// <summary>
        /// Icon text from the intent, shown here and passed on to the responses screen.
        /// </summary>
        private string TextIcon;
        /// <summary>
        /// Read once in OnCreate and reused by both network calls.
        /// </summary>
        private string AuthToken;
        private int BrandId;
		/// <summary>
		/// Copied from the brand; decides whether the View button is shown.
		/// </summary>
		private bool EnableClientShowResults;
        private TextView mTxtAnonymous;

        /// <summary>
        /// The layout is inflated before the first await, but the views are only filled and wired
        /// after the storage reads finish. Any exception inside the try shows its message as a
        /// toast.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.BrandDialog);
            try
            {
                var currentAppId = await SecureStorageWrapper.GetCurrentAppId();
                // With no current app id the method returns, leaving the inflated layout empty and
                // with no click handlers attached.
                if(currentAppId == null)
                {
                    return;
                }

                int eventId = await SecureStorageWrapper.GetEventId((int)currentAppId);
                var item = await RenleDex.Standard.DB.EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId);

                // The token is stored under a key formatted with the app id, so each app keeps its
                // own token.
                AuthToken = await SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey((int)currentAppId, "AuthToken"));

                // The id comes in as a string extra; Convert.ToInt32 turns a null extra into 0 and
                // throws on non-numeric text, which the catch reports.
                BrandId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                TextIcon = Intent.GetStringExtra("DialogTextIcon");

                listItems = SQLClient.getInstance().GetBrandOptionItem(BrandId);
                BrandlistItems = SQLClient.getInstance().GetItemFromBrandList(BrandId);

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                ViewResponce = FindViewById<TextView>(Resource.Id.ViewResponce);
                SendResponce = FindViewById<TextView>(Resource.Id.SendResponce);
                ListDialogItem = FindViewById<NestedListView>(Resource.Id.ListDialogItem);
                txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                txtIcon = FindViewById<TextView>(Resource.Id.txtIcon);
                txtDescription = FindViewById<TextView>(Resource.Id.txtDescription);
                mTxtAnonymous = FindViewById<TextView>(Resource.Id.txtAnonymous);
                RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.RelativeBrandTopNav);
                txtIcon.Text = TextIcon;

                // The event's branding theme sets the status bar and the title and icon colours.
                Util.StatusBarColor(this, item.CustomBrandingTheme, true);
                txtTitle.SetTextColor(Color.ParseColor(item.CustomBrandingTheme.PrimaryFontColor));
                txtIcon.SetTextColor(Color.ParseColor(item.CustomBrandingTheme.PrimaryFontColor));
                DisplayMetrics metrics = Resources.DisplayMetrics;
                if (!Util.IsTablet(this, metrics))
                {
                    // Post defers this until after OnCreate has returned, so it measures the title
                    // set from BrandlistItems further down, not the layout's initial text.
                    txtTitle.Post(() => {
                        var str = txtTitle.Text.ToString().Trim().Replace("\n", "");
                        var charLength = str.Length;
                        var b = str.Split(' ');
                        float density = Resources.DisplayMetrics.Density;

                        // Short titles get a fixed size. For example, a 19-character title gets
                        // 33sp with 25px of icon padding, or 28sp and 18px on screens of density 2
                        // or lower.
                        if (charLength <= 25)
                        {
                            txtTitle.SetTextSize(ComplexUnitType.Sp, 33);
                            txtIcon.SetPadding(0, 25, 0, 0);

                            if (density <= 2)
                            {
                                txtTitle.SetTextSize(ComplexUnitType.Sp, 28);
                                txtIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (b.Length <= 15 && b.Length > 5)
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, TextViewCompat.AutoSizeTextTypeUniform);
                            txtIcon.SetPadding(0, 17, 0, 0);

                            if (density <= 2)
                            {
                                txtIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            // Titles over 25 characters with 5 or fewer, or more than 15, words
                            // only get auto-size, and the icon padding is left as is.
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, TextViewCompat.AutoSizeTextTypeUniform);
                        }
                    });
                }
                if (Util.IsTablet(this, metrics))
                {
                    // On tablets the title auto-sizes between 20 and 35 sp in 3 sp steps, whatever
                    // its length.
                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtTitle, 20, 35, 3, (int)Android.Util.ComplexUnitType.Sp);
                }

                mTxtAnonymous.SetTextColor(Color.ParseColor(item.CustomBrandingTheme.PrimaryFontColor));

                if (BrandlistItems != null)
				{
                    txtTitle.Text = BrandlistItems.Title;
                    txtIcon.ContentDescription = BrandlistItems.Title;
                    txtDescription.Text = BrandlistItems.Description;
                    EnableClientShowResults = BrandlistItems.EnableResultToShowInApp;

                    // This overwrites the description set two lines above, with CRLF breaks turned
                    // into <br>; the ?. keeps a null description null.
                    string Afterfilter = BrandlistItems.Description?.Replace("\r\n", "<br>");
                    txtDescription.Text = Afterfilter;
				}

                // BrandlistItems?.Description hides the description when the brand is missing as
                // well as when its text is empty.
                if (string.IsNullOrEmpty(BrandlistItems?.Description))
                {
                    txtDescription.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtDescription.Visibility = ViewStates.Visible;
                }

                // The anonymous label needs both a loaded brand and its anonymous-response flag.
                mTxtAnonymous.Visibility = BrandlistItems != null && BrandlistItems.EnableResponseAnonymously ? ViewStates.Visible : ViewStates.Gone;

                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Bold);
                txtDescription.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                // Glyph code drawn with the FontAwesome typeface set just above.
                txtBackIcon.Text = "\uf104";
                if (item != null)
                {
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(item.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Color.ParseColor(item.CustomBrandingTheme.PrimaryFontColor));
                    txtHeading.SetTextColor(Color.ParseColor(item.CustomBrandingTheme.PrimaryFontColor));
                }

                // Example of the row build: options 4 (IsSelected 1) and 7 (IsSelected 0) give
                // rows with Selected "true" and "false", and selectedRows holds ["4"].
                if (listItems.Count > 0)
                {
                    for(int i=0; i<listItems.Count; i++)
                    {
                        string aa = string.Empty;
                        if (listItems[i].IsSelected == 0)
                        {
                            aa = "false";
                        }
                        else
                        {
                            aa = "true";
                            selectedRows.Add(listItems[i].subBrandId.ToString());
                        }

                        tableItems.Add(new DialogOptionBaseClass() { Id = listItems[i].subBrandId, OptionTitle = listItems[i].Text, DialogueType = "Multi", Selected = aa });
                    }

                    // The adapter holds the same DialogOptionBaseClass objects as tableItems, so
                    // changes to a row's Selected value show after NotifyDataSetChanged.
                    adapter = new DialogOptionListAdapter(this, tableItems, true);
                    ListDialogItem.Adapter = adapter;
                }
                else
                {
                    // With no options, no adapter is set, so the list stays empty and receives no
                    // taps.
                    Toast.MakeText(this, Resources.GetString(Resource.String.noresultfound), ToastLength.Short).Show();
                }

                // Each tap flips one option in memory and in the local database (0 clears, 1
                // sets), so the choice persists if the screen is closed without sending.
                ListDialogItem.ItemClick += (sender, e) =>
                {
                    try {
                        string textMessage = string.Empty;
                        var data = tableItems[e.Position];

                        // The match is exact, so "1" is not found inside "12". With ids 1 and 12,
                        // tapping 1 while only 12 is selected selects 1.
                        if (selectedRows.Exists(x => x == data.Id.ToString()))
                        {
                            selectedRows.Remove(data.Id.ToString());
                            data.Selected = "false";
                            SQLClient.getInstance().IsSelectedMultipleBrandOption(BrandId, data.Id, 0);
                            textMessage = Resources.GetString(Resource.String.deselected);
                        }
                        else
                        {
                            // The database is written before selectedRows changes, so if this call
                            // throws, the in-memory state stays unselected and the catch shows the
                            // message.
                            SQLClient.getInstance().IsSelectedMultipleBrandOption(BrandId, data.Id, 1);
                            selectedRows.Add(data.Id.ToString());
                            data.Selected = "true";
                            textMessage = Resources.GetString(Resource.String.selected);
                        }
                        adapter.NotifyDataSetChanged();

                        // Announces the new state plus the option title for accessibility, e.g.
                        // "selected Option A".
                        Util.AnnounceTheEvent(this, textMessage+ " " + data.OptionTitle);
                    }
                    catch(Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };

                // Full-size params with weight 1 are given to Send only when View is hidden, so
                // Send takes the whole button row.
                LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                param.Weight = 1.0f;
                if (EnableClientShowResults)
                {
                    ViewResponce.Visibility = ViewStates.Visible;
                }
                else
                {
                    ViewResponce.Visibility = ViewStates.Gone;
                    SendResponce.LayoutParameters = param;
                }  
                ViewResponce.Click += (sender, e) => {
                    // Connectivity is checked through the active network info. A missing or
                    // disconnected network shows a toast instead of starting the request.
                    NetworkInfo activeConnection = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                    if (activeConnection != null && activeConnection.IsConnected)
                    {
                        ViewMultiBrandResponce();
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.NetworkAccessIssue), ToastLength.Short).Show();
                    }
                };

				SendResponce.Click += (sender, e) => {
				// The empty-selection check runs before the network check, so with nothing
				// selected the user sees the select-a-response message even when offline.
				if (selectedRows.Count > 0)
                    {
                        NetworkInfo activeConnection = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                        if (activeConnection != null && activeConnection.IsConnected)
                        {
                            SendMultiBrandResponce();
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.NetworkAccessIssue), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.pleaseselectresponse), ToastLength.Short).Show();
                    }
		    	};

                txtBackIcon.Click += (sender, e) => {
                    OnBackPressed();
                };
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Shows a blocking HUD, then fetches the responses on a pool thread and opens
        /// DialogViewResponceActivity with the returned string as "textUrl". The catch below only
        /// covers starting the task; the request result is handled later in the continuation.
        /// </summary>
        public void ViewMultiBrandResponce(){
			CustomAndHud.CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.PleaseWaitLoading), -1, CustomAndHud.CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
            try
            {
                System.Threading.Tasks.Task.Run(async () => {
                    // The continuation runs after the request; tt1.Result is read inside the
                    // UI-thread lambda.
                    await APIClient.getInstance().BrandViewResponses(AuthToken, BrandId, "").ContinueWith(tt1 => {
                        RunOnUiThread(() =>
                        {
                            CustomAndHud.CustomAndHudDialog.Shared.Dismiss();

                            Intent intent = new Intent(this, typeof(DialogViewResponceActivity));
                            intent.PutExtra("textUrl", tt1.Result);
                            intent.PutExtra("DialogTextIcon", TextIcon);
                            // Title and the anonymous flag are read from BrandlistItems, which
                            // this path expects to have been loaded in OnCreate.
                            intent.PutExtra("title", BrandlistItems.Title);
                            intent.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                            StartActivity(intent);
                            // The new screen slides up while this one holds still underneath.
                            OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.hold);
                            
                        });
                    }
                    );
                });
            }
            catch (Exception ex)
            {
                CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
		}

		/// <summary>
		/// Posts the current selectedRows for BrandId behind a blocking HUD. The reply string picks
		/// the dialog: "success" shows the posted message, and every other value, including
		/// "failed" and "retry", shows the generic error. The HUD is dismissed in each branch.
		/// </summary>
		public void SendMultiBrandResponce(){
			CustomAndHud.CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.PleaseWaitLoading), -1, CustomAndHud.CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
            try { 
                System.Threading.Tasks.Task.Run(async () => {
                    await APIClient.getInstance().BrandPostOptionFeedback(AuthToken, BrandId, selectedRows).ContinueWith(t1 => {
                        RunOnUiThread(() =>
                        {
                            if (t1.Result == "success")
                            {
                                CustomAndHud.CustomAndHudDialog.Shared.Dismiss();

                                // HandleClicked is the dialog callback; the activity stays open
                                // after OK.
                                DialogHelper.ShowSuccessMsg(this, "OK", "Response successfully posted.", HandleClicked, false);
                            }
                            else if (t1.Result == "failed" || t1.Result == "retry")
                            {
                                CustomAndHud.CustomAndHudDialog.Shared.Dismiss();

                                DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.OopsMessage), HandleClicked, false);
                            }
                            else
                            {
                                CustomAndHud.CustomAndHudDialog.Shared.Dismiss();

                                DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.OopsMessage), HandleClicked, false);
                            }
                        });
                    }
                    );
                });
            }
            catch (Exception ex)
            {
                CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
		}

		/// <summary>
		/// Callback for the result dialogs; it does nothing, so OK only closes the dialog.
		/// </summary>
		public void HandleClicked(bool isClick)
		{
		}

		/// <summary>
		/// Both the system back key and the back icon end here. The screen closes and slides out to
		/// the bottom.
		/// </summary>
		public override void OnBackPressed()
		{
            Finish();
            OverridePendingTransition(Resource.Animation.hold, Resource.Animation.exit_to_bottom);
		}

        protected override void AttachBaseContext(Context @base)
        {
            // The base context is replaced with the one LocaleHelper.onAttach returns before the
            // activity uses it, so resources resolve through that context.
            Context context = HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }

    }
}
