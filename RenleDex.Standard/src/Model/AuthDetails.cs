/*
 * In-memory session state for the signed-in participant: application identity, event and
 * participant details, chat and push tokens, and one settings object per app area (programs,
 * information, dialogue, participants, chat, activity feed). PresentApplicationInformation is a
 * separate snapshot of branding and start-screen values, built through one of its two Create
 * factories, either from ApplicationInformation or from CustomBranding. Apart from those
 * factories, ProgramSettings.Create and the defaults in ParticiantsSettings, the classes are plain
 * holders.
 */
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model.Chat;
using RenleDex.Standard.ServiceLayer;
using System;
using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    public class AuthDetails
    {
        // Application Related
        public string AppCode { get; set; }
        public string AppName { get; set; }
        public string AppId { get; set; }
        public string LoginSessionIdentifier { get; set; }
        public string EventSessionIdentifier { get; set; }
        // Event Related
        public string JoinEvents { get; set; }
        public string EventId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoUrl { get; set; }
        public int ParticipantId { get; set; }
        public string Email { get; set; }
        public string EventCode { get; set; }
        public int CurrentDBVersion { get; set; }
        public bool IsDirectLinkClicked { get; set; }
        public bool IsParticipantLimitReached { get; set; }
        public bool IsAttendeeLimitReached { get; set; }
        public string UserHash { get; set; }
        public bool DisplayMobileExperienceIcon { get; set; }
        public bool IsDeepLinkCreated { get; set; }
        public bool IsGroupSelectionsClickFromChangeEvent { get; set; }
        /// <summary>
        /// Chat credentials held with the session; nothing in this class checks or refreshes them.
        /// </summary>
        public string ChatToken { get; set; }
        public string ChatTeamId { get; set; }

        //This is used to prevent application level details being overwritten by ApplicationInstance 
        public PresentApplicationInformation PresentApplicationInformation { get; set; }

        public ProgramSettings ProgramSettings { get; set; }
        public InformationSettings InformationSettings { get; set; }
        public DialogueSettings DialogueSettings { get; set; }
        public ParticiantsSettings ParticiantsSettings { get; set; }
        public string FirebasePushToken { get; set; }
        public ChatMessagingSettings chatMessagingSettings { get; set; }
        public ActivityFeedSettings activityFeedSettings { get; set; }
        /// <summary>
        /// These nullable timestamps stay null until a value is recorded, which lets callers tell
        /// "never set" apart from a real time.
        /// </summary>
        public DateTime? GroupSelectionsLastUpdatedUtc { get; set; }
        public DateTime? GroupSelectionQuestionLastModifiedDate { get; set; }
        public bool IsUnreadMessage { get; set; }
    }
    /// <summary>
    /// Program-area selections: tag filter ids, the chosen program, the time zone choice and which
    /// track to expand.
    /// </summary>
    public class ProgramSettings
    {
        public List<int> TagFilterIds { get; set; }
        public int UserSelectedProgramId { get; set; }
        public bool IsLocalTimeZoneSelected { get; set; }
        public string TrackIdToBeExpanded { get; set; }
        /// <summary>
        /// Builds settings with only the selected program id set; TagFilterIds stays null,
        /// IsLocalTimeZoneSelected false and TrackIdToBeExpanded null, so callers must null-check
        /// the tag list.
        /// </summary>
        public static ProgramSettings Create(int _userSelectedProgramId)
        {
            return new ProgramSettings
            {
                UserSelectedProgramId = _userSelectedProgramId
            };
        }
    }
    public class InformationSettings
    {
        public int FolderId { get; set; }
        public int UserSelectedInfoId { get; set; }
        public string CurrentPinnedFolderName { get; set; }
    }
    /// <summary>
    /// Dialogue-area selections. UserSelectedFolderId is a string while FolderId is an int, and the
    /// two are separate fields that are never converted into each other here.
    /// </summary>
    public class DialogueSettings
    {
        public int FolderId { get; set; }
        public int UserSelectedDialogueId { get; set; }
        public string UserSelectedFolderId { get; set; }
        public bool IsCrossEventApp { get; set; }
        public NotificationFilterSortModel NotificationFilterSortModel { get; set; }
    }
    /// <summary>
    /// Participant-area state: interest filters, the chosen filter option, the join click flag, the
    /// selected participant and gamification points.
    /// </summary>
    public class ParticiantsSettings
    {
        /// <summary>
        /// Starts as null rather than an empty list, so readers must check for null before
        /// enumerating.
        /// </summary>
        public List<string> AppliedFilterInterests { get; set; } = null;
        public int SelectedFiterOption { get; set; }
        public bool IsEventJoinClicked { get; set; }
        public int UserSelectedParticipantId { get; set; }
        /// <summary>
        /// A new settings object starts at 1 rather than 0.
        /// </summary>
        public int ParticipantGamificationPoints { get; set; } = 1;

    }
    public class ChatMessagingSettings
    {
        //To Store entity id of chat UI which is loading on homePage
        public string EntityId { get; set; }
        //To Store Launch mode of chat UI (embedded/full/none) 
        public string LaunchMode { get; set; }
        //To Store chat window is visiable or not
        public bool IsChatWindowVisible { get; set; }
        //To store push message id if user accessing chat through push or within the app
        public string PushMessageId { get; set; }
    }

    //ApplicationInformation has too many properties
    public class PresentApplicationInformation
    {
        public string authenticationMode { get; set; }
        public string logoUri { get; set; }
        public string DarkThemeLogoUri { get; set; }
        public string IconUrl { get; set; }
        public string TopNavBackgroundColor { get; set; }
        public string MenuBackgroundColor { get; set; }
        public string MenuForegroundColor { get; set; }
        public string TopNavForegroundColor { get; set; }
        public string startBackgroundColor { get; set; }
        public string introductionText { get; set; }
        public string startForegroundColor { get; set; }
        public string startBackgroundImageUri { get; set; }
        public bool AskForParticipantDetailsUponRegistration { get; set; }
        public bool DisplayPoweredByIxvovik { get; set; }
        public string CTABackgroundColor { get; set; }
        public string CTAFontColor { get; set; }
        /// <summary>
        /// Copies the start-screen, logo and registration fields directly, and copies the menu,
        /// top-nav and CTA colors only when colorProfile is present; without it, those six color
        /// fields stay null. DisplayPoweredByIxvovik takes its value from DisplayPoweredByRenleDex.
        /// </summary>
        public static PresentApplicationInformation Create(ApplicationInformation applicationInformation)
        {
            var presentApplicationInformation = new PresentApplicationInformation
            {
                authenticationMode = applicationInformation.authenticationMode,
                DarkThemeLogoUri = applicationInformation.DarkThemeLogoUri,
                IconUrl = applicationInformation.IconUrl,
                introductionText = applicationInformation.introductionText,
                logoUri = applicationInformation.logoUri,
                startBackgroundColor = applicationInformation.startBackgroundColor,
                startForegroundColor = applicationInformation.startForegroundColor,
                startBackgroundImageUri = applicationInformation.startBackgroundImageUri,
                AskForParticipantDetailsUponRegistration = applicationInformation.AskForParticipantDetailsUponRegistration,
                DisplayPoweredByIxvovik = applicationInformation.DisplayPoweredByRenleDex
            };
            if (applicationInformation.colorProfile != null)
            {
                presentApplicationInformation.MenuBackgroundColor = applicationInformation.colorProfile.MenuBackgroundColor;
                presentApplicationInformation.MenuForegroundColor = applicationInformation.colorProfile.MenuForegroundColor;
                presentApplicationInformation.TopNavBackgroundColor = applicationInformation.colorProfile.TopNavBackgroundColor;
                presentApplicationInformation.TopNavForegroundColor = applicationInformation.colorProfile.TopNavForegroundColor;
                presentApplicationInformation.CTABackgroundColor = applicationInformation.colorProfile.CTABackgroundColor;
                presentApplicationInformation.CTAFontColor = applicationInformation.colorProfile.CTAFontColor;
            }
            return presentApplicationInformation;
        }

        /// <summary>
        /// Branding-only snapshot that sets the two logos and six colors. It maps
        /// PrimaryBackgroundColor and PrimaryFontColor onto the top-nav pair and MenuFontColor onto
        /// MenuForegroundColor. Every other field keeps its default (null strings, false flags), so
        /// authenticationMode, IconUrl and the start-screen values are empty in this path.
        /// </summary>
        public static PresentApplicationInformation Create(CustomBranding customBranding)
        {
            var presentApplicationInformation = new PresentApplicationInformation
            {
                DarkThemeLogoUri = customBranding.DarkModeLogoUrl,
                logoUri = customBranding.LightModeLogoUrl,
                MenuBackgroundColor = customBranding.MenuBackgroundColor,
                MenuForegroundColor = customBranding.MenuFontColor,
                TopNavBackgroundColor = customBranding.PrimaryBackgroundColor,
                TopNavForegroundColor = customBranding.PrimaryFontColor,
                CTABackgroundColor = customBranding.CTABackgroundColor,
                CTAFontColor = customBranding.CTAFontColor
            };
            return presentApplicationInformation;
        }

    }
    /// <summary>
    /// A single key value kept for the activity feed; nothing else is stored here.
    /// </summary>
    public class ActivityFeedSettings
    {
        public string StartAtKey { get; set; }
    }

}
