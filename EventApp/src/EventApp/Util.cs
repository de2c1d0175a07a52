/*
 * Static Android helpers used across the app's activities: keyboard control, screen-size and
 * orientation checks, dp/sp conversion, status-bar colouring from stored branding,
 * HTML-to-clickable-link rendering, advertisement banners, file downloads, deep-link parsing, time
 * and month formatting, and JSON passing through intents. Methods that need stored data call the
 * SQL clients with DBManagerParams and block on .Result, so they run synchronously on the caller's
 * thread. The link helpers work in two stages: HTML is rendered to a SpannableStringBuilder, then
 * link spans are placed at character offsets computed on that rendered text. Most methods catch
 * their own exceptions and write them to the console, so failures show up as missing styling or
 * links rather than crashes.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.Core.Content;
using Bumptech.Glide;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.Core;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using Java.Lang;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Platforms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Uri = Android.Net.Uri;
using Activity = Android.App.Activity;

namespace EventApp
{


    public static partial class Util
    {
        /// <summary>
        /// Public mutable scale settings; nothing in this class reads them, and any code can change
        /// them for the whole process.
        /// </summary>
        public static double FontScaleFactor = 1.09;
        public static float TabFontScaleFactor = 1.5f;
        public static float TabThresholdScaleFactor = 1.3f;
        public static float MobileThresholdScaleFactor = 1.4f;

        /// <summary>
        /// //*********getDBManagerParams
        /// </summary>
        public static DBManagerParams DBManagerParams
        {
            // A new DBManagerParams is built on every read from the current app id and three
            // networking URLs, so later changes to those values show up on the next call without
            // any cache reset.
            get { return new DBManagerParams(Core.Utils.GetCurrentAppId.Value, HelperClasses.Networking.ManageUrl, HelperClasses.Networking.Url, HelperClasses.Networking.PollURL, MobilieOperationSystem.Android); }
        }

        /// <summary>
        /// Process-wide public flags; they are never reset in this class, so a value set by one
        /// screen stays until some code clears it.
        /// </summary>
        public static bool isSegmentUpdated = false;
        public static bool IsShowOkDialogOnScannerClose = false;

        public static bool IsComeFromPush = false;


        /// <summary>
        /// Flags value 0 requests the keyboard with no extra behaviour; the view should be
        /// focusable and on screen for the request to take effect.
        /// </summary>
        public static void ShowKeyBoard(View EditText, Activity ctx)
        {
            InputMethodManager imm = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
            imm.ShowSoftInput(EditText, 0);
        }
        /// <summary>
        /// Hiding works through the view's window token, so the view must be attached to a window
        /// at the time of the call.
        /// </summary>
        public static void HideKeyBoard(View EditText, Activity ctx)
        {
            InputMethodManager imm = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(EditText.WindowToken, 0);
        }
        /// <summary>
        /// Picks orientation from the screen-size bucket: Large screens follow the sensor, while
        /// Normal, Small, XLarge and undefined all end in Portrait.
        /// </summary>
        public static Android.Content.PM.ScreenOrientation SetOrientation()
        {
            var context = global::Android.App.Application.Context;

            // Masking ScreenLayout with SizeMask isolates the size bits from the other layout
            // flags packed into the same integer.
            if ((((int)context.Resources.Configuration.ScreenLayout &
                   (int)global::Android.Content.Res.ScreenLayout.SizeMask) ==
                      (int)global::Android.Content.Res.ScreenLayout.SizeLarge))
            {
                return Android.Content.PM.ScreenOrientation.Sensor;
            }
            else if (((int)context.Resources.Configuration.ScreenLayout & (int)global::Android.Content.Res.ScreenLayout.SizeMask) == (int)global::Android.Content.Res.ScreenLayout.SizeNormal)
            {
                return Android.Content.PM.ScreenOrientation.Portrait;
            }
            return Android.Content.PM.ScreenOrientation.Portrait;

        }
        /// <summary>
        /// Enqueues a download of uriString through the system DownloadManager, showing a
        /// notification when it completes.
        /// </summary>
        public static void DownloadPhotos(Activity activity, string uriString)
        {
            if (isDownloadManagerAvailable(activity.ApplicationContext))
            {

                // Everything after the first 48 characters becomes the file name, so uriString
                // must be at least 48 characters or Substring throws before any request is built.
                string photoName = uriString.Substring(48);
                Android.App.DownloadManager.Request request = new Android.App.DownloadManager.Request(Android.Net.Uri.Parse(uriString));
                request.SetDescription("Ixvovik photo download");
                request.SetTitle(photoName + ".png");
                // Media scanning and the completion notification are applied only from Honeycomb
                // on.
                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Honeycomb)
                {
                    request.AllowScanningByMediaScanner();
                    request.SetNotificationVisibility(Android.App.DownloadVisibility.VisibleNotifyCompleted);
                }
                // The saved file lands in the public Downloads folder as "sample" + name + ".png",
                // while the notification title omits the "sample" prefix.
                request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, "sample" + photoName + ".png");


                // get download service and enqueue file
                Android.App.DownloadManager manager = (Android.App.DownloadManager)activity.GetSystemService(Context.DownloadService);
                manager.Enqueue(request);
            }

        }

        /// <summary>
        /// Reports whether the system download manager can be used: false below API 9, otherwise
        /// true if the Downloads UI activity resolves or the device runs above Lollipop (API 22 and
        /// up).
        /// </summary>
        public static bool isDownloadManagerAvailable(Context context)
        {
            try
            {
                if ((int)Build.VERSION.SdkInt < 9)
                {
                    return false;
                }
                Intent intent = new Intent(Intent.ActionMain);
                intent.AddCategory(Intent.CategoryLauncher);
                // Targets the explicit Downloads list activity; on older devices its absence means
                // the download provider is not installed.
                intent.SetClassName("com.android.providers.downloads.ui", "com.android.providers.downloads.ui.DownloadList");
                var list = context.PackageManager.QueryIntentActivities(intent,
                    Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
                // Example: on API 21 with no matching activity the result is false; on API 23 it
                // is true even with an empty list.
                return list.Count > 0 || (int)Build.VERSION.SdkInt > (int)global::Android.OS.BuildVersionCodes.Lollipop;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                // Any failure while querying the package manager is treated as unavailable.
                return false;
            }
        }

        /// <summary>
        /// Fills the advertisement bar for an event: picks one stored advertisement at random,
        /// loads its banner and, when it has a usable page URL, makes the banner open that page.
        /// </summary>
        public static void GenerateAdvertisement(Context context, List<EventAdvertisements> eventAdvertisements, int eventId, ImageView imgAdvertise, LinearLayout linearLayoutbottom, string authToken)
        {
            // The list is reloaded from the local database for eventId and overwrites the
            // passed-in list; .Result blocks until the query completes.
            eventAdvertisements = RenleDexSQLClient.GetInstance(DBManagerParams)
                                        .GetRecords<EventAdvertisements>(x => x.EventId == (eventId))
                                        .Result;
            // The random index is used as-is, and a negative value hides the whole bar.
            int random = Core.Utils.getRandom(eventAdvertisements.Count);
            try
            {
                if (random < 0)
                {
                    linearLayoutbottom.Visibility = ViewStates.Gone;
                }
                else
                {
                    linearLayoutbottom.Visibility = ViewStates.Visible;
                    // A null or empty BannerUrl shows the bundled 16:9 placeholder image instead
                    // of loading anything.
                    if (string.IsNullOrEmpty(eventAdvertisements[random].BannerUrl))
                    {
                        imgAdvertise.SetImageResource(Resource.Drawable.default_image_16x9);
                    }
                    else
                    {
                        // Glide loads the URL-decoded banner asynchronously and shows the same
                        // placeholder until the image arrives.
                        Glide.With(context)
                         .Load(WebUtility.UrlDecode(eventAdvertisements[random].BannerUrl))
                         .Placeholder(Resource.Drawable.default_image_16x9)
                         .Into(imgAdvertise);
                    }

                    if (!string.IsNullOrWhiteSpace(eventAdvertisements[random].PageUrl))
                    {
                        var url = eventAdvertisements[random].PageUrl;

                        // A scheme is prefixed only to check the URL parses as absolute; the
                        // WebView still receives PageUrl as stored.
                        if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                            !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                        {
                            url = "https://" + url;
                        }
                        if (System.Uri.TryCreate(url, UriKind.Absolute, out var uriResult))
                        {
                            // The handler captures random and the list, so each click reports and
                            // opens the same advertisement chosen here.
                            imgAdvertise.Click += (sender, e) =>
                            {
                                // Click reporting and points are attempted only with a network
                                // connection, but the page opens either way.
                                if (HelperClasses.Networking.IsNetworkAvailable(context))
                                {
                                    // The API call and points award run on a background task and
                                    // are not awaited, so the page opens without waiting for them.
                                    Task.Run(async () =>
                                    {
                                        await APIClient.getInstance().ReportAdvertisementClick(authToken, eventAdvertisements[random].id);
                                        if (GamificationClass.Instance.GetIfGamificationEnabled(eventId))
                                        {
                                            // Each click awards 10 points, keyed by the
                                            // advertisement id converted to a string.
                                            await GamificationClass.Instance.EarnPoints(authToken, 10, Convert.ToString(eventAdvertisements[random].id), eventId);

                                            if (GamificationClass.Instance.IsAThresHoldAchieved(eventId))
                                            {

                                                // The rewards toast appears only after points are
                                                // earned and a threshold check reports success,
                                                // which requires context to be an Activity.
                                                CustomToastMessageRewards.DisplayRewardsToast((Activity)context);
                                            }
                                        }
                                    });
                                }
                                Intent intent = new Intent(context, typeof(WebviewActivity));
                                intent.PutExtra("textUrl", eventAdvertisements[random].PageUrl);
                                context.StartActivity(intent);
                                ((Activity)context).OverridePendingTransition(Resource.Animation.anim_left_in, Resource.Animation.anim_left_out);
                            };
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.PrintWithDetails();
            }
        }


        /// <summary>
        /// Finds HTML anchors with valid href values and works out where each anchor's visible text
        /// will sit in the rendered text, returning one Span per anchor with its href-bound
        /// LinkSpan.
        /// </summary>
        private static List<Span> GetPlaceholders(Context context, string text)
        {
            var htmlContent = new System.Text.StringBuilder(text);
            var ret = new List<Span>();
            // Captures the href value in either quote style and the inner anchor content;
            // Singleline lets an anchor span line breaks.
            var regex = new Regex("(<a.*?href=(\"|')(?<href>.*?)(\"|').*?>(?<value>.*?)</a>)", RegexOptions.Singleline);
            var matches = regex.Matches(text);
            // Matches are walked from last to first so that replacing one anchor with a GUID never
            // shifts the stored indexes of the earlier matches still to be processed.
            for (int i = matches.Count - 1; i >= 0; i--)
            {

                // Anchors whose href fails the URL check are left in the HTML untouched and get no
                // Span.
                if (Core.Utils.IsURLValid(matches[i].Groups["href"].Value))
                {
                    htmlContent.Remove(matches[i].Index, matches[i].Length);
                    var guid = Guid.NewGuid();
                    htmlContent.Insert(matches[i].Index, guid);
                    var linkSpan = new LinkSpan(context, matches[i].Groups["href"].Value);
                    // Inner tags in the anchor content are stripped, so "<b>Go</b>" becomes the
                    // link text "Go".
                    var span = new Span { Guid = guid.ToString(), Text = Regex.Replace(matches[i].Groups["value"].Value, @"<.*?>", string.Empty), LinkSpan = linkSpan };
                    ret.Add(span);
                }
            }
            // The backward walk collected spans last-first, so reversing restores document order,
            // which the position loop below depends on.
            ret.Reverse();
            // Rendering the GUID-marked HTML converts entities and drops tags, giving the same
            // plain text the caller will display, with each GUID standing in for its link text.
            var TextChars = (SpannableStringBuilder)Html.FromHtml(htmlContent.ToString());
            var chars = new char[TextChars.Length()];
            TextChars.GetChars(0, TextChars.Length(), chars, 0);
            var strg = new string(chars);
            foreach (var link in ret)
            {
                // Each GUID is located in the text as it stands after earlier GUIDs were swapped
                // for their link text.
                link.Start = strg.IndexOf(link.Guid);
                // Trailing whitespace is excluded from the link length, so a link text "Go "
                // covers only two characters.
                link.End = link.Start + link.Text.TrimEnd().Length;
                // Swapping the 36-character GUID for the real text keeps later offsets correct;
                // for a two-character link text the rest of the string shifts left by 34
                // characters, matching the displayed text.
                strg = strg.Replace(link.Guid.ToString(), link.Text);
            }
            return ret;
        }


        /// <summary>
        /// Renders HTML into textView with two kinds of links: bare web URLs found in the rendered
        /// text, and anchors whose positions GetPlaceholders computed.
        /// </summary>
        public static void MakeUrlsClickable(TextView textView, Context context, string text)
        {
            try
            {
                // This method will create place-holders in the source string for the clickable links
                // This returns the parsed URLs and where they should be placed on the final character
                // array of text.
                var placeholders = GetPlaceholders(context, text);
                // URL detection runs on a lower-cased copy, while characters and spans come from
                // the original-case copy; the two are assumed to have equal lengths so offsets
                // match.
                var htmlLowerCase = (SpannableStringBuilder)Html.FromHtml(text.ToString().ToLower());
                var htmlOrigCase = (SpannableStringBuilder)Html.FromHtml(text.ToString());

                // This will 'link-ify' all the URLs in the text
                Linkify.AddLinks(htmlLowerCase, MatchOptions.WebUrls);
                var TextSpans = htmlLowerCase.GetSpans(0, htmlLowerCase.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));
                var urls = new List<Span>();

                foreach (var span in TextSpans)
                {
                    var start = htmlLowerCase.GetSpanStart(span);
                    var end = htmlLowerCase.GetSpanEnd(span);
                    // The buffer holds exactly the span's characters, so agentUrl is the URL text
                    // alone.
                    var chars = new char[end - start];
                    // Copying from the original-case text keeps the URL's original capitals for
                    // the LinkSpan target.
                    htmlOrigCase.GetChars(start, end, chars, 0);
                    var agentUrl = new string(chars);

                    var linkSpan = new LinkSpan(context, agentUrl);
                    urls.Add(new Span() { Start = start, End = end, LinkSpan = linkSpan });
                }
                foreach (var url in urls)
                {
                    // ExclusiveExclusive keeps text inserted at either edge out of the link.
                    htmlOrigCase.SetSpan(url.LinkSpan, url.Start, url.End, SpanTypes.ExclusiveExclusive);
                }
                foreach (var holder in placeholders)
                {
                    // Any URLSpan already covering an anchor's range, such as the one HTML
                    // rendering created for the anchor, is looked up so the first one found can be
                    // removed before the anchor's own LinkSpan is added.
                    var tempUrlSpans = htmlOrigCase.GetSpans(holder.Start, holder.End, Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));
                    if (tempUrlSpans != null && tempUrlSpans.Length > 0)
                    {
                        htmlOrigCase.RemoveSpan(tempUrlSpans[0]);
                    }
                    var currentLength = htmlOrigCase.Length();
                    // A range that runs past the text end is cut back to the end; if even the
                    // start is beyond the end, the anchor gets no link.
                    if (holder.End <= currentLength)
                    {
                        htmlOrigCase.SetSpan(holder.LinkSpan, holder.Start, holder.End, SpanTypes.ExclusiveExclusive);
                    }
                    else if (holder.Start <= currentLength)
                    {
                        htmlOrigCase.SetSpan(holder.LinkSpan, holder.Start, currentLength,
                                SpanTypes.ExclusiveExclusive);
                    }
                }
                // Setting the buffer as Spannable keeps the spans attached in the view.
                textView.SetText(htmlOrigCase, TextView.BufferType.Spannable);
            }
            catch (System.Exception e)
            {
                // Any failure leaves the TextView unchanged and is only written to the console.
                System.Console.WriteLine(e.Message);
            }
        }


        /// <summary>
        /// Multiplies by the display density; for example 16 dp at density 2.0 gives 32 px.
        /// </summary>
        public static float DipToPixels(Context context, float dipValue)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dipValue, metrics);
        }

        /// <summary>
        /// Uses the scaled density, which includes the user's font-size setting; at scaled density
        /// 3.3, 10 gives 33 px.
        /// </summary>
        public static float DipToScalablePixels(Context context, float dipValue)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Sp, dipValue, metrics);
        }




        #region color

        /// <summary>
        /// Weights the channels 0.299/0.587/0.114 into a brightness from 0 to 255 and calls the
        /// colour dark when 1 - brightness/255 exceeds 0.2, that is when brightness is below 204.
        /// White (255,255,255) gives 0 and is light; grey (200,200,200) gives about 0.216 and is
        /// dark; exactly 204 gives 0.2 and is light.
        /// </summary>
        public static bool IsColorDark(this Color color)
        {
            var contrast = 1 - ((0.299 * color.R) + (0.587 * color.G) + (0.114 * color.B)) / 255;
            return !(contrast <= 0.2);
        }


        #endregion

        /// <summary>
        /// Infers the navigation bar's size by comparing the app's usable area with the full screen
        /// size; the bar is assumed to sit on the right when width differs, else at the bottom.
        /// </summary>
        public static Point GetNavigationBarSize(Context context)
        {
            Point appUsableSize = GetAppUsableScreenSize(context);
            Point realScreenSize = GetRealScreenSize(context);

            // A zero size from either call, as GetRealScreenSize returns below API 14, is treated
            // as no navigation bar.
            if (appUsableSize.X == 0 && appUsableSize.Y == 0 || realScreenSize.X == 0 && realScreenSize.Y == 0)
            {
                return new Point();
            }
            // navigation bar on the right
            else if (appUsableSize.X < realScreenSize.X)
            {
                // Example: real 2400x1080 and usable 2274x1080 give a right-side bar of (126, 0).
                return new Point(realScreenSize.X - appUsableSize.X, 0);
            }
            // navigation bar at the bottom
            else if (appUsableSize.Y < realScreenSize.Y)
            {
                // Example: real 1080x2400 and usable 1080x2274 give a bottom bar of (0, 126).
                return new Point(0, realScreenSize.Y - appUsableSize.Y);
            }
            // navigation bar is not present
            else
            {
                return new Point();
            }
        }

        /// <summary>
        /// Display.GetSize reports the area available to the app, which leaves out system
        /// decorations such as the navigation bar.
        /// </summary>
        public static Point GetAppUsableScreenSize(Context context)
        {
            Display display = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay;
            var size = new Point();
            display.GetSize(size);
            return size;
        }

        /// <summary>
        /// Returns the full physical display size; below API 14, or if reflection fails, the Point
        /// stays (0, 0) or partly filled.
        /// </summary>
        public static Point GetRealScreenSize(Context context)
        {
            Display display = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay;
            var size = new Point();

            if ((int)Build.VERSION.SdkInt >= 17)
            {
                display.GetRealSize(size);
            }
            else if ((int)Build.VERSION.SdkInt >= 14)
            {
                try
                {
                    // On API 14 to 16 the raw height and width come from the Display methods
                    // getRawHeight and getRawWidth called by reflection.
                    size.Y = (int)Java.Lang.Class.FromType(typeof(Display)).GetMethod("getRawHeight").Invoke(display);
                    size.X = (int)Java.Lang.Class.FromType(typeof(Display)).GetMethod("getRawWidth").Invoke(display);
                }
                catch (Java.Lang.IllegalAccessException e)
                {
                    Logger.PrintErrorMessage("IllegalAccessException: " + e);
                }
                catch (Java.Lang.Reflect.InvocationTargetException e)
                {
                    Logger.PrintErrorMessage("InvocationTargetException: " + e);
                }
                catch (Java.Lang.NoSuchMethodException e)
                {
                    Logger.PrintErrorMessage("NoSuchMethodException: " + e);
                }
            }
            return size;
        }

        /// <summary>
        /// Builds, but does not start, an intent to FormsEntryActivity carrying the four routing
        /// values as extras; empty strings are sent when arguments are omitted.
        /// </summary>
        public static Intent NavigateStartPage(Context context, string comeFrom = "", string brandId = "", string channelId = "", string messageId = "")
        {
            var intent = new Intent(context, typeof(FormsEntryActivity));
            try
            {
                intent.PutExtra("ComeFrom", comeFrom);
                intent.PutExtra("BrandId", brandId);
                intent.PutExtra("channelId", channelId);
                intent.PutExtra("messageId", messageId);
            }
            catch (System.Exception ex)
            {
                // If an extra cannot be added, a long toast shows the message and the partly
                // filled intent is still returned.
                Toast.MakeText(context, "Toast on Navigate STart Oage " + ex.Message, ToastLength.Long).Show();
            }
            return intent;
        }

        /// <summary>
        /// Opens FormsEntryActivity for the page type T, identified by its full type name.
        /// </summary>
        public static void NavigateAndroid<T>(Activity activity, object data = null)
        {
            var intent = new Intent(activity, typeof(FormsEntryActivity));
            intent.PutExtra("pageName", typeof(T).FullName);
            // data travels through a static field rather than the intent, and is set before
            // StartActivity; a second navigation replaces the value, since the field holds only
            // the latest one.
            FormsEntryActivity.BindingContext = data;
            activity.StartActivity(intent);
        }


        #region Color



        /// <summary>
        /// ContextCompat resolves the colour resource to a packed ARGB integer, which is then
        /// wrapped as a Color.
        /// </summary>
        public static Android.Graphics.Color GetColorEx(Context context, int id)
        {
            return new Android.Graphics.Color(ContextCompat.GetColor(context, id));
        }


        #endregion
        #region device orientation



        /// <summary>
        /// True when the screen-size bucket is Large or XLarge.
        /// </summary>
        public static bool IsTablet(Context context)
        {
            bool xlarge = ((int)context.Resources.Configuration.ScreenLayout & (int)global::Android.Content.Res.ScreenLayout.SizeMask) == (int)global::Android.Content.Res.ScreenLayout.SizeXlarge;
            bool large = ((int)context.Resources.Configuration.ScreenLayout & (int)global::Android.Content.Res.ScreenLayout.SizeMask) == (int)global::Android.Content.Res.ScreenLayout.SizeLarge;
            return (xlarge || large);
        }

        /// <summary>
        /// Computes the physical diagonal in inches from pixels and dpi and calls 6.5 inches or
        /// more a tablet. Example: 1080x2400 at 440 dpi gives about 2.45 by 5.45 inches and a
        /// diagonal near 5.98, so not a tablet; 1600x2560 at 320 dpi gives 5 by 8 and about 9.43, a
        /// tablet.
        /// </summary>
        public static bool IsTablet(Context context,  DisplayMetrics displayMetrics)
        {
            int width = displayMetrics.WidthPixels;
            int height = displayMetrics.HeightPixels;
            double wi = (double)width / (double)displayMetrics.Xdpi;
            double hi = (double)height / (double)displayMetrics.Ydpi;
            double x = System.Math.Pow(wi, 2);
            double y = System.Math.Pow(hi, 2);
            return System.Math.Sqrt(x + y) >= 6.5;
        }

        /// <summary>
        /// Colours the status bar from a branding theme, loading the current event's theme when
        /// none is passed, then picks light or dark status-bar icons from the theme's font colour.
        /// </summary>
        public static void StatusBarColor(Activity ctx, CustomBranding customBranding,bool statusBarPaddingRequired=false)
        {
            try
            {
                if (customBranding == null)
                {
                    // Both storage reads block on .Result; the event id is taken from the current
                    // app id.
                    int _eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
                    customBranding = EventSQLClient.GetInstance(DBManagerParams).GetEventFromEventList(_eventId).Result.CustomBrandingTheme;
                }

                // Each API-level block has its own try, so a bad background colour does not stop
                // the icon-colour step below.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    try
                    {

                        // The translucent flag is cleared and the system-bar-background flag added
                        // so the window itself can paint the status bar colour.
                        ctx.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'android' 26.0 and later
                        ctx.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'android' 26.0 and later

                        // WelcomeActivity always gets a fixed colour; every other activity parses
                        // PrimaryBackgroundColor, and ParseColor throws on a null or malformed
                        // value, which the catch absorbs.
                        Color color = ctx.GetType() == typeof(WelcomeActivity) ? Color.ParseColor("#055C4E") : Color.ParseColor(customBranding.PrimaryBackgroundColor);

                        if ((int)Build.VERSION.SdkInt >= 35)
                        {
                            // From API 35 the decor view's background and an insets listener,
                            // given the padding flag and the activity, are set instead of the
                            // status-bar colour.
                            ctx.Window.DecorView.SetBackgroundColor(color);
                              ctx.Window.DecorView.SetOnApplyWindowInsetsListener(new WindowInsetsListener(statusBarPaddingRequired, ctx));
                        }
                        else
                        {
                            ctx.Window.SetStatusBarColor(color);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine("Exception message: " + ex.Message);
                        System.Console.WriteLine("Exception StackTrace: " + ex.StackTrace);
                    }
                }
                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    try
                    {
                        View view = ctx.Window.DecorView;
                        // A null font colour falls back to black.
                        Color primaryFontColor = Color.ParseColor(customBranding.PrimaryFontColor ?? "#000000");
                        {
                            if (Utils.IsColorDark(color: primaryFontColor.R, primaryFontColor.G, primaryFontColor.B))
                            {
                                // When the font-colour check is true the LightStatusBar flag is
                                // set, which draws dark status-bar icons; otherwise Visible clears
                                // all system UI flags, giving light icons.
                                view.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                            }
                            else
                            {
                                view.SystemUiVisibility = StatusBarVisibility.Visible;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine("Util app info: " + ex.StackTrace);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace1: " + ex.StackTrace);
            }
        }

       

        
        /// <summary>
        /// Same steps as the overload above, but the theme is always loaded from storage for the
        /// current event, and nothing at all is changed when that event has no branding theme.
        /// </summary>
        public static void StatusBarColor(Activity ctx, bool statusBarPaddingRequired = false)
        {
            try {

                int _eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;

                CustomBranding customBranding = EventSQLClient.GetInstance(DBManagerParams).GetEventFromEventList(_eventId).Result.CustomBrandingTheme;



                if (customBranding != null)
                {

                    if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                    {
                        try
                        {

                            ctx.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'android' 26.0 and later
                            ctx.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'android' 26.0 and later

                            // WelcomeActivity keeps its fixed colour here as well, regardless of
                            // the stored theme.
                            Color color = ctx.GetType() == typeof(WelcomeActivity) ? Color.ParseColor("#055C4E") : Color.ParseColor(customBranding.PrimaryBackgroundColor);

                            if ((int)Build.VERSION.SdkInt >= 35)
                            {
                                ctx.Window.DecorView.SetBackgroundColor(color);
                                ctx.Window.DecorView.SetOnApplyWindowInsetsListener(new WindowInsetsListener(statusBarPaddingRequired, ctx));
                            }
                            else
                            {
                                ctx.Window.SetStatusBarColor(color);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine("Exception message: " + ex.Message);
                            System.Console.WriteLine("Exception StackTrace: " + ex.StackTrace);
                        }
                    }
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            View view = ctx.Window.DecorView;
                            Color primaryFontColor = Color.ParseColor(customBranding.PrimaryFontColor ?? "#000000");
                            {
                                if (Utils.IsColorDark(color: primaryFontColor.R, primaryFontColor.G, primaryFontColor.B))
                                {
                                    view.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                                }
                                else
                                {
                                    view.SystemUiVisibility = StatusBarVisibility.Visible;
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine("Util app info: " + ex.StackTrace);
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace1: " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Colours the status bar from the stored application start colours rather than event
        /// branding, with light grey as the default.
        /// </summary>
        public static void StatusBarColorLightDarkMode(Activity ctx)
        {
            try
            {

                // A null filter reads the ApplicationInformation record without a condition; if
                // none exists nothing is changed.
                ApplicationInformation appInformation = RenleDexSQLClient.GetInstance(DBManagerParams).GetRecord<ApplicationInformation>(null);


                if (appInformation != null)
                {

                    if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                    {
                        try
                        {

                            ctx.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'android' 26.0 and later
                            ctx.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'android' 26.0 and later



                            Color color = Color.ParseColor("#F6F6F6");

                            // The stored background is used only when both start colours are valid
                            // strings and they are not both exactly "#000000"; the comparison is
                            // case-sensitive.
                            if (ExtensionHelper.IsValidString(appInformation.startBackgroundColor) && ExtensionHelper.IsValidString(appInformation.startForegroundColor))
                            {
                                if (!((appInformation.startBackgroundColor.Equals("#000000")) && appInformation.startForegroundColor.Equals("#000000")))
                                {
                                    color = Color.ParseColor(appInformation.startBackgroundColor);
                                }
                            }


                            ctx.Window.SetStatusBarColor(color);
                        }
                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine("Exception message: " + ex.Message);
                            System.Console.WriteLine("Exception StackTrace: " + ex.StackTrace);
                        }
                    }
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                    {
                        try
                        {
                            View view = ctx.Window.DecorView;
                            // The font colour starts as black and becomes white only when the
                            // stored background counts as dark under IsColorDark in this class.
                            // Example: "#1A1A1A" has brightness 26, so it is dark and the font
                            // becomes white.
                            Color primaryFontColor = Color.ParseColor("#000000");


                            if (ExtensionHelper.IsValidString(appInformation.startBackgroundColor) && ExtensionHelper.IsValidString(appInformation.startForegroundColor))
                            {
                                if (!((appInformation.startBackgroundColor.Equals("#000000")) && appInformation.startForegroundColor.Equals("#000000")))
                                {

                                    if (IsColorDark(Color.ParseColor(appInformation.startBackgroundColor)))
                                    {
                                        primaryFontColor = Android.Graphics.Color.ParseColor("#ffffff");
                                    }
                                }
                            }



                            // The chosen font colour then decides the icon style through
                            // Utils.IsColorDark, as in StatusBarColor.
                            if (Utils.IsColorDark(color: primaryFontColor.R, primaryFontColor.G, primaryFontColor.B))
                            {

                                view.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                            }
                            else
                            {
                                view.SystemUiVisibility = StatusBarVisibility.Visible;
                            }



                        }
                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine("Util app info: " + ex.StackTrace);
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace1: " + ex.StackTrace);
            }
        }



        /// <summary>
        /// Makes the status bar see-through with app content drawn under it, using the mechanism
        /// each API level supports.
        /// </summary>
        public static void SetStatusBarColorTransparent(Activity ctx)
        {
            if ((int)Build.VERSION.SdkInt >= (int)global::Android.OS.BuildVersionCodes.Kitkat &&
                (int)Build.VERSION.SdkInt < (int)global::Android.OS.BuildVersionCodes.Lollipop)
            {
                // Only API 19 and 20 use the translucent flag; later versions clear it below.
                ctx.Window.AddFlags(WindowManagerFlags.TranslucentStatus);
            }
            if ((int)Build.VERSION.SdkInt >= (int)global::Android.OS.BuildVersionCodes.Kitkat)
            {
#pragma warning disable CA1416 // This call site is reachable on all platforms.'View.SystemUiVisibility' is unsupported on: 'android' 26.0 and later
                // LayoutStable with LayoutFullscreen lets the layout extend under the status bar
                // while keeping stable insets.
                ctx.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
#pragma warning restore CA1416 // This call site is reachable on all platforms.'View.SystemUiVisibility' is unsupported on: 'android' 26.0 and later
            }

            if ((int)Build.VERSION.SdkInt >= (int)global::Android.OS.BuildVersionCodes.Lollipop)
            {
                ctx.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                // From Lollipop the bar is painted fully transparent instead of using the
                // translucent flag.
                ctx.Window.SetStatusBarColor(Color.Transparent);
            }
        }

        #endregion
        /// <summary>
        /// Maps month numbers 1 to 12 to localized string resources; any other value returns an
        /// empty string.
        /// </summary>
        public static string GetMonthName(Context ctx, int monthNo)
        {
            var month = string.Empty;
            // An int's ToString never has a leading zero, so 1 to 9 reach their cases through the
            // single-digit labels.
            switch (monthNo.ToString())
            {
                case "01":
                case "1":
                    month = ctx.Resources.GetString(Resource.String.jan);
                    break;
                case "02":
                case "2":
                    month = ctx.Resources.GetString(Resource.String.feb);
                    break;
                case "03":
                case "3":
                    month = ctx.Resources.GetString(Resource.String.mar);
                    break;
                case "04":
                case "4":
                    month = ctx.Resources.GetString(Resource.String.apr);
                    break;
                case "05":
                case "5":
                    month = ctx.Resources.GetString(Resource.String.may);
                    break;
                case "06":
                case "6":
                    month = ctx.Resources.GetString(Resource.String.jun);
                    break;
                case "07":
                case "7":
                    month = ctx.Resources.GetString(Resource.String.jul);
                    break;
                case "08":
                case "8":
                    month = ctx.Resources.GetString(Resource.String.aug);
                    break;
                case "09":
                case "9":
                    month = ctx.Resources.GetString(Resource.String.sep);
                    break;
                case "10":
                    month = ctx.Resources.GetString(Resource.String.oct);
                    break;
                case "11":
                    month = ctx.Resources.GetString(Resource.String.nov);
                    break;
                case "12":
                    month = ctx.Resources.GetString(Resource.String.dec);
                    break;
            }
            return month;
        }

        /// <summary>
        /// Converts a 24-hour time to 12-hour text without padding the hour. Examples: (0, 5) gives
        /// "12:05 AM", (12, 0) gives "12:00 PM" and (13, 30) gives "1:30 PM".
        /// </summary>
        public static string GetTimeFormat(int hour, int minutes)
        {
            string amPMString = "";
            if (hour > 12)
            {
                hour -= 12;
                amPMString = "PM";
            }
            else if (hour == 0)
            {
                hour += 12;
                amPMString = "AM";
            }
            else if (hour == 12)
            {
                amPMString = "PM";
            }
            else
            {
                amPMString = "AM";
            }
            string minutestr = "";
            // Minutes below 10 get a leading zero, so 7 becomes "07".
            if (minutes < 10)
            {
                minutestr = "0" + minutes;
            }
            else
            {
                minutestr = minutes.ToString();
            }
            return new System.Text.StringBuilder().Append(hour).Append(':').Append
                  (minutestr).Append(" ").Append(amPMString).ToString();
        }

        /// <summary>
        /// Replaces one URLSpan with an UrlsLinkSpan over the same range and flags, so clicks go
        /// through the app's handler instead of the default.
        /// </summary>
        public static void MakeLinkClickable(Context ctx, SpannableStringBuilder strBuilder, Android.Text.Style.URLSpan span)
        {
            try
            {
                int start = strBuilder.GetSpanStart(span);
                int end = strBuilder.GetSpanEnd(span);
                // Start, end and flags are read before the original span is removed, since they
                // cannot be read afterwards.
                SpanTypes flags = strBuilder.GetSpanFlags(span);
                UrlsLinkSpan clickable = new UrlsLinkSpan(ctx, span.URL);
                strBuilder.SetSpan(clickable, start, end, flags);
                strBuilder.RemoveSpan(span);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Renders HTML into a TextView with clickable links, both for HTML anchors and for bare
        /// web URLs found by Linkify.
        /// </summary>
        public static void SetTextViewHTML(TextView text, Context ctx, string html)
        {
            try
            {
                ICharSequence sequence = Html.FromHtml(html);
                SpannableStringBuilder strBuilder = new SpannableStringBuilder(sequence);
                // A second copy of the rendered text is used only for URL detection; both copies
                // come from the same sequence, so offsets found in one apply to the other.
                SpannableStringBuilder strLinkyfyBuilder = new SpannableStringBuilder(sequence);
                Java.Lang.Object[] urls = strBuilder.GetSpans(0, sequence.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));

                // Existing anchor spans from the HTML are swapped for UrlsLinkSpan first.
                foreach (Android.Text.Style.URLSpan span in urls)
                {
                    MakeLinkClickable(ctx, strBuilder, span);
                }
                // This will 'link-ify' all the URLs in the text
                if (Linkify.AddLinks(strLinkyfyBuilder, MatchOptions.WebUrls))
                {
                    Java.Lang.Object[] uRLSpans = strLinkyfyBuilder.GetSpans(0, strLinkyfyBuilder.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));
                    foreach (Android.Text.Style.URLSpan span in uRLSpans)
                    {
                        int start = strLinkyfyBuilder.GetSpanStart(span);
                        int end = strLinkyfyBuilder.GetSpanEnd(span);
                        SpanTypes flags = strLinkyfyBuilder.GetSpanFlags(span);
                        UrlsLinkSpan clickable = new UrlsLinkSpan(ctx, span.URL);
                        // Detected URLs are added to the display copy at the positions found in
                        // the detection copy, with the same flags.
                        strBuilder.SetSpan(clickable, start, end, flags);
                        strBuilder.RemoveSpan(span);
                    }
                }

                // Trimming happens after spans are set; HTML rendering can leave trailing line
                // breaks, and spans over the removed tail are cut back by the delete.
                strBuilder = RemoveTrailingSpaces(strBuilder);

                text.SetText(strBuilder, TextView.BufferType.Spannable);
                // LinkMovementMethod makes the TextView pass taps to the clickable spans; without
                // it the links would not respond.
                text.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                text.LinksClickable = true;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Walks back from the end over whitespace and deletes that tail in place, returning the
        /// same instance. Example: "abc\n\n" has length 5, the walk stops at 3, and characters 3 to
        /// 5 are deleted; an empty or all-whitespace builder ends empty.
        /// </summary>
        private static SpannableStringBuilder RemoveTrailingSpaces(SpannableStringBuilder spannableStringBuilder)
        {
            int length = spannableStringBuilder.Length();
            while (length > 0 && char.IsWhiteSpace(spannableStringBuilder.CharAt(length - 1)))
            {
                length--;
            }
            if (length < spannableStringBuilder.Length())
            {
                spannableStringBuilder.Delete(length, spannableStringBuilder.Length());
            }
            return spannableStringBuilder;
        }

        /// <summary>
        /// Sends the message as a spoken announcement only when an accessibility service is on;
        /// otherwise nothing happens.
        /// </summary>
        public static void AnnounceTheEvent(Context ctx, string message)
        {
            AccessibilityManager accessibilityManager = (AccessibilityManager)ctx.GetSystemService(Context.AccessibilityService);
            if (accessibilityManager != null && accessibilityManager.IsEnabled)
            {
                // Obtain takes an event from the framework pool; its type and text are set before
                // sending.
                AccessibilityEvent e = AccessibilityEvent.Obtain();
                e.EventType = EventTypes.Announcement;
                e.Text.Add(new Java.Lang.String(message));
                if (accessibilityManager != null && accessibilityManager.IsEnabled)
                {
                    accessibilityManager.SendAccessibilityEvent(e);
                }
            }
        }

        /// <summary>
        /// Reads the eventId, eventCode and user query parameters into a DeepLink, matching names
        /// without regard to case; other parameters are ignored and absent ones stay at their
        /// defaults. Example: "?EventID=5&amp;EVENTCODE=abc" sets EventId to "5" and AppAccessCode
        /// to "abc".
        /// </summary>
        public static DeepLink ParseDeepLink(Uri data)
        {
            var deeplinkP = new DeepLink();
            foreach (var item in data.QueryParameterNames)
            {
                if (string.Equals(item, "eventId", StringComparison.OrdinalIgnoreCase))
                {
                    // The matched name is passed back as written in the URI so the lookup finds it
                    // whatever its case.
                    deeplinkP.EventId = data.GetQueryParameter(item);
                }
                else if (string.Equals(item, "eventCode", StringComparison.OrdinalIgnoreCase))
                {
                    deeplinkP.AppAccessCode = data.GetQueryParameter(item);
                }
                else if (string.Equals(item, "user", StringComparison.OrdinalIgnoreCase))
                {
                    deeplinkP.UserId = data.GetQueryParameter(item);
                }
            }
            return deeplinkP;
        }

        /// <summary>
        /// Maps an API error code to a localized message resource; any unrecognized code gets the
        /// generic server-error message.
        /// </summary>
        public static string GetErrorMessage(Context context, string apiErrorMsg)
        {
            var msgResource = 0;
            if (!string.IsNullOrEmpty(apiErrorMsg))
            {
                switch (apiErrorMsg)
                {
                    case "Auth_InvalidAppCode":
                        msgResource = Resource.String.app_code_invalid;
                        break;
                    case "Auth_InvalidCredentials":
                        msgResource = Resource.String.invalid_user;
                        break;
                    // A missing ticket code and an invalid instance share the same message.
                    case "Auth_RequiredAppTicketCode":
                    case "Auth_InvalidInstance":
                        msgResource = Resource.String.login_Invalid_InstanceContent;
                        break;
                    case "Participant_LimitReach":
                        msgResource = Resource.String.service_Participant_LimitReach;
                        break;
                    case "Attendee_LimitReach_Application":
                        msgResource = Resource.String.service_Attendee_LimitReach_Application;
                        break;
                    default:
                        msgResource = Resource.String.util_error_MessageFromServer;
                        break;
                }
            }
            return context.Resources.GetString(msgResource);
        }

        // Helpers
        public static void PutObject<T>(Intent intent, string key, T obj)
        {
            // Stores obj as a JSON string extra so any serializable type can travel in an intent.
            intent.PutExtra(key, JsonConvert.SerializeObject(obj)
            );
        }

        public static T GetObject<T>(Intent intent, string key)
        {
            // Reads the JSON stored under key back as T; the key and type must match what
            // PutObject wrote, because only the JSON text is stored, not the type.
            return JsonConvert.DeserializeObject<T>(intent.GetStringExtra(key));
        }
    }
}
