/*
 * Application settings persisted through SQLite with SQLiteNetExtensions, together with small
 * result shapes for login, privacy policy and account creation. ApplicationInformation owns one
 * ColorProfile and a list of SplashModel rows. Both relations cascade, so the extension's
 * with-children calls read, write and delete them along with the parent, and each child points
 * back through its AppId foreign key. SplashModel works out its pixel size from a Size string on
 * every read, while the remaining classes are plain holders with no behaviour.
 */
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.ServiceLayer;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard.Model
{
    public class ApplicationInformation
    {
        [PrimaryKey]
        public int appid { get; set; }
        public string authenticationMode { get; set; }
        public string Name { get; set; }
        public string startBackgroundImageUri { get; set; }
        public string brandPageImageUri { get; set; }
        public string logoUri { get; set; }
        public string DarkThemeLogoUri { get; set; }
        public bool IsContainerApp { get; set; }
        public string Code { get; set; }
        public string EncodedName { get; set; }
        public string IconUrl { get; set; }
        public string adMode { get; set; }

        /// <summary>
        /// Cascaded one-to-one child; ColorProfile.AppId is the foreign key that ties it back to
        /// appid.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public ColorProfile colorProfile { get; set; }
        public string startBackgroundColor { get; set; }
        public string introductionText { get; set; }
        public string startForegroundColor { get; set; }
        public bool AskForParticipantDetailsUponRegistration { get; set; }
        public bool DisplayPoweredByRenleDex { get; set; }
        public bool EnableSegmentation { get; set; }
        public bool EnableMessaging { get; set; }
        public bool EnableActivityFeed { get; set; }
        public bool EnableGamification { get; set; }
        public bool EnableAppRatingFeature { get; set; }
        public bool EnableDeepLinking { get; set; }
        public int PrivacyPolicyId { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<SplashModel> ContainerAppSplashScreens { get; set; }

        /// <summary>
        /// A new instance starts with an empty ColorProfile, so code that reads colorProfile
        /// straight after construction, such as the theme update, does not meet null; a later
        /// assignment can still replace it.
        /// </summary>
        public ApplicationInformation()
        {
            colorProfile = new ColorProfile();
        }
    }

    public class ColorProfile
    {
        [PrimaryKey]
        public int Id { get; set; }
        [ForeignKey(typeof(ApplicationInformation))]
        public int AppId { get; set; }
        public string TopNavBackgroundColor { get; set; }
        public string MenuBackgroundColor { get; set; }
        public string MenuForegroundColor { get; set; }
        public string TopNavForegroundColor { get; set; }
        public string LogoUri { get; set; }
        public string DarkThemeLogoUri { get; set; }
        public string DetailPageColorTheme { get; set; }
        public string CTABackgroundColor { get; set; }
        public string CTAFontColor { get; set; }
    }
    public class SplashModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        [ForeignKey(typeof(ApplicationInformation))]
        public int AppId { get; set; }
        public string Platform { get; set; }
        public string Size { get; set; }
        public string URL { get; set; }
        public int Width { 
            get {
                return GetWidth();
            }
        }
        public int Height { 
            get {
                return GetHeight();
            }
        }

        /// <summary>
        /// Splits Size on 'x' and converts the first part, so "1080x1920" gives 1080 and "640"
        /// gives 640. A part that is not an integer makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        private int GetWidth()
        {
            var dimensionIndex = Size.Split('x');
            if (!dimensionIndex.Any() || dimensionIndex.Length == 0)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(dimensionIndex[0]);
            }
        }
        /// <summary>
        /// Uses the same split but needs a second part: "1080x1920" gives 1920, while "640" has
        /// only one part and yields 0. Only the second part is read, so "1x2x3" gives 2.
        /// </summary>
        private int GetHeight()
        {
            var dimensionIndex = Size.Split('x');
            if (!dimensionIndex.Any()|| dimensionIndex.Length <= 1)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(dimensionIndex[1]);
            }
        }
        /// <summary>
        /// Stored values, kept apart from the Width and Height that are computed from Size.
        /// </summary>
        public int WidthCal { get; set; }
        public int HeigthCal { get; set; }
    }

    public class AutoCreateUsernamePasswordResponse
    {
        public bool Success { get; set; }
        public string ErrorCode { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class ContainerAppResponseModel
    {
        public bool Success { get; set; }
        public string ApplicationId { get; set; }
    }

    public class PrivacyPolicyType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class CurrentPolicy
    {
        public int Id { get; set; }
        public PrivacyPolicyType PrivacyPolicyType { get; set; }
        public int PrivacyPolicyTypeId { get; set; }
        public DateTime Date { get; set; }
        public string PolicyText { get; set; }
        public string PolicyVersion { get; set; }
    }

    /// <summary>
    /// Result of a login attempt, with an error message and session identifier alongside the
    /// validity flag.
    /// </summary>
    public class LoginResponseModel
    {
        public bool Valid { get; set; }
        public string ErrorMessage { get; set; }
        public string SessionIdentifier { get; set; }
        public bool IsApplicationAdmin { get; set; }
        public bool AuthIsMissingInstanceId { get; set; }
    }

    /// <summary>
    /// Privacy policy lookup result: a new-policy flag, the policy text and id, and an error flag
    /// with its message.
    /// </summary>
    public class PrivatePolicyInformation
    {
        public bool NewPolicy { get; set; }
        public string Policy { get; set; }
        public int PolicyId { get; set; }
        public bool ErrorOccured { get; set; }
        public string ErrorMessage { get; set; }
    }
}
