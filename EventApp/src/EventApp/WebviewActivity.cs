/*
 * Shows a URL passed in the launching intent, either as a PDF preview or in an embedded WebView,
 * under a header coloured from the current event's branding. OnCreate reads the extras, loads the
 * event, then branches. PDF URLs get a cached WebP thumbnail that RenderAndCachePdfImage refreshes
 * in the background, and a tap hands the PDF to an external viewer. Non-web schemes go straight to
 * another app, and everything else loads in the WebView, whose nested client keeps the navigation
 * icons in step. OnActivityResult and OnRequestPermissionsResult finish the file-chooser, camera
 * and download flows, using static fields of ActivityWebChromeClient and the saved download
 * arguments.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.App;
using Bumptech.Glide;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using Java.IO;
using Java.Lang;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Exception = System.Exception;
using File = Java.IO.File;
using Task = System.Threading.Tasks.Task;

namespace EventApp
{
    [Activity(Label = "", Theme = "@style/Theme.MyMaterialAppTheme", HardwareAccelerated = true, Exported = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class WebviewActivity : Activity, IDownloadListener
    {
        /// <summary>
        /// Layout handles; relative hosts the WebView, and pdfRelativeLayout hosts the PDF preview.
        /// OnCreate makes only one of the two visible.
        /// </summary>
        RelativeLayout RelativeTopNav;
        RelativeLayout relative;
        RelativeLayout pdfRelativeLayout;
        RelativeLayout pdfImageLayout;
        /// <summary>
        /// pdfPlaceholderText is looked up only in the PDF branch, so it stays null when a web page
        /// is shown.
        /// </summary>
        TextView txtBackIcon, txtShareIcon,pdfPlaceholderText;
        TextView pdfIcon, pdfLblTxt, pdfLblSubTxt;
        /// <summary>
        /// Assigned only in the web branch of OnCreate; it stays null in PDF mode, which is why
        /// OnPause and OnResume check it.
        /// </summary>
        public WebView InformationWebView;
        public ImageView imgViewBack, imgViewForward, imgRefresh, pdfImage, pdfPlaceholder;
        /// <summary>
        /// Working URL for the activity. The share dialog can overwrite it with the inner "url"
        /// query value, and that changes what later taps use.
        /// </summary>
        string textUrl;
        /// <summary>
        /// Static so the nested MonkeyWebViewClient2 can set the heading from the page title in
        /// OnPageFinished. Each new instance of this activity overwrites both static fields.
        /// </summary>
        static TextView txtHeading;
        /// <summary>
        /// Title from the intent; when it is empty, OnPageFinished falls back to the loaded page's
        /// title.
        /// </summary>
        static string txtTitle;
        /// <summary>
        /// Names the cached thumbnail file (brandId + ".Webp" in CacheDir) that OnCreate shows and
        /// RenderAndCachePdfImage writes.
        /// </summary>
        string brandId;
        LinearLayout pdfPlaceholderLoaderLayout;
        /// <summary>
        /// Descriptor, renderer and page form one chain opened by the background render task and
        /// closed in OnStop in the reverse order.
        /// </summary>
        ParcelFileDescriptor? parcelFileDescriptor;
        PdfRenderer? pdfRenderer;
        PdfRenderer.Page? currentPage;
        /// <summary>
        /// Created only in the web branch; OnRequestPermissionsResult uses it to re-run the file
        /// chooser once camera permission is granted.
        /// </summary>
        ActivityWebChromeClient mWebChromeClient;
        /// <summary>
        /// Request code that routes the storage-permission result in OnRequestPermissionsResult
        /// back to DownloadWebContent.
        /// </summary>
        public static int DOWNLOAD_PERMISSION_REQUEST = 4;
        /// <summary>
        /// Static chooser state that OnRequestPermissionsResult passes to PerformWebOpertation
        /// after the camera permission comes back.
        /// </summary>
        public static WebView _webView;
        public static IValueCallback _filePathCallback;
        public static WebChromeClient.FileChooserParams _fileChooserParams;
        /// <summary>
        /// Arguments of the last OnDownloadStart, kept so the download can continue after the
        /// permission dialog returns.
        /// </summary>
        private string dowwnloadurl, dowwnloaduserAgent, dowwnloadcontentDisposition, dowwnloadmimetype;
        /// <summary>
        /// Current event loaded in OnCreate; when null, the status bar and header keep their
        /// default colours.
        /// </summary>
        AllEvents _eventInfo;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // RequestWindowFeature must run before SetContentView, since window features cannot be
            // requested once content has been set.
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.WebviewLayout);
            // Every step below sits in this try; any exception shows its message as a toast and
            // leaves the activity partly set up.
            try
            {
                // A missing "textUrl" extra is null, so the Regex.Replace below throws and ends in
                // the outer catch.
                textUrl = Intent.GetStringExtra("textUrl");
                txtTitle = Intent.GetStringExtra("textTitle");
                brandId = Intent.GetStringExtra("BrandId");
                textUrl = Regex.Replace(textUrl, "http://", "http://", RegexOptions.IgnoreCase);
                textUrl = Regex.Replace(textUrl, "https://", "https://", RegexOptions.IgnoreCase);

                relative = FindViewById<RelativeLayout>(Resource.Id.relative);
                pdfRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.pdfRelativeLayout);
                pdfPlaceholderLoaderLayout = FindViewById<LinearLayout>(Resource.Id.pdfPlaceholderLoaderLayout);
                pdfImageLayout = FindViewById<RelativeLayout>(Resource.Id.pdfImageLayout);
                // Every later check, the PDF branch, the scheme handling and sharing, uses the
                // value returned here.
                textUrl =  Core.Utils.AdjustPdfUrl(textUrl);

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                txtShareIcon = FindViewById<TextView>(Resource.Id.txtShareIcon);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);

                // Blocks the UI thread on three async lookups in turn: app id, then event id for
                // that app, then the event row from the local database.
                int eventId = Core.HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
                int currentEventId = Core.HelperClasses.SecureStorageWrapper.GetEventId(eventId).Result;
                _eventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(currentEventId).Result;
                // The status bar keeps its default colour when the event is missing.
                if (_eventInfo != null)
                    Util.StatusBarColor(this, _eventInfo.CustomBrandingTheme);

                if (!string.IsNullOrEmpty(txtTitle))
                {
                    txtHeading.Text = txtTitle;
                }
                txtBackIcon.Text = "\uf104";
                txtShareIcon.Text = "\uf045";

                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtShareIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                // Color.ParseColor throws on a malformed colour string; the empty catch keeps any
                // colours applied before the failure and leaves the rest at their defaults.
                if (_eventInfo != null)
                {
                    try
                    {
                        txtBackIcon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                        RelativeTopNav.SetBackgroundColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryBackgroundColor));

                        txtHeading.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));

                        txtShareIcon.SetTextColor(Color.ParseColor(_eventInfo.CustomBrandingTheme.PrimaryFontColor));
                    }
                    catch (Exception ex) { }
                }


                // The back icon goes through OnBackPressed, which closes the activity with a slide
                // animation instead of stepping back through WebView history.
                txtBackIcon.Click += delegate {
                    OnBackPressed();
                };

                // Case-insensitive substring test, so a wrapper such as "viewer?url=x/a.pdf" also
                // counts as a PDF, not only URLs ending in ".pdf".
                if (textUrl.ToLower().Contains(".pdf"))
                {
                    // Invisible rather than Gone, so the WebView container keeps its place in the
                    // layout while the PDF panel is shown.
                    relative.Visibility = Android.Views.ViewStates.Invisible;

                    pdfRelativeLayout.Visibility = ViewStates.Visible;
                    pdfImage = FindViewById<ImageView>(Resource.Id.pdfimage);
                    pdfPlaceholder = FindViewById<ImageView>(Resource.Id.pdfPlaceholder);
                    pdfPlaceholderText = FindViewById<TextView>(Resource.Id.pdfPlaceholderText);
                    pdfPlaceholderLoaderLayout.Visibility = ViewStates.Visible;
                    Glide.With(this).Load(Resource.Drawable.event_placeholder_2).Into(pdfPlaceholder);
                    pdfPlaceholderText.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    pdfPlaceholderText.Text = "Loading preview...";
                    pdfIcon = FindViewById<TextView>(Resource.Id.picPdfText);
                    pdfIcon.SetTextColor(Color.ParseColor("#888888"));
                    pdfIcon.Text = "\uf1c1";
                    pdfIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    pdfLblTxt = FindViewById<TextView>(Resource.Id.pdfLblTxt);
                    pdfLblTxt.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                    pdfLblTxt.Text = Resources.GetString(Resource.String.pdfInfoMsg);
                    pdfLblSubTxt = FindViewById<TextView>(Resource.Id.pdfLblSubTxt);
                    pdfLblSubTxt.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    pdfLblSubTxt.Text = Resources.GetString(Resource.String.pdfInfoSubMsg);
                    // Thumbnail written by an earlier RenderAndCachePdfImage for the same brandId;
                    // building the File object does not check that the file exists.
                    File imgFile = new File(CacheDir, brandId + ".Webp");
                    if(imgFile != null)
                    {
                        // The loader is hidden at once and any cached thumbnail is shown right
                        // away; if none exists yet, the image stays empty until the background
                        // render posts its result.
                        pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                        Glide.With(this).Load(imgFile).Into(pdfImage);
                        RenderAndCachePdfImage(this, textUrl);
                    }
                    // Chooses the PDF address by splitting on "url=": the first part if it
                    // contains ".pdf", else the second. For "viewer?url=x/a.pdf" the parts are
                    // "viewer?" and "x/a.pdf", so "x/a.pdf" is opened. Only
                    // ActivityNotFoundException is caught here.
                    pdfImageLayout.Click += delegate {
                        try
                        {
                            string[] pdfUrlArry = textUrl.Split("url=");

                            string url = pdfUrlArry[0];

                            if (!url.ToLower().Contains(".pdf"))
                                url = pdfUrlArry[1];

                            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
                            Intent intent = new Intent(Intent.ActionView);
                            intent.SetFlags(ActivityFlags.ClearTop);
                            Intent intentp = Intent.CreateChooser(intent, "Open Pdf");
                            intent.SetDataAndType(uri, "application/pdf");
                            // ExtraInitialIntents puts the same view intent in the chooser's list
                            // alongside the apps that resolve it.
                            intentp.PutExtra(Intent.ExtraInitialIntents, intent);
                            StartActivity(intentp);
                        }
                        catch (ActivityNotFoundException e)
                        {
                            Toast.MakeText(this, "Error in opening the file", ToastLength.Long).Show();
                        }
                    };
                }
                else
                {
                    if (!textUrl.StartsWith("http://") && !textUrl.StartsWith("https://") && !textUrl.Contains("://"))
                    {
                        textUrl = $"https://{textUrl}";
                    }

                    // Any other scheme containing "://" goes to whichever app handles it, and the
                    // activity closes whether or not one is found. The return skips both the
                    // WebView setup and the share handler.
                    if (!textUrl.StartsWith("http://") && !textUrl.StartsWith("https://") && textUrl.Contains("://"))
                    {
                        var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(textUrl));
                        if (intent.ResolveActivity(PackageManager) != null)
                        {
                            StartActivity(intent);
                            Finish();
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.appleNotFount_text), ToastLength.Short).Show();
                            Finish();
                        }
                        return;
                    }
                    // The progress HUD stays up until MonkeyWebViewClient2.OnPageFinished
                    // dismisses it.
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.progressMsg), -1, CustomAndHudDialog.MaskType.Black);
                    relative.Visibility = Android.Views.ViewStates.Visible;
                    pdfRelativeLayout.Visibility = ViewStates.Invisible;
                
                    InformationWebView = FindViewById<WebView>(Resource.Id.InformationWebView);
                    imgViewBack = FindViewById<ImageView>(Resource.Id.imgViewBack);
                    imgViewForward = FindViewById<ImageView>(Resource.Id.imgViewForward);
                    imgRefresh = FindViewById<ImageView>(Resource.Id.imgRefresh);

                    InformationWebView.Settings.DomStorageEnabled = true;
                    InformationWebView.Settings.JavaScriptEnabled = true;
                    InformationWebView.Settings.BuiltInZoomControls = true;
                    InformationWebView.Settings.LoadWithOverviewMode = true;
                    InformationWebView.Settings.UseWideViewPort = true;
                    // Clearing the cache and turning caching off makes each visit fetch the page
                    // fresh.
                    InformationWebView.ClearCache(true);
                    InformationWebView.Settings.CacheMode = CacheModes.NoCache;
                    InformationWebView.LoadUrl(textUrl);
                    var webViewClient = new MonkeyWebViewClient2(this, imgViewBack, imgViewForward, imgRefresh);
                    InformationWebView.SetWebViewClient(webViewClient);
                    mWebChromeClient = new ActivityWebChromeClient(this);
                    InformationWebView.SetWebChromeClient(mWebChromeClient);
                    InformationWebView.SetDownloadListener(this);
                    InformationWebView.Settings.LoadWithOverviewMode = true;
                    InformationWebView.Settings.UseWideViewPort = true;
                    // Mixed-content compatibility mode is applied only on SDK levels above 21.
                    if ((int)Android.OS.Build.VERSION.SdkInt > 21)
                    {
                        InformationWebView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
                    }
                    imgViewBack.Click += (sender, e) =>
                    {
                        if (InformationWebView.CanGoBack())
                        {
                            InformationWebView.GoBack();
                        }
                    };

                    imgViewForward.Click += (sender, e) =>
                    {
                        if (InformationWebView.CanGoForward())
                        {
                            InformationWebView.GoForward();
                        }
                    };

                    imgRefresh.Click += (sender, e) =>
                    {
                        // IsLoading is kept by MonkeyWebViewClient2, so the same button stops a
                        // load in progress and otherwise reloads; its icon swaps to match.
                        if (webViewClient.IsLoading)
                            InformationWebView.StopLoading();
                        else
                            InformationWebView.Reload();
                    };
                }

                // Registered in the PDF and web branches alike; the non-web-scheme branch returns
                // before reaching it.
                txtShareIcon.Click += delegate
                {
                    string[] alertarray = { "Share", "Open in Browser" ,"Cancel"};
                    Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this, 3);
                    builder.SetTitle("Select action");
                    builder.SetItems(alertarray, (innersender, innerargs) =>
                    {
                        // Which is the index into alertarray: 0 shares, 1 opens in a browser, and
                        // 2 cancels without doing anything.
                        if (innerargs.Which == 2)
                            return;
                        // remove URL data
                        Uri url;
                        if (Uri.TryCreate(textUrl, UriKind.Absolute, out url) &&
                            (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps))
                        {
                            var query = System.Web.HttpUtility.ParseQueryString(url.Query);
                            if (query["url"] != null)
                            {
                                textUrl = query["url"];
                            }
                        }
                        Intent intent = new Intent();

                        if (innerargs.Which == 0)
                        {
                            intent.SetAction(Intent.ActionSend);
                            intent.PutExtra(Intent.ExtraText, textUrl);
                            intent.SetType("text/plain");
                        }
                        if (innerargs.Which == 1)
                        {
                            intent.SetAction(Intent.ActionView);
                            intent.SetData(Android.Net.Uri.Parse(textUrl));
                        }
                        // Both actions go through a chooser titled "Share", so the user always
                        // picks the target app.
                        StartActivity(Intent.CreateChooser(intent, "Share"));
                    });
                    builder.Show();
                };
            }
            catch (Exception ex)
            {
                // The raw exception message is what the user sees for any setup failure above.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        protected override void OnStop()
        {
            try
            {
                // Closing page, then renderer, then descriptor reverses the order the render task
                // opened them. Exceptions are swallowed, and the fields are not cleared.
                currentPage?.Close();
                pdfRenderer?.Close();
                parcelFileDescriptor?.Close();
            }
            catch (Exception ex)
            {

            }
            base.OnStop();
        }
        /// <summary>
        /// Public wrapper that only closes the activity.
        /// </summary>
        public void finishactivity()
        {
            Finish();
        }

        /// <summary>
        /// The lock and the Synchronized attribute cover only scheduling the task; the download and
        /// render run later on a pool thread after the lock is released.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        private  void RenderAndCachePdfImage(Context context, string externalUrl)
        {
            lock (this)
            {
                try
                {
                    // The task is not awaited, so the outer catch sees only what Task.Run itself
                    // throws and not failures inside the download or render.
                    Task.Run(async () =>
                    {
                        // Same split rule as the tap handler: use the part before "url=" if it
                        // mentions ".pdf", otherwise the part after it.
                        string[] pdfUrlArry = externalUrl.Split("url=");

                        if (pdfUrlArry != null && pdfUrlArry.Count() > 0)
                        {
                            string url = pdfUrlArry[0];
                            string fileName = string.Empty;

                            if (!url.ToLower().Contains(".pdf"))
                                url = pdfUrlArry[1];

                            // The temporary file name is the last "/" segment of the whole URL, so
                            // ".../docs/a.pdf" is saved as "a.pdf" in CacheDir and deleted once
                            // rendering is done.
                            fileName = externalUrl.Split("/").Last();
                            string uri = url;

                            File pdfFileName = new File(context.CacheDir, fileName); 

                            // The response body is read fully into memory and then written to the
                            // temporary file in one call.
                            Java.Net.URLConnection cn = new Java.Net.URL(uri).OpenConnection();
                            await cn.ConnectAsync();

                            Stream stream = cn.InputStream;

                            FileOutputStream os = new FileOutputStream(pdfFileName);

                            using (var streamReader = new StreamReader(stream))
                            {
                                using (MemoryStream memstream = new MemoryStream())
                                {
                                    streamReader.BaseStream.CopyTo(memstream);
                                    var data = memstream.ToArray();
                                    await os.WriteAsync(data);
                                }
                            }
                            stream.Close();
                            os.Close();

                            // PdfRenderer needs a seekable read-only descriptor, which is why the
                            // PDF is saved to a file first instead of being rendered from the
                            // stream.
                            parcelFileDescriptor = ParcelFileDescriptor.Open(pdfFileName, ParcelFileMode.ReadOnly);
                            if(parcelFileDescriptor != null)
                            {
                                pdfRenderer = new PdfRenderer(parcelFileDescriptor);
                                if(pdfRenderer!= null)
                                {
                                    // Any page left open by an earlier render is closed before
                                    // page 0 is opened, since a renderer allows only one open page
                                    // at a time.
                                    currentPage?.Close();
                                    currentPage = pdfRenderer.OpenPage(0);
                                    // The bitmap takes the page's reported width and height; only
                                    // the first page becomes the preview.
                                    Bitmap bitmap = Bitmap.CreateBitmap(currentPage.Width, currentPage.Height, Bitmap.Config.Argb8888);
                                    currentPage.Render(bitmap, null, null, PdfRenderMode.ForDisplay);

                                    // Same file name that OnCreate checks, so the next open of
                                    // this brand shows the thumbnail at once.
                                    File imgFile = new File(context.CacheDir, brandId + ".Webp");
                                    FileStream fileStream = new FileStream(imgFile.Path, System.IO.FileMode.OpenOrCreate);
                                    // Compressed as WebP at quality 25 to keep the cached
                                    // thumbnail small.
                                    await bitmap.CompressAsync(Bitmap.CompressFormat.Webp, 25, fileStream);
                                    fileStream.Close();

                                    // View changes must run on the UI thread. The IsDestroyed
                                    // check stops Glide from loading into an activity that closed
                                    // while the task ran.
                                    RunOnUiThread(() => {
                                        pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                                        if (!IsDestroyed)
                                            Glide.With(this).Load(imgFile).Into(pdfImage);
                                        // Deletion is requested only for when the VM exits, so the
                                        // thumbnail stays available for later opens during this
                                        // process.
                                        imgFile.DeleteOnExit();
                                    });
                                }
                            }
                            // The downloaded PDF is removed even when the descriptor or renderer
                            // could not be created.
                            pdfFileName.Delete();
                        }
                    });
                } catch(Exception ex)
                {
                    Toast.MakeText(this, "pdf url not parsed correctly.", ToastLength.Long).Show();
                }
            }
        }

        /// <summary>
        /// Forwarding to the WebView pauses its extra processing while the activity is in the
        /// background; in PDF mode there is no WebView.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (InformationWebView != null)
                InformationWebView.OnPause();
        }
        protected override void OnResume()
        {
            base.OnResume();
            if (InformationWebView != null)
                InformationWebView.OnResume();
        }
        /// <summary>
        /// Closes the activity outright with a slide-out animation; page history is reached only
        /// through the in-page back arrow.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        /// <summary>
        /// Keeps the back, forward and refresh icons in step with the WebView and sends some URLs
        /// to other apps instead of loading them.
        /// </summary>
        class MonkeyWebViewClient2 : WebViewClient
        {
            ImageView _imgViewBack;
            ImageView _imgViewForward;
            ImageView _imgRefresh;
            Context context;
            /// <summary>
            /// True between OnPageStarted and OnPageFinished; the refresh button's click handler
            /// reads it to decide between stop and reload.
            /// </summary>
            internal bool IsLoading;

            public MonkeyWebViewClient2(Context context, ImageView imgViewBack, ImageView imgViewForward, ImageView imgRefresh)
            {
                _imgViewBack = imgViewBack;

                _imgViewForward = imgViewForward;

                _imgRefresh = imgRefresh;

                this.context = context;
            }
            /// <summary>
            /// While a page loads, the refresh icon becomes a cancel icon, and each arrow shows
            /// active or grey according to the history available.
            /// </summary>
            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                _imgRefresh.SetImageResource(Resource.Drawable.event_Cancel_icon);

                if (view.CanGoBack())
                {
                    _imgViewBack.SetImageResource(Resource.Drawable.arrow_left);
                }
                else
                {
                    _imgViewBack.SetImageResource(Resource.Drawable.arrow_left_grey_icon);
                }

                if (view.CanGoForward())
                {
                    _imgViewForward.SetImageResource(Resource.Drawable.arrow_right);
                }
                else
                {
                    _imgViewForward.SetImageResource(Resource.Drawable.arrow_right_grey_icon);
                }

                IsLoading = true;
            }
            /// <summary>
            /// Repeats the arrow update, because history can change during the load, and restores
            /// the refresh icon.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                _imgRefresh.SetImageResource(Resource.Drawable.event_Refresh_icon);
                if (view.CanGoBack())
                {
                    _imgViewBack.SetImageResource(Resource.Drawable.arrow_left);
                }
                else
                {
                    _imgViewBack.SetImageResource(Resource.Drawable.arrow_left_grey_icon);
                }

                if (view.CanGoForward())
                {
                    _imgViewForward.SetImageResource(Resource.Drawable.arrow_right);
                }
                else
                {
                    _imgViewForward.SetImageResource(Resource.Drawable.arrow_right_grey_icon);
                }

                IsLoading = false;
                // The page title is used only when the intent supplied no heading.
                if (string.IsNullOrEmpty(txtTitle) && !string.IsNullOrEmpty(view.Title))
                {
                    txtHeading.Text = view.Title;
                }
                // Runs a script in the loaded page that rewrites its first viewport meta tag to
                // allow zooming up to 10x.
                var js = "javascript:document.getElementsByName('viewport')[0].setAttribute('content', 'initial-scale=1.0,maximum-scale=10.0');";
                view.LoadUrl(js);
                // Dismissed on every finished page, which ends the HUD shown in OnCreate.
                CustomAndHudDialog.Shared.Dismiss();
            }

            /// <summary>
            /// Returning true stops the WebView from loading the URL itself; returning false,
            /// including after any swallowed exception, lets it load normally.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                try
                {
                    // For this one host the link is not resolved by URL: the fixed package's
                    // launch intent is started, or its store listing when the package is not
                    // installed, and the activity then closes.
                    if (request.Url.Host.Equals("launch.gotowebinar.com"))
                    {
                        var launchIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(request.Url.ToString()));
                        if (launchIntent != null)
                        {
                            view.StopLoading();
                            try
                            {
                                // Since this is hard link of GoTo Webinar in that case we have on choice to launch the App and bypass url specification.
                                Intent intent = context.PackageManager.GetLaunchIntentForPackage("com.logmein.gotowebinar");

                                if (intent == null)
                                {
                                    string appName = "com.logmein.gotowebinar";
                                    string appPackageName = "market://details?id=" + appName;
                                    var intent1 = new Intent(Intent.ActionView, Android.Net.Uri.Parse(appPackageName));
                                    context.StartActivity(intent1);
                                }
                                else
                                {
                                    context.StartActivity(intent);
                                }

                                ((WebviewActivity)context).Finish();
                            }
                            catch (ActivityNotFoundException ex)
                            {
                                Toast.MakeText(context, context.Resources.GetString(Resource.String.appleNotFount_text), ToastLength.Short).Show();
                            }
                            catch (Exception e)
                            { }
                            return true;
                        }
                    }
                    else if (!request.Url.ToString().StartsWith("http://") && !request.Url.ToString().StartsWith("https://") && request.Url.ToString().Contains("://"))
                    {
                        try
                        {
                            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(request.Url.ToString()));
                            intent.AddFlags(ActivityFlags.RequireNonBrowser);
                            context.StartActivity(intent);
                            ((WebviewActivity)context).Finish();
                        }
                        catch (ActivityNotFoundException ex)
                        {
                            Toast.MakeText(context, context.Resources.GetString(Resource.String.appleNotFount_text), ToastLength.Short).Show();
                        }
                        catch (Exception e)
                        { }
                        return true;
                    }

                    if (request.Url.ToString().StartsWith("https://play.google.com/store/apps/details?id"))
                    {
                        string appName = request.Url.ToString().ToString().Split("?id=")[1].Split("&")[0];
                        string appPackageName = "market://details?id=" + appName;
                    
                        var intent1 = new Intent(Intent.ActionView, Android.Net.Uri.Parse(appPackageName));
                        var resolveList = context.PackageManager.QueryIntentActivities(intent1, (PackageInfoFlags)PackageManager.MatchDefaultOnly).ToList();
                        if (resolveList != null && resolveList.Count > 0)
                        {
                            context.StartActivity(intent1);
                        }
                        else
                        {
                            Toast.MakeText(context, context.Resources.GetString(Resource.String.appleNotFount_text), ToastLength.Short).Show();
                        }
                        return true;
                    }

                }
                catch (Exception ex) {

                }


                return false;
            }
        }

        /// <summary>
        /// Attaches the context returned by LocaleHelper.onAttach instead of the raw base context.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            Context langContext = LocaleHelper.onAttach(@base);
            base.AttachBaseContext(langContext);
        }


        /// <summary>
        /// Completes file-chooser requests by passing the chosen URIs to the callbacks that
        /// ActivityWebChromeClient keeps in static fields; SDK 21 and later use the array callback,
        /// and older versions use the single-URI one.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Android.Net.Uri[] results = null;
                //Check if response is positive
                if (resultCode == Result.Canceled)
                {
                    if (ActivityWebChromeClient.file_path != null)
                    {
                        ActivityWebChromeClient.file_path.OnReceiveValue(null);
                    }
                    return;
                }
                // With no clip data or data string but a stored picUri, the result is the camera
                // capture. Otherwise every clip item is returned for multi-select, or the single
                // data string is parsed.
                if ((int)resultCode == (int)Result.Ok)
                {
                    if (requestCode == ActivityWebChromeClient.file_req_code)
                    {
                        if (null == ActivityWebChromeClient.file_path)
                        {
                            return;
                        }

                        ClipData clipData;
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

                        if (clipData == null && stringData == null && ActivityWebChromeClient.picUri != null)
                        {
                            results = new Android.Net.Uri[] { ActivityWebChromeClient.picUri };
                        }
                        else
                        {
                            if (clipData != null)
                            {
                                // checking if multiple files selected or not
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

                // Reached for every result that is not cancelled; results stays null unless an OK
                // result for the chooser request was read above. Clearing file_path afterwards
                // means each callback gets exactly one answer.
                ActivityWebChromeClient.file_path.OnReceiveValue(results);
                ActivityWebChromeClient.file_path = null;

            }
            else
            {
                if (requestCode == ActivityWebChromeClient.file_req_code)
                {
                    if (null == ActivityWebChromeClient.file_data) return;
                    // A null intent or a non-OK result gives the old-style callback a null URI.
                    Android.Net.Uri result = data == null || resultCode != Result.Ok ? null : data.Data;
                    ActivityWebChromeClient.file_data.OnReceiveValue(result);
                    ActivityWebChromeClient.file_data = null;
                }
            }
        }

        /// <summary>
        /// Routes permission results: the chooser request re-checks the camera before re-running
        /// the file chooser, and the download request resumes the saved download. Any other code
        /// goes to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == ActivityWebChromeClient.PERMISSION_REQUEST)
            {
                bool hasPermission = true;

                // A single denied permission in the batch counts as a refusal and leads to the
                // settings prompt at the end.
                foreach (Permission grantResult in grantResults)
                {
                    if (grantResult == global::Android.Content.PM.Permission.Denied)
                    {
                        hasPermission = false;
                    }
                }

                if (hasPermission)
                {
                    // Only with the camera granted does the chooser run again, using the static
                    // webview, callback and params.
                    if (CheckCallingOrSelfPermission(Manifest.Permission.Camera) == global::Android.Content.PM.Permission.Granted)
                    {
                        mWebChromeClient.PerformWebOpertation(_webView, _filePathCallback, _fileChooserParams);
                    }
                    else if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
                    {
                        SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.cameraOnPermission));
                    }
                    else
                    {
                        // The list holds at most the camera permission, requested under
                        // CAMERA_REQUEST.
                        List<string> needPermissionList = new List<string>();
                        if (CheckCallingOrSelfPermission(Manifest.Permission.Camera) != global::Android.Content.PM.Permission.Granted)
                        {
                            needPermissionList.Add(Manifest.Permission.Camera);
                        }
                        ActivityCompat.RequestPermissions(this, needPermissionList.ToArray(), ActivityWebChromeClient.CAMERA_REQUEST);
                    }
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.cameraOnPermission));
                }
            }
            else if (requestCode == DOWNLOAD_PERMISSION_REQUEST)
            {
                // A denied storage permission ends the flow quietly; nothing is downloaded.
                if (CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == global::Android.Content.PM.Permission.Granted)
                {
                    DownloadWebContent(dowwnloadurl, dowwnloaduserAgent, dowwnloadcontentDisposition, dowwnloadmimetype);
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }
        private void BackIconClick(object? sender, EventArgs e)
        {
            OnBackPressed();
        }
        /// <summary>
        /// Same logic as the PDF tap lambda in OnCreate: opens the part of textUrl that names the
        /// PDF in a chooser of PDF viewers.
        /// </summary>
        private void PdfImageLayoutClick(object? sender, EventArgs e)
        {
            try
            {
                string[] pdfUrlArry = textUrl.Split("url=");

                string url = pdfUrlArry[0];

                if (!url.ToLower().Contains(".pdf"))
                    url = pdfUrlArry[1];

                Android.Net.Uri uri = Android.Net.Uri.Parse(url);
                Intent intent = new Intent(Intent.ActionView);
                intent.SetFlags(ActivityFlags.ClearTop);
                Intent intentp = Intent.CreateChooser(intent, "Open Pdf");
                intent.SetDataAndType(uri, "application/pdf");
                intentp.PutExtra(Intent.ExtraInitialIntents, intent);
                StartActivity(intentp);
            }
            catch (ActivityNotFoundException ex)
            {
                Toast.MakeText(this, "Error in opening the file", ToastLength.Long).Show();
            }
        }
        private void BackButtonClick(object? sender, EventArgs e)
        {
            if (InformationWebView.CanGoBack())
            {
                InformationWebView.GoBack();
            }
        }
        private void ForwardButtonClick(object? sender, EventArgs e)
        {
            if (InformationWebView.CanGoForward())
            {
                InformationWebView.GoForward();
            }
        }
        /// <summary>
        /// Unlike the refresh lambda in OnCreate, this always reloads, even while a page is
        /// loading.
        /// </summary>
        private void RefreshButtonClick(object? sender, EventArgs e)
        {
            InformationWebView.Reload();
        }
        /// <summary>
        /// Same dialog as the share lambda in OnCreate, including the permanent rewrite of textUrl
        /// to the inner "url" value.
        /// </summary>
        private void ShareIconClick(object? sender, EventArgs e)
        {
            string[] alertarray = { "Share", "Open in Browser" ,"Cancel"};
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this, 3);
            builder.SetTitle("Select action");
            builder.SetItems(alertarray, (innersender, innerargs) =>
            {
                if (innerargs.Which == 2)
                    return;
                // remove URL data
                Uri url;
                if (Uri.TryCreate(textUrl, UriKind.Absolute, out url) &&
                    (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps))
                {
                    var query = System.Web.HttpUtility.ParseQueryString(url.Query);
                    if (query["url"] != null)
                    {
                        textUrl = query["url"];
                    }
                }
                Intent intent = new Intent();

                if (innerargs.Which == 0)
                {
                    intent.SetAction(Intent.ActionSend);
                    intent.PutExtra(Intent.ExtraText, textUrl);
                    intent.SetType("text/plain");
                }
                if (innerargs.Which == 1)
                {
                    intent.SetAction(Intent.ActionView);
                    intent.SetData(Android.Net.Uri.Parse(textUrl));
                }
                StartActivity(Intent.CreateChooser(intent, "Share"));
            });
            builder.Show();
        }
        /// <summary>
        /// The arguments are saved before the permission check so OnRequestPermissionsResult can
        /// start the same download once storage access is granted. Any exception is swallowed.
        /// </summary>
        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            try
            {
                dowwnloadurl = url;
                dowwnloaduserAgent = userAgent;
                dowwnloadcontentDisposition = contentDisposition;
                dowwnloadmimetype = mimetype;

                if (CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                {
                    DownloadWebContent(dowwnloadurl, dowwnloaduserAgent, dowwnloadcontentDisposition, dowwnloadmimetype);
                }
                else
                {
                    // List of permissions that are not available. Used to request the missing ones from a 
                    // user at once below.
                    List<string> needPermissionList = new List<string>();
       
                    // At most the storage permission is added, and it is requested under
                    // DOWNLOAD_PERMISSION_REQUEST.
                    if (CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                    {
                        needPermissionList.AddRange(new List<string> { Manifest.Permission.WriteExternalStorage });
                    }
                   
                    // Request all missing permissions at once
                    ActivityCompat.RequestPermissions(this, needPermissionList.ToArray(), DOWNLOAD_PERMISSION_REQUEST);
                }
            }catch(Exception ex)
            {

            }
        }
        /// <summary>
        /// Hands the file to the system DownloadManager, so the transfer continues outside this
        /// activity, and saves it in the public Downloads folder.
        /// </summary>
        private void DownloadWebContent(string dowwnloadurl, string dowwnloaduserAgent, string dowwnloadcontentDisposition, string dowwnloadmimetype)
        {
            DownloadManager.Request request = new DownloadManager.Request(Android.Net.Uri.Parse(dowwnloadurl));
            request.SetMimeType(dowwnloadmimetype);
            //------------------------COOKIE!!------------------------
            string cookies = CookieManager.Instance.GetCookie(dowwnloadurl);
            request.AddRequestHeader("cookie", cookies);
            //------------------------COOKIE!!------------------------
            request.AddRequestHeader("User-Agent", dowwnloaduserAgent);
            request.SetDescription("Downloading File...");
            // URLUtil.GuessFileName picks the name from the URL, Content-Disposition and MIME
            // type; the same name is used for the title and the saved file.
            request.SetTitle(URLUtil.GuessFileName(dowwnloadurl, dowwnloadcontentDisposition, dowwnloadmimetype));
            // The system notification shows while the download runs and stays after it completes.
            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, URLUtil.GuessFileName(dowwnloadurl, dowwnloadcontentDisposition, dowwnloadmimetype));
            DownloadManager dManager = (DownloadManager)GetSystemService(Context.DownloadService);
            dManager.Enqueue(request);
            Toast.MakeText(this, "Downloading File", ToastLength.Long).Show();
        }
    }
}
