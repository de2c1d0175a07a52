/*
 * Serves as an entry activity: in launcher builds it can first switch the active app and its
 * databases, and then it at once starts BrandActivity with the ComeFrom, BrandId, channelId and
 * messageId extras. It also holds MessagingCenter subscriptions. KeyboardHeight recomputes the
 * static bottom-inset height, GoNext starts BrandActivity again, and OnWebScanSuccess closes the
 * activity. OnStop and OnStart track backgrounding, so a GoNext that arrives while stopped is sent
 * again on return. OnActivityResult bridges image picking: camera and gallery codes go out through
 * the ActivityResult event, and PickImageId completes PickImageTaskCompletionSource with a stream
 * or null.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;    
using AndroidX.AppCompat.App;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using System.IO;
using EventApp.Core.Model;
using Android.Graphics;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using EventApp.Core.HelperClasses;
using EventApp.Core;
using System.Reflection;
using APIClient = EventApp.Core.HelperClasses.APIClient;
using DBFactory = EventApp.Core.HelperClasses.DBFactory;
using View = Android.Views.View;
using RenleDex.LauncherLib;
using RenleDex.Standard.HelperClasses;
using File = System.IO.File;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// The activity is locked to portrait, and because it declares screen-size changes it is not
    /// recreated when the screen size changes.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MaterialComponents.Light.NoActionBar", Label = "", Exported = false)]
    public class FormsEntryActivity : AppCompatActivity
    {
        /// <summary>
        /// Whoever launches a picker with this code must set PickImageTaskCompletionSource first,
        /// because OnActivityResult completes it without a null check.
        /// </summary>
        public static readonly int PickImageId = 1000;

        /// <summary>
        /// Raised only for MediaHelper's camera and gallery request codes, with the raw request
        /// code, result and intent.
        /// </summary>
        public event Action<int, Android.App.Result, Intent> ActivityResult;
        public static object BindingContext { get; set; }
        public TaskCompletionSource<Stream> PickImageTaskCompletionSource { get; set; }

        /// <summary>
        /// Instance is assigned at the end of OnCreate, so during OnCreate it still refers to the
        /// previous instance or is null.
        /// </summary>
        public static FormsEntryActivity Instance { get; private set; }
        
        String brandId = null;
        String comeFrom = null;
        string appId = null;



        /// <summary>
        /// IsAppInBackGround becomes true in OnStop; IsMessaginCenterInvoked records that a GoNext
        /// arrived while the activity was stopped.
        /// </summary>
        bool IsAppInBackGround = false;
        bool IsMessaginCenterInvoked = false;

        public FormsEntryActivity()
        {
        }
        /// <summary>
        /// The height is the root view height minus the bottom of the visible frame; for example a
        /// root of 2340 with a visible bottom of 1500 gives 840, which covers whatever hides the
        /// bottom, the keyboard included. The code uses the first child of the content frame, or
        /// DecorView when there is none. Below API 21 it returns 0.
        /// </summary>
        private int getSoftbuttonsbarHeight(IWindowManager windowManager)
        {

            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                var usableHeight = new Android.Graphics.Rect();
                var contentView = ((ViewGroup)FindViewById(Android.Resource.Id.Content)).GetChildAt(0) ?? Window.DecorView;
                contentView.GetWindowVisibleDisplayFrame(usableHeight);
                return (contentView.RootView.Height - usableHeight.Bottom);
            }
            else
            {
                return 0;
            }               
            
        }
        protected override void OnStart()
        {
            base.OnStart();
            // Send runs the GoNext handler synchronously while IsAppInBackGround is still true, so
            // the handler starts BrandActivity and sets IsMessaginCenterInvoked to true; both
            // flags are then cleared.
            if (IsAppInBackGround && IsMessaginCenterInvoked)
            {
                MessagingCenter.Send(new ChatStartMessage(), "GoNext");
                IsAppInBackGround = false;
                IsMessaginCenterInvoked = false;
            }

        }
        protected override void OnResume()
        {
            base.OnResume();
            // Every resume tells subscribers to reset their keyboard state.
            MessagingCenter.Send(new ChatStartMessage(), "KeyboardReset");
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            var t1 = DateTime.Now;
            // A launcher build opened with an ApplicationId, for example from a push, that differs
            // from the stored current app switches apps before base.OnCreate runs.
            if (Utils.IsLauncherApp())
            {
                appId = Intent.GetStringExtra("ApplicationId");
              if (!string.IsNullOrEmpty(appId))
                {
                    if (!appId.Equals(SecureStorageWrapper.GetCurrentAppId().Result.ToString()))
                    {
                        // A non-numeric id leaves mappId at 0; "123" stores 123 and sets the file
                        // to "EventApp_56_123.sqlite", while "abc" gives "EventApp_56_0.sqlite".
                        int.TryParse(appId, out int mappId);
                        LauncherApp.SwitchAppOnPushReceive(appId, MobileOS.MAUI);
                        SecureStorageWrapper.Set("AppId", mappId);
                        DBFactory.db_file = string.Format("EventApp_{0}_{1}.sqlite", 56, mappId);
                        // All old clients are disposed before any is recreated, so the getInstance
                        // calls build new ones against the db_file just set; APIClient's
                        // _sqlClient is then pointed at the new SQLClient.
                        RenleDexSQLClient.Dispose();
                        APIClient.DisposeInstance();
                        SQLClient.DisposeSQLClient(false);
                        ChatSQLClient.DisposeSQLClient(false);
                        APIClient.getInstance()._sqlClient = SQLClient.getInstance();// single ton obj of new db client initilaized here..
                        ChatSQLClient.getInstance();
                    }
                }
            }
            base.OnCreate(savedInstanceState);

            SetBehindContentView(Resource.Layout.mainactivity);
            // AdjustResize makes the window shrink when the soft keyboard opens, which the
            // KeyboardHeight measurement depends on.
            Window.SetSoftInputMode(SoftInput.AdjustResize);


            IsAppInBackGround = false;
            IsMessaginCenterInvoked = false;

            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
                // Reflection sets MAUI's private _statusBarHeight to 0 when the field exists; if
                // GetField finds nothing, this step is skipped.
                var statusField = typeof(Microsoft.Maui.MauiAppCompatActivity).GetField("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                if (statusField != null)
                {
                    statusField.SetValue(this, 0);
                }                
                // This fixed colour applies first; Util.StatusBarColor runs again at the end of
                // OnCreate.
                Window.SetStatusBarColor(new Android.Graphics.Color(18, 52, 86));
            }


            // KeyboardHeight is static, so each new instance resets the shared value before
            // measuring again.
            KeyboardHeight = 0;

            MessagingCenter.Subscribe<ChatStartMessage>(this, "KeyboardHeight", (message) =>
            {
                KeyboardHeight = getSoftbuttonsbarHeight(WindowManager);
            });

            MessagingCenter.Subscribe<ChatStartMessage>(this, "GoNext", (message) =>
            {
                try
                {
                    // The flag takes the current background state, which is what lets OnStart
                    // re-send GoNext after a return.
                    IsMessaginCenterInvoked = IsAppInBackGround;

                    Intent nextActivity = new Intent(this, typeof(BrandActivity));

                    // comeFrom and brandId are the values captured in OnCreate; channelId and
                    // messageId are not forwarded on this path.
                    if (!string.IsNullOrWhiteSpace(comeFrom))
                    {
                        nextActivity.PutExtra("ComeFrom", comeFrom);
                    }

                    if (!string.IsNullOrWhiteSpace(brandId))
                    {
                        nextActivity.PutExtra("BrandId", brandId);
                    }

                    StartActivity(nextActivity);
                } catch (Exception ex) { ex.PrintWithDetails(); }           
                  
            });
            MessagingCenter.Subscribe<object>(this, "OnWebScanSuccess", (message) =>
            { 
                // The static flag is set after Finish so that another screen can show its OK
                // dialog once the scanner closes.
                Finish();
                //ownScanner application close show dialog.
                Util.IsShowOkDialogOnScannerClose = true;
            }); 

            // These are kept in fields so that later GoNext messages forward the same values.
            comeFrom = Intent.GetStringExtra("ComeFrom");
            brandId = Intent.GetStringExtra("BrandId");

            Intent intent = new Intent(this, typeof(BrandActivity));
            if (!string.IsNullOrWhiteSpace(comeFrom))
            {
                intent.PutExtra("ComeFrom", comeFrom);
            }

            if (!string.IsNullOrWhiteSpace(brandId))
            {
                intent.PutExtra("BrandId", brandId);
            }

            if (!string.IsNullOrWhiteSpace(Intent.GetStringExtra("channelId"))) intent.PutExtra("channelId", Intent.GetStringExtra("channelId"));
            if (!string.IsNullOrWhiteSpace(Intent.GetStringExtra("messageId"))) intent.PutExtra("messageId", Intent.GetStringExtra("messageId"));

            // This activity is not finished here and stays beneath BrandActivity, where its
            // subscriptions keep working.
            StartActivity(intent);

            Instance = this;
            // Instance is published only after the subscriptions and the launch are in place.
            Util.StatusBarColor(this, false);
        }

        protected override void OnPause()
        {
            base.OnPause();
            
        }

        protected override void OnStop()
        {
            base.OnStop();

            // Marks the app as backgrounded so that a GoNext arriving now is replayed in OnStart.
            IsAppInBackGround = true;
        }

        void txtBackIcon_Click(object sender, EventArgs e)
        {
        }
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
        }
        public override View FindViewById(int id)
        {
            return base.FindViewById(id);
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }
        /// <summary>
        /// Shared across instances; it is set to 0 in OnCreate and updated each time a
        /// KeyboardHeight message arrives.
        /// </summary>
        public static int KeyboardHeight;

        /// <summary>
        /// A resource id is inflated, wrapped in MatchParent layout parameters and passed to the
        /// base call through the overloads below.
        /// </summary>
        public override void SetContentView(int layoutResId)
        {
            SetContentView(LayoutInflater.Inflate(layoutResId, null));
        }

        public override void SetContentView(View view)
        {
            SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            base.SetContentView(view, @params);
        }

        public void SetBehindContentView(View view, ViewGroup.LayoutParams layoutParams)
        {

        }

        public void SetBehindContentView(View view)
        {
            SetBehindContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void SetBehindContentView(int layoutResId)
        {
            SetBehindContentView(LayoutInflater.Inflate(layoutResId, null));
        }
        /// <summary>
        /// Camera and gallery codes are dispatched first; every other code is handled only when it
        /// equals PickImageId.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);
            if (requestCode == HelperClasses.MediaHelper.CameraRequestCode || requestCode == HelperClasses.MediaHelper.GalleryRequestCode) ActivityResult?.Invoke(requestCode, resultCode, intent);
            else if((int)Android.OS.Build.VERSION.SdkInt > 22) 
            {
                // Above API 22, a PickImageId result is handled only when the fine-location
                // permission is granted; otherwise it is not handled here and the completion
                // source stays pending.
                if (CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Permission.Granted && requestCode == PickImageId)
                {

                    if (resultCode == Result.Ok && intent != null)
                    {
                        Android.Net.Uri uri = intent.Data;
                        // The opened stream goes to the awaiting caller through the completion
                        // source, and that caller is responsible for it.
                        Stream stream = ContentResolver.OpenInputStream(uri);
                        PickImageTaskCompletionSource.SetResult(stream);
                    }
                    else
                    {
                        // A null result tells the awaiting caller that picking was cancelled or
                        // returned no data.
                        PickImageTaskCompletionSource.SetResult(null);
                    }

                }
            }
            else
            {
                // At API 22 and below there are no runtime permissions, so no check is made.
                if (requestCode == PickImageId)
                {

                    if (resultCode == Result.Ok && intent != null)
                    {
                        Android.Net.Uri uri = intent.Data;
                        Stream stream = ContentResolver.OpenInputStream(uri);
                        PickImageTaskCompletionSource.SetResult(stream);
                    }
                    else
                    {
                        PickImageTaskCompletionSource.SetResult(null);
                    }

                }

            }
        }

        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            // As in the other activities, the context passes through LocaleHelper.onAttach before
            // the base class attaches it.
            Android.Content.Context context = HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);
        }
    }
}
