/*
 * Shows one single-choice brand question and posts the chosen option to the server. OnCreate first
 * resolves the current app, auth token and event from secure storage and the event database, then
 * loads the brand and its options by the id in the intent. It styles the views from the event's
 * branding theme and fills the option list. Tapping a row makes it the only selected option on
 * screen, in the local store and in selectedRows, and the send button posts selectedRows. The
 * view-results button shows only when the brand allows it; it fetches the responses and opens
 * DialogViewResponceActivity.
 */
using AndroidX.AppCompat.App;
using Android.App;
using System;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Android.Net;
using System.Collections.Generic;
using Android.Content;
using EventApp.Core.HelperClasses;
using EventApp.Models;
using EventApp.CustomAndHud;
using Android.Views;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using System.Data;
using SQLite;
using AndroidX.Core.Widget;

namespace EventApp
{
    [Android.App.Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class BrandChoiceActionActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        TextView txtBackIcon, txtHeading, ViewResponce, SendResponce;
        TextView txtTitle, txtIcon, txtDescription;
        NestedListView ListItem;
        LinearLayout RelativeTopNav;
        Brand BrandlistItems;
        DialogOptionListAdapter adapter;
        /// <summary>
        /// listItems keeps the options as loaded from the local store, and tableItems is built from
        /// it one to one in the same order, so a list position indexes both.
        /// </summary>
        List<Models.BrandOptions> listItems = new List<Models.BrandOptions>();
        List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();
        /// <summary>
        /// Holds the ids of the chosen options as strings. The row click keeps at most one entry,
        /// and the send button will not post while the list is empty.
        /// </summary>
        List<string> selectedRows = new List<string>();
        string TextIcon;
        string AuthToken;
        TextView mTxtAnonymous;

        /// <summary>
        /// Copied from the brand's EnableResultToShowInApp. It decides whether the view-results
        /// button shows or the send button fills the whole row.
        /// </summary>
        bool EnableClientShowResults;
        /// <summary>
        /// Brand id parsed from the "NotificationId" extra. The local lookups, the selection update
        /// and both API calls all use it.
        /// </summary>
        int BrandId;
        /// <summary>
        /// The storage and database lookups are read through .Result, so they finish before any
        /// view is set up. Any exception thrown during setup is caught at the end and shown as a
        /// toast, and the views set so far stay as they are.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
             base.OnCreate(savedInstanceState);
             RequestWindowFeature(WindowFeatures.NoTitle);
             SetContentView(Resource.Layout.activity_brandChoiceAction);
             try
             {
                int? AppId = SecureStorageWrapper.GetCurrentAppId().Result;
                // Without a current app id the screen keeps the bare layout, with no data and no
                // click handlers.
                if (AppId == null) return;
                // The auth token and the event id are both keyed by the app id, so the app id has
                // to resolve first.
                AuthToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey((int)AppId, "AuthToken")).Result;
                int eventId = SecureStorageWrapper.GetEventId((int)AppId).Result;
                var currentEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
                // Convert.ToInt32 turns a missing extra (null) into 0, while a non-numeric string
                // throws and ends in the outer catch.
                BrandId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                TextIcon = Intent.GetStringExtra("DialogTextIcon");
                listItems = SQLClient.getInstance().GetBrandOptionItem(BrandId);
                BrandlistItems = SQLClient.getInstance().GetItemFromBrandList(BrandId);
                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                ViewResponce = FindViewById<TextView>(Resource.Id.ViewResponce);
                SendResponce = FindViewById<TextView>(Resource.Id.SendResponce);
                txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                txtIcon = FindViewById<TextView>(Resource.Id.txtIcon);
                txtDescription = FindViewById<TextView>(Resource.Id.txtDescription);
                mTxtAnonymous = FindViewById<TextView>(Resource.Id.txtClientAnonymous);
                ListItem = FindViewById<NestedListView>(Resource.Id.ListItem);
                RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);
                // The event's branding theme supplies every colour parsed below, both for the
                // status bar and for the text.
                Util.StatusBarColor(this, currentEvent.CustomBrandingTheme, true);
                txtIcon.Text = TextIcon;
                txtTitle.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));
                txtIcon.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));

                var fontScale = Resources.Configuration.FontScale;
                    Android.Util.DisplayMetrics metrics = Resources.DisplayMetrics;
                    if (Util.IsTablet(this, metrics) == false)
                    {
                        // The posted action runs after OnCreate returns. By then the title has
                        // already been set from the brand further down, so the length and word
                        // count measure the brand title.
                        txtTitle.Post(() => {
                            var text = txtTitle.Text.ToString().Trim().Replace("\n", "");
                            int length = text.Length;
                            string[] strArray = text.Split(' ');
                            int count = strArray.Length;
                            float displaydensity = this.Resources.DisplayMetrics.Density;
                            // Titles of 25 characters or fewer get a fixed 33sp size, or 28sp on
                            // screens with density 2 or lower. For example, a 20-character title
                            // on a density-3 screen stays at 33sp, with 25 px of top padding on
                            // the icon.
                            if (length <= 25)
                            {
                                txtTitle.SetTextSize(Android.Util.ComplexUnitType.Sp,33);
                                txtIcon.SetPadding(0, 25, 0, 0);
                                if (displaydensity <= 2)
                                {
                                    txtTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 28);
                                    txtIcon.SetPadding(0, 18, 0, 0);
                                }
                            } else if (count <= 15 && count > 5)
                            {
                                TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, (int)AutoSizeTextType.Uniform);
                                txtIcon.SetPadding(0, 17, 0, 0);
                                if (displaydensity <= 2)
                                {
                                    txtIcon.SetPadding(0, 13, 0, 0);
                                }
                            }
                            else
                            {
                                TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, (int)AutoSizeTextType.Uniform);
                            }

                        });
                    }
                    if (Util.IsTablet(this, metrics) == true)
                    {
                        // On tablets the title is auto-sized between 20 and 35 in steps of 3, and
                        // the phone branch above is skipped.
                        TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtTitle, 20, 35, 3, 1);
                    }
                 

                mTxtAnonymous.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));
                if (BrandlistItems != null)
                {
                    txtTitle.Text = BrandlistItems.Title;
                    txtIcon.ContentDescription = BrandlistItems.Title;
                    txtDescription.Text = BrandlistItems.Description;
                    EnableClientShowResults = BrandlistItems.EnableResultToShowInApp;
                    // Windows line breaks become <br> tags, and the result replaces the raw
                    // description set two lines above.
                    var newdesc = BrandlistItems.Description?.Replace("\r\n", "<br>");
                    txtDescription.Text = newdesc;
                }
                // These two lines run even when BrandlistItems is null, so a missing brand hides
                // both views.
                txtDescription.Visibility = string.IsNullOrEmpty(BrandlistItems?.Description) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                // The anonymous label shows only when the brand flag is exactly true, so a null
                // brand or a false flag hides it.
                mTxtAnonymous.Visibility = BrandlistItems?.EnableResponseAnonymously == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Bold);
                txtDescription.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                txtBackIcon.Text = "\uF104";
                if (currentEvent != null)
                {
                    RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryBackgroundColor));
                    txtBackIcon.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));
                    txtHeading.SetTextColor(Color.ParseColor(currentEvent.CustomBrandingTheme.PrimaryFontColor));
                }
                // Each stored option becomes one adapter row, and any nonzero IsSelected value
                // shows that row as selected. selectedRows is not filled here, so sending still
                // needs a fresh tap.
                if (listItems.Count > 0)
                {
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        string strMultiple = string.Empty;
                        if (listItems[i].IsSelected == 0)
                        {
                            strMultiple = "false";

                        }  else
                        {
                            strMultiple = "true";
                        }
                        tableItems.Add(new DialogOptionBaseClass()
                        {
                            Id = listItems[i].subBrandId,
                            OptionTitle = listItems[i].Text,
                            DialogueType = "Single",
                            Selected = strMultiple
                        });
                    }
                    adapter = new DialogOptionListAdapter(this, tableItems, true);
                    ListItem.Adapter = adapter;
                }
                else
                {
                    // With no options the list gets no adapter and only a toast appears, but the
                    // click and button handlers below are still attached.
                    Toast.MakeText(this, Resources.GetString(Resource.String.str_ch_result), ToastLength.Short).Show();
                }
              

                // Works as a single choice: every row is cleared, then the tapped row is set,
                // recorded in selectedRows as the only id, passed to the local store with BrandId,
                // and announced.
                ListItem.ItemClick += (sender, e) =>
                {
                    try
                    {
                        string anounceText = string.Empty;

                        // The tapped item is taken before the reset loop. The loop runs to
                        // listItems.Count, which equals the length of tableItems, so every row is
                        // cleared.
                        DialogOptionBaseClass tableItem = tableItems[e.Position];

                        for  (int i = 0; i< listItems.Count; i++)
                        {
                            tableItems[i].Selected = "false";
                            
                        }
                        adapter.NotifyDataSetChanged();
                        tableItem.Selected = "true";
                        adapter.NotifyDataSetChanged();
                        selectedRows.Clear();
                        selectedRows.Add(tableItem.Id.ToString());
                        SQLClient.getInstance().IsSelectedSingleBrandOption(BrandId, tableItem.Id);
                        // anounceText stays empty, so the announcement is a leading space followed
                        // by the option title.
                        Util.AnnounceTheEvent(this, anounceText + " " + tableItem.OptionTitle);
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };

                // When results are hidden, the send button gets match-parent size with weight 1,
                // so it takes the space left by the hidden view button.
                var param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                param.Weight = 1;
                if (EnableClientShowResults)
                {
                    ViewResponce.Visibility = ViewStates.Visible;
                }
                else
                {
                    ViewResponce.Visibility = ViewStates.Gone;
                    SendResponce.LayoutParameters = param;
                }

                // Fetches results only when there is an active, connected network. When offline, a
                // tap shows a toast and nothing else.
                ViewResponce.Click += delegate
                {
                    var network = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
                    var active = network.ActiveNetworkInfo;
                    if (active != null && active.IsConnected)
                    {
                        ViewBrandChoiceResponce();
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.strNoNetwork), ToastLength.Short).Show();
                    }

                };
                SendResponce.Click += delegate
                {
                    // Sending needs both a tapped option and a connected network, and each missing
                    // condition shows its own toast.
                    if (selectedRows.Count>0)
                    {
                        var network = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
                        var active = network.ActiveNetworkInfo;
                        if (active != null && active.IsConnected)
                        {
                            SendBrandChoiceResponce();
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.strNoNetwork), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.DialogOption_pleaseSelect), ToastLength.Short).Show();
                    }

                };
                txtBackIcon.Click += delegate
                {
                    OnBackPressed();
                };
                if (!string.IsNullOrEmpty(BrandlistItems?.Description))
                {
                    var newdesc = BrandlistItems.Description.Replace("\r\n", "<br><br>").Replace("\n", "<br><br>").Replace("<br><br><br><br>", "<br><br>");
                    var display = WindowManager.DefaultDisplay;
                }

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Shows the wait dialog and fetches the responses on a pool thread. Back on the UI thread
        /// it dismisses the dialog and opens DialogViewResponceActivity, passing the returned
        /// string as "textUrl" along with the icon, the brand title and the anonymous flag.
        /// </summary>
        public void ViewBrandChoiceResponce()
        {
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.Please_wait));
            try
            {
                Task.Run(async () =>
                {
                    await APIClient.getInstance().BrandViewResponses(AuthToken, BrandId, "").ContinueWith(t1 =>
                    {
                        RunOnUiThread(() =>
                        {
                            // The dialog is dismissed and the next activity started inside
                            // RunOnUiThread, because the continuation runs off the UI thread.
                            CustomAndHudDialog.Shared.Dismiss();
                            Intent iPopUp = new Intent(this, typeof(DialogViewResponceActivity));
                            iPopUp.PutExtra("textUrl", t1.Result);
                            iPopUp.PutExtra("DialogTextIcon", TextIcon);
                            iPopUp.PutExtra("title", BrandlistItems.Title);
                            iPopUp.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                            this.StartActivity(iPopUp);
                            this.OverridePendingTransition(Resource.Animation.down_to_up, Resource.Animation.up_to_down);
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Posts selectedRows for BrandId and branches on the returned string. "success" shows a
        /// confirmation; "failed", "retry" and any other value show a retry dialog with a different
        /// message, whose callback is HandleService.
        /// </summary>
        public void SendBrandChoiceResponce()
        {
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.Please_wait));
            try
            {
                Task.Run(async () =>
                {
                    await APIClient.getInstance().BrandPostOptionFeedback(AuthToken, BrandId, selectedRows).ContinueWith(t1 =>
                   {
                       RunOnUiThread(() =>
                       {
                           if (t1.Result == "success")
                           {
                               CustomAndHudDialog.Shared.Dismiss();
                               DialogHelper.ShowSuccessMsg(this, "OK", "Response successfully posted.", new Action<bool>(HandleClicked));
                           }
                           else if (t1.Result == "failed" || t1.Result == "retry")
                           {
                               CustomAndHudDialog.Shared.Dismiss();
                               DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", new Action<bool>(HandleService));
                           }
                           else
                           {
                               CustomAndHudDialog.Shared.Dismiss();
                               DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", new Action<bool>(HandleService));
                           }

                       });
                   });
                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        public void HandleClicked(bool isClick)
        {
            try
            {
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Callback of the retry dialog: true sends the same selectedRows again through
        /// SendBrandChoiceResponce, and false does nothing, leaving the screen open.
        /// </summary>
        public void HandleService(bool isClick)
        {
            try
            {
                if (isClick == true)
                {
                    SendBrandChoiceResponce();
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Closes the screen with the exit animation pair. The back icon uses this too.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.up_to_down_exit, Resource.Animation.not_move);
        }
        /// <summary>
        /// The base context is passed through LocaleHelper before it is attached, so the screen's
        /// resources are looked up from the context it returns.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            Context context = HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);

        }
    }
}
