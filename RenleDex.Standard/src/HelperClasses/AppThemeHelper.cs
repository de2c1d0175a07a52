/*
 * Keeps the app's branding in static fields and fills them from the ApplicationInformation record
 * read through RenleDexSQLClient. Until SetTheme succeeds, most fields hold their own names as
 * strings and topNavForegroundColor holds "#000", so readers depend on SetTheme running first.
 * When asked, SetTheme also downloads the background, brand-page and logo images to the documents
 * folder as bg.png, brandPagebg.png and logo.png. Every failure is written to the console and
 * swallowed.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System;
using System.IO;
using System.Net;


namespace RenleDex.Standard.HelperClasses
{
    public class AppThemeHelper
    {
        public static string AuthToken { get; set; }
        public static string startBackgroundImageUri = "startBackgroundImageUri";
        public static string brandPageImageUri = "brandPageImageUri";
        public static string bgURl = "bgURl";
        public static string introductionText = "introductionText";
        public static string startBackgroundColor = "startBackgroundColor";
        public static string startForegroundColor = "startForegroundColor";
        public static string menuBackgroundColor = "menuBackgroundColor";
        public static string menuForegroundColor = "menuForegroundColor";
        public static string topNavBackgroundColor = "topNavBackgroundColor";
        public static string topNavForegroundColor = "#000";
        public static string detailPageColorTheme = "detailPageColorTheme";
        public static bool AskForParticipantDetailsUponRegistration = false;
        public static string authenticationMode { get; set; }
        public static string logoUri { get; set; }
        public static string logoUri2 = string.Empty;



        /// <summary>
        /// flag decides whether the three images are downloaded. If no record is found, all fields
        /// keep their current values.
        /// </summary>
        public static void SetTheme(bool flag, DBManagerParams dbParams)
        {
            try
            {
                ApplicationInformation appData = RenleDexSQLClient.GetInstance(dbParams).GetRecord<ApplicationInformation>(null, "");

                if (appData != null)
                {
                    startBackgroundImageUri = appData.startBackgroundImageUri;
                    brandPageImageUri = appData.brandPageImageUri;
                    logoUri = appData.logoUri;
                    authenticationMode = appData.authenticationMode;
                    // When a start background image exists, the start colours are fixed to black
                    // background and white foreground, and the stored start colours are ignored.
                    if (!string.IsNullOrEmpty(appData.startBackgroundImageUri))
                    {
                        startBackgroundColor = "#000000";
                        startForegroundColor = "#FFFFFF";
                    }
                    else
                    {
                        startBackgroundColor = appData.startBackgroundColor;
                        startForegroundColor = appData.startForegroundColor;
                    }

                    bgURl = appData.startBackgroundImageUri;
                    introductionText = appData.introductionText;
                    // colorProfile is used without a null check. If it is null, the exception is
                    // caught below, and the fields already assigned keep their new values while
                    // the later ones keep their old values.
                    topNavBackgroundColor = appData.colorProfile.TopNavBackgroundColor;
                    menuBackgroundColor = appData.colorProfile.MenuBackgroundColor;
                    menuForegroundColor = appData.colorProfile.MenuForegroundColor;
                    topNavForegroundColor = appData.colorProfile.TopNavForegroundColor;
                    detailPageColorTheme = appData.colorProfile.DetailPageColorTheme;
                    AskForParticipantDetailsUponRegistration = appData.AskForParticipantDetailsUponRegistration;
                    logoUri2 = appData.colorProfile.LogoUri;
                    // Each download starts asynchronously, so SetTheme returns before any file is
                    // written.
                    if (flag)
                    {
                        GetImageFormUrl(bgURl, "bg");
                        GetImageFormUrl(brandPageImageUri, "brandPagebg");
                        GetImageFormUrl(logoUri2, "logo");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception Occured in SetTheme " + ex.Message);
            }



        }

        /// <summary>
        /// Starts a download and returns at once; the PNG is written later by the completion
        /// handler and replaces any earlier file. An error or a cancelled download leaves the old
        /// file untouched. A null or malformed url makes the Uri constructor throw, and that
        /// exception is logged here.
        /// </summary>
        public static void GetImageFormUrl(string url, string name)
        {
            try
            {
                WebClient client = new WebClient();

                Uri uri = new Uri(url);

                client.DownloadDataCompleted += new DownloadDataCompletedEventHandler((s, e) =>
                {
                    if (e.Error != null || e.Cancelled)
                    {
                        return;
                    }
                    var bts = e.Result;
                    if (bts != null)
                    {
                        File.WriteAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), $"{name}.png"), bts);
                    }
                });
                client.DownloadDataAsync(uri);
            }

            catch (Exception Ex)
            {

                Console.WriteLine("GetImageFormUrl" + Ex.Message);
            }
        }
        /// <summary>
        /// Blocking overload. path is set before anything can fail, so the caller always gets the
        /// expected file location. If the download throws, the file at that path may be missing or
        /// left over from an earlier run.
        /// </summary>
        public static void GetImageFormUrl(string url, string name, out string path)
        {
            var imgPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), $"{name}.png");
            path = imgPath;

            try
            {
                WebClient client = new WebClient();

                Uri uri = new Uri(url);

                var bts = client.DownloadData(uri);
                if (bts != null)
                {
                    File.WriteAllBytes(imgPath, bts);
                }

            }
            catch (Exception Ex)
            {
                Console.WriteLine("GetImageFormUrl" + Ex.Message);
            }
        }
    }
}
