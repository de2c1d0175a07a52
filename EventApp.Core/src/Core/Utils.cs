namespace EventApp.Core
{
    public static partial class Utils
    {
        /// <summary>
        /// Points per congratulation milestone: a message comes at every multiple of it.
        /// </summary>
        public static int PointsMessageThreshold = 100;

        /// <summary>
        /// Set while the user's state still has to be pushed to the state service; the upgrade that
        /// pushes it clears the flag.
        /// </summary>
        public static bool SyncStateWithStateManagement { get; set; }

        /// <summary>
        /// True in the launcher build (compiled with the LAUNCHER symbol, or LauncherMode in the
        /// settings file), which hosts several apps chosen from My Apps; false in a single-app build.
        /// </summary>
        public static bool IsLauncherApp()
        {
#if LAUNCHER
            return true;
#else
            return AppSettings.Current.LauncherMode;
#endif
        }

        /// <summary>
        /// Set when the app was opened from a deep link; the start routing then leaves the
        /// destination to the deep-link flow.
        /// </summary>
        public static bool FromFireBaseDeepLink { get; set; }
        public static string FireBaseDeepLinkAppEncodedName { get; set; }
        public static string FireBaseDeepLinkEventID { get; set; }
        public static string FireBaseDeepLinkEventAccessCode { get; set; }
        public static string FireBaseDeepLinkUserHash { get; set; }
        public static bool FirstTimeMenuLoad { get; set; }
        /// <summary>
        /// The drawer menu entry tapped last; leaving for the event list resets it to None.
        /// </summary>
        public static RenleDex.Standard.Model.MenuItemClickType menuItemClick { get; set; }
        /// <summary>
        /// Whether the programme opens on its "My Program" tab.
        /// </summary>
        public static bool EnableMyProgram { get; set; }
        /// <summary>
        /// Positions the programme and dialogue lists scroll back to; joining an event resets them.
        /// </summary>
        public static int programComeBackPosition, MyProgramComeBackPosition, programPos, MyprogramPos, DialogueComeBackPosition;

        /// <summary>
        /// The dialogue folder the user opened last (its items are listed by that name).
        /// </summary>
        public static string FolderName;

        /// <summary>
        /// Set while a ranking dialogue's header text is to be bound again (its "show more" state).
        /// </summary>
        public static bool ShowMoreBind;

        /// <summary>
        /// Whether the legacy menu shows its full-text search field; nothing turns it on.
        /// </summary>
        public static bool EnableFTS;

        /// <summary>
        /// The pinned folder row of the legacy menu tapped last (its row id, counted from 1; -1 for none).
        /// </summary>
        public static int PinnedItemClick;

        /// <summary>
        /// The text with its first letter capital and the others small, e.g. "GENERAL topics" gives
        /// "General topics".
        /// </summary>
        public static string CapitalFirstLetterAndLowerOthers(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return char.ToUpper(text[0]) + text.Substring(1).ToLower();
        }
        /// <summary>
        /// The id of the drawer menu entry last opened ("" for none); its row is highlighted.
        /// </summary>
        public static string selectedMenuItemId { get; set; } = "";
        /// <summary>
        /// The events opened in this run, by event id, with the access code they were opened with.
        /// </summary>
        public static Dictionary<int, string> visitedEvents { get; } = new Dictionary<int, string>();
        /// <summary>
        /// The id of the event chosen last in the event list.
        /// </summary>
        public static int selectedItemId { get; set; }
        /// <summary>
        /// The menu refresh runs once after a random delay in this window, so that many devices do
        /// not ask the server at the same moment.
        /// </summary>
        public static int MinRefereshWindowMS => 5000;
        public static int MaxRefereshWindowMS => 60000;
        /// <summary>
        /// Whether the drawer shows the licence link; this build ships no licence file.
        /// </summary>
        public static bool ShowLicenceLink => false;
        /// <summary>
        /// Height of the start page header as a share of the screen width.
        /// </summary>
        public static double BrandScreenImageAspectRatio => 0.5;
        public static bool showSlider { get; set; }
        /// <summary>
        /// Whether a session's detail offers to add it to the phone's calendar.
        /// </summary>
        public static bool EnableAddProgramToCalendar => true;
        /// <summary>
        /// The session token of the current user.
        /// </summary>
        public static string AuthToken { get; set; }
        /// <summary>
        /// True when programs show in the device's time zone, false in the event's.
        /// </summary>
        public static bool ShowProgramsInLocalTimeZone { get; set; }
        /// <summary>
        /// True while a video plays in picture-in-picture mode.
        /// </summary>
        public static bool isinpicturemode { get; set; }

        /// <summary>
        /// The code the LinkedIn sign-in page hands back; set by the sign-in screen, read when the
        /// profile comes back to the front, cleared when the profile opens.
        /// </summary>
        public static string RedirectionCode { get; set; } = string.Empty;

        /// <summary>
        /// The app's LinkedIn registration (client id, scope, redirect address), from the settings file.
        /// </summary>
        public static string ClientId => AppSettings.Current.LinkedinClientId;
        public static string Scope => "r_liteprofile";
        public static string RedirectUri => AppSettings.Current.ManageUrl + "Linkedin/Redirect";

        /// <summary>
        /// The deep-link service key from the settings file.
        /// </summary>
        public static string BranchTestKey => AppSettings.Current.BranchKey;

        /// <summary>
        /// The stored current app id; -1 when none is stored.
        /// </summary>
        public static int? GetCurrentAppId => HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;

        /// <summary>
        /// The current app's participant id as stored at log-in, as text ("-1" when none is stored).
        /// </summary>
        public static string GetMyParticipantId()
        {
            int appId = HelperClasses.SecureStorageWrapper.GetCurrentAppId().Result;
            return HelperClasses.SecureStorageWrapper.GetParticipantId(appId).Result.ToString();
        }

        /// <summary>
        /// The id of the app this build is branded for, from the settings file.
        /// </summary>
        public static string SetAppId()
        {
            return Convert.ToString(AppSettings.Current.AppId);
        }

        /// <summary>
        /// Makes the branded app the current app.
        /// </summary>
        public static void BrandAppId()
        {
            HelperClasses.SecureStorageWrapper.Set("AppId", AppSettings.Current.AppId);
        }

        /// <summary>
        /// True in a debug build (no store update checks; update errors are shown), false in a
        /// release build.
        /// </summary>
        public static bool IsDevApp()
        {
#if DEBUG
            return true;
#else
            return false;
#endif
        }

        public static string GetNameInitials(string firstName, string lastName)
        {
            return RenleDex.Standard.HelperClasses.ParticipantsHelper.GetNameInitialsForParticipant(firstName, lastName);
        }

        /// <summary>
        /// The initials a participant without a photo shows; the same as GetNameInitials.
        /// </summary>
        public static string getUserFirstandLastChar(string firstName, string lastName) => GetNameInitials(firstName, lastName);

        public static bool IsEmail(string text)
        {
            return !string.IsNullOrWhiteSpace(text) && RenleDex.Standard.HelperClasses.EmailHelper.IsEmailValid(text);
        }

        /// <summary>
        /// A random index below count, or -1 when count is 0.
        /// </summary>
        public static int getRandom(int count)
        {
            return count > 0 ? Random.Shared.Next(count) : -1;
        }

        /// <summary>
        /// An absolute http or https address.
        /// </summary>
        public static bool IsURLValid(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Whether a colour (red given as color, then green and blue, 0-255) is dark, by the same
        /// rule as Util.IsColorDark and ColorsHelper: a contrast above 0.2 from the luma weights.
        /// </summary>
        public static bool IsColorDark(int color, int green, int blue)
        {
            return 1 - (0.299 * color + 0.587 * green + 0.114 * blue) / 255 > 0.2;
        }

        /// <summary>
        /// Turns e-mail addresses and phone numbers in an HTML text into mailto: and tel: links;
        /// text inside tags and existing links is left alone.
        /// </summary>
        public static string MarkPhoneAndEmails(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var parts = System.Text.RegularExpressions.Regex.Split(text, @"(<a\b.*?</a>|<[^>]*>)", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].StartsWith("<"))
                {
                    continue;
                }
                var phones = new List<CheckPhoneNo.LinkSpec>();
                var checkPhoneNo = new CheckPhoneNo();
                checkPhoneNo.GatherTelLinks(phones, parts[i]);
                parts[i] = checkPhoneNo.InsertHtmlTelATags(phones, parts[i]);
                var linked = System.Text.RegularExpressions.Regex.Split(parts[i], @"(<a\b.*?</a>)");
                for (int j = 0; j < linked.Length; j++)
                {
                    if (!linked[j].StartsWith("<"))
                    {
                        linked[j] = System.Text.RegularExpressions.Regex.Replace(linked[j], @"[\w.+-]+@[\w-]+(\.[\w-]+)+", m => $"<a href='{CoreConstants.MailToConstant}{m.Value}'>{m.Value}</a>");
                    }
                }
                parts[i] = string.Concat(linked);
            }
            return string.Concat(parts);
        }

        /// <summary>
        /// A PDF link wrapped in a viewer's "url=" parameter comes percent-encoded; it is decoded there,
        /// so that the ".pdf" test and the "url=" split of the in-app browser see the PDF's own address.
        /// Other addresses come back as they are.
        /// </summary>
        public static string AdjustPdfUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            int at = url.IndexOf("url=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return url;
            }
            var inner = url.Substring(at + 4);
            int end = inner.IndexOf('&');
            var value = end < 0 ? inner : inner.Substring(0, end);
            var decoded = Uri.UnescapeDataString(value);
            if (!decoded.ToLowerInvariant().Contains(".pdf"))
            {
                return url;
            }
            return url.Substring(0, at + 4) + decoded + (end < 0 ? "" : inner.Substring(end));
        }
    }
}
