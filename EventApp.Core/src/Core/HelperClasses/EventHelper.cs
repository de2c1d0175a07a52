using EventApp.Core.HelperClasses.APICalls;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EventApp.Core.HelperClasses
{
    public static class EventHelper
    {
        /// <summary>
        /// Returns the event's translated name for a menu item, or null when the current event is
        /// not cached, has custom names turned off, or has no entry whose key equals the enum's
        /// name.
        /// </summary>
        public static string GetMenuName(CustomMenuItemType key)
        {
            string menuName = null;

            // Blocks on the async secure-storage reads; a missing app or event id comes back as
            // -1, which simply finds no event.
            int appId = SecureStorageWrapper.GetCurrentAppId().Result;
            int eventId = SecureStorageWrapper.GetEventId(appId).Result;
            AllEvents eventInfo = EventSQLClient.GetInstance(DBFactory.DBManagerParams).GetEventFromEventList(eventId).Result;
            // The ?.Any() == true test treats a null translation list the same as an empty one.
            if (eventInfo != null && eventInfo.NeedCustomMenuNames && eventInfo.CustomMenuItemTranslations?.Any() == true)
            {
                foreach (CustomMenuItemTranslations translation in eventInfo.CustomMenuItemTranslations)
                {
                    // Keys are matched with ordinal, case-sensitive string equality against the
                    // enum member name.
                    if (translation.Key.Equals(key.ToString()))
                    {
                        menuName = translation.Value;
                        break;
                    }
                }
            }
            return menuName;
        }

        /// <summary>
        /// to save the participant groups of the event
        /// </summary>
        /// <param name="eventInfo"></param>
        public static void UpdateParticipantGroups(AllEvents eventInfo)
        {
            // A null event is ignored, so existing group rows for the participant are left
            // untouched.
            if (eventInfo == null)
            {
                return;
            }
            int appId = SecureStorageWrapper.GetCurrentAppId().Result;
            int participantId = SecureStorageWrapper.GetParticipantId(appId).Result;

            // Old rows are deleted before the new ones are inserted, so calling this again
            // replaces the groups instead of duplicating them. An empty group string therefore
            // leaves the participant with no groups.
            RenleDexSQLClient.GetInstance(DBFactory.DBManagerParams).DeleteRecordsWithoutChildren<ParticipantGroup>(x => x.ParticipantId == participantId && x.EventId == eventInfo.Id);

            if (!string.IsNullOrEmpty(eventInfo.ParticipantstringGroups))
            {
                // Groups are separated by ';'. Empty pieces are kept, so "A;;B" stores three rows,
                // one of them with an empty name.
                string[] stringGroups = eventInfo.ParticipantstringGroups.Split(";");
                if (stringGroups != null && stringGroups.Length > 0)
                {
                    List<ParticipantGroup> participantGroups = new List<ParticipantGroup>();
                    foreach (string item in stringGroups)
                    {
                        participantGroups.Add(new ParticipantGroup()
                        {
                            EventId = eventInfo.Id,
                            Name = item,
                            ParticipantId = participantId,
                        });
                    }
                    ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams).AddRecords(participantGroups);
                }
            }
        }

        /// <summary>
        /// Blanks the stored last menu refresh time so that the next check sees no earlier refresh.
        /// Failures are only logged.
        /// </summary>
        public static void ResetFiveMinuteEventRefresh()
        {
            try
            {
                int? AppId = SecureStorageWrapper.GetCurrentAppId().Result;
                // GetCurrentAppId returns -1 rather than null, so these null checks always pass.
                if (AppId != null)
                {
                    int? EventId = SecureStorageWrapper.GetEventId((int)AppId).Result;

                    if (EventId != null)
                    {
                        SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey((int)AppId, SecureStorageKey.LastRefreshMenuTime), string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.PrintWithDetails();
            }
        }

        /// <summary>
        /// Same lookup as GetMenuName, but over a list the caller supplies, so there is no storage
        /// or database access.
        /// </summary>
        public static string GetBaseMenuName(List<CustomMenuItemTranslations> customMenuItemTranslations, CustomMenuItemType key)
        {
            string menuName = null;
            if (customMenuItemTranslations != null && customMenuItemTranslations.Count > 0)
            {
                CustomMenuItemTranslations name = customMenuItemTranslations.Where(x => x.Key.Equals(key.ToString())).FirstOrDefault();
                if (name != null)
                {
                    menuName = name.Value;
                }
            }
            return menuName;
        }

        /// <summary>
        /// The participant of the given app and session: from the local database when its id is
        /// known, else as the plain method finds it.
        /// </summary>
        public static Participant GetMyParticipantInfo(int appId, string authToken, int participantId)
        {
            if (participantId > 0)
            {
                return ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams).GetParticipantInfo(participantId);
            }
            return GetMyParticipantInfo();
        }

        /// <summary>
        /// to get My participant info base on plan method
        /// </summary>
        public static Participant GetMyParticipantInfo()
        {
            // If the participant is unknown, this empty Participant is what the caller receives.
            Participant MyParticipantInfo = new Participant();
            int _appId = SecureStorageWrapper.GetCurrentAppId().Result;
            string _authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId, SecureStorageKey.AuthToken)).Result;
            int _participantId = SecureStorageWrapper.GetParticipantId(_appId).Result;

            if (_participantId > 0)
            {
                // When a participant id is stored, the answer comes from the local database and no
                // network call is made.
                MyParticipantInfo = ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams).GetParticipantInfo(_participantId);
            }
            else
            {
                // The method waits for this task. The caller gets the fetched participant, which
                // is also stored as ParticipantId for later calls; on failure it gets the empty one.
                try
                {
                    Task.Run(async () =>
                    {
                        Participant fetched = await ParticipantsAPI.GetInstance(DBFactory.DBManagerParams).GetMyParticipantInfo(_authToken, 0);
                        if (fetched != null && fetched.Id > 0)
                        {
                            AnalyticsClient.Instance.TrackUserCreation(_authToken, _appId);
                            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(_appId, SecureStorageKey.ParticipantId), fetched.Id);
                            MyParticipantInfo = fetched;
                        }
                    }).Wait();
                }
                catch (Exception ex)
                {
                    ex.PrintWithDetails();
                }
            }
            return MyParticipantInfo;
        }

        /// <summary>
        /// Whether the chat has unread messages: with an entity (a program id) the flag of that
        /// program's channel, else of any program of the current event.
        /// </summary>
        public static async Task<bool> unreadCountAsync(string channelType = "", int entityId = 0)
        {
            var dbParams = DBFactory.DBManagerParams;
            int appId = SecureStorageWrapper.GetCurrentAppId().Result;
            int eventId = await SecureStorageWrapper.GetEventId(appId);
            if (dbParams == null || eventId <= 0)
            {
                return false;
            }
            var programs = ProgramSQLClient.GetInstance(dbParams);
            if (entityId > 0)
            {
                return programs.GetItemFromProgramList(entityId, eventId)?.IsUnreadProgramMessage ?? false;
            }
            return (await programs.GetProgramItems(null, Convert.ToString(eventId)))?.Any(x => x.IsUnreadProgramMessage) ?? false;
        }

        /// <summary>
        /// At a cold start: the event's group selection questions and the user's answers are
        /// fetched, and the questions still open come back.
        /// </summary>
        public static async Task<List<GroupSelections>> ManageColdStartGroupSelectionQuestions(string authToken, int eventId)
        {
            var dbParams = DBFactory.DBManagerParams;
            var api = GroupSelectionAPI.GetInstance(dbParams);
            await api.GetGroupSelection(authToken, eventId, null);
            await api.GetUserResponses(authToken);
            return GroupSelectionSQLClient.GetInstance(dbParams).GetUnAnswredGroupSelectionQuestions(eventId);
        }

        /// <summary>
        /// When the event's group selection changed after the questions last shown (or none were
        /// shown yet): the questions and the user's answers are fetched, and the questions still
        /// open since then come back, as the group selection screen shows them. Else none.
        /// </summary>
        public static async Task<List<GroupSelections>> ManageGroupSelection(int appId, string authToken, int eventId, DateTime? groupSelectionLastModifiedDate)
        {
            string stored = await SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(appId, eventId, "GroupSelectionLastModifiedDate"));
            DateTime? lastShown = DateTime.TryParse(stored, out var date) ? date : null;
            if (lastShown != null && groupSelectionLastModifiedDate != null && groupSelectionLastModifiedDate <= lastShown)
            {
                return new List<GroupSelections>();
            }
            var dbParams = DBFactory.DBManagerParams;
            var api = GroupSelectionAPI.GetInstance(dbParams);
            await api.GetGroupSelection(authToken, eventId, null);
            await api.GetUserResponses(authToken);
            var questions = GroupSelectionSQLClient.GetInstance(dbParams).GetGroupSelectionQuestions(eventId);
            return GroupSelectionHelper.GetAvailableGroupSelectionQuestions(questions, lastShown);
        }
    }
}
