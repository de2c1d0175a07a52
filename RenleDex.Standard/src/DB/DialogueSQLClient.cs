/*
 * Reads and updates dialogue notifications, their options, dimensions and saved responses for an
 * event in the local database, using the record helpers of RenleDexSQLClient. GetInstance hands
 * out one shared instance tied to the static connection conn. Queries by event return
 * notifications either grouped into folders by their Group name or as top-level items with no
 * group, and the unread lookups skip notifications that belong to a parent questionnaire. The
 * update methods load a record, change flags such as IsRead, IsAnswered or IsSelected, and write
 * it back through UpdateRecord or InsertOrReplaceRecordWithChildren.
 */
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.DBInterface;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB
{
    public class DialogueSQLClient : RenleDexSQLClient, IDialogueClient
    {
        static DialogueSQLClient _dialogueInstance;

        private DialogueSQLClient(DBManagerParams dParams) : base(dParams)
        {
        }

        public static DialogueSQLClient GetInstance(DBManagerParams dbParams)
        {
            try
            {
                // The instance is rebuilt when none exists or the shared connection is null; any
                // exception from construction is printed and swallowed, so the previous instance,
                // possibly null, is returned.
                if ((_dialogueInstance == null) || (conn == null))
                {
                    _dialogueInstance = new DialogueSQLClient(dbParams);
                }

            }
            catch (Exception ex)
            {

                ExtensionHelper.Print(ex);
            }
            return _dialogueInstance;
        }

        #region  public methods

        public async Task<List<Notification>> GetDialogueItems(string auth, string eventId)
        {
            // Convert.ToInt32 gives 0 for a null eventId and throws FormatException for
            // non-numeric text.
            int EventId = System.Convert.ToInt32(eventId);
            var infoItemlist = await GetRecords<Notification>(x => x.eventId == EventId, ConstantsHelper.NotificationsStoreName);
            if (infoItemlist != null)
            {
                infoItemlist = infoItemlist.OrderBy(x => x.SortOrder).ToList();
            }
            return infoItemlist;
        }

        public async Task<List<NotificationOption>> GetDialogueOptions(int notificationId)
        {
            return await GetRecords<NotificationOption>(x => x.NotificationId == notificationId, ConstantsHelper.NotificationsOptionsStoreName);
        }

        /// <summary>
        /// Get unread dialogues for the perticular event.
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public async Task<List<Notification>> GetUnreadItemsFromDialogues(int eventId)
        {
            return await GetRecords<Notification>(x => x.eventId == eventId && x.IsRead == false && x.ParentQuestionnaireId == 0, ConstantsHelper.NotificationsStoreName);
        }

        public async Task<List<Notification>> GetDialoguesFromGroup(int eventId, string groupName)
        {
            var infoItemlist = await GetRecords<Notification>(x => x.eventId == eventId && x.Group == groupName && x.ParentQuestionnaireId == 0);
            if (infoItemlist != null)
            {
                // The later OrderByDescending becomes the primary sort, newest Created first;
                // since LINQ ordering is stable, notifications with equal Created stay in
                // SortOrder order.
                infoItemlist = infoItemlist.OrderBy(x => x.SortOrder).OrderByDescending(x => x.Created).ToList();
            }
            return infoItemlist;
        }

        public async Task<Notification> GetItemFromDialogues(int notificationId)
        {
            return this.GetRecord<Notification>(x => x.Id == notificationId);
        }

        public async Task<List<NotificationDimension>> GetNotificationDimensions(int notificationId, int eventId)
        {
            var notificationDimensions = await GetRecords<NotificationDimension>(x => x.NotificationId == notificationId);
            if (notificationDimensions != null)
            {
                notificationDimensions = notificationDimensions.OrderBy(x => x.NotificationDimensionValue).ToList();
            }
            return notificationDimensions;
        }

        public void SaveScalingDialogueResponses(List<NotificationOption> notificationOption)
        {
            // Writes each option back one at a time; the ranking variant below does the same, so
            // both rely on the caller having already set the new values on the options.
            for (int i = 0; i < notificationOption.Count; i++)
            {
                this.UpdateRecord(notificationOption[i]);
            }
        }

        public void SaveRankingDialogueResponses(List<NotificationOption> notificationOption)
        {
            for (int i = 0; i < notificationOption.Count; i++)
            {
                this.UpdateRecord(notificationOption[i]);
            }

        }

        public void UpdateIsReadDialogue(int notificationId)
        {
            // A missing notification is ignored; otherwise IsRead is set and the whole record is
            // written back with its children.
            var item = this.GetRecord<Notification>(x => x.Id == notificationId);
            if (item != null)
            {
                item.IsRead = true;
                this.InsertOrReplaceRecordWithChildren(item);
            }
        }

        public async void UpdateSingleChoiceOptionSelection(int notificationId, int notificationItemId)
        {
            // Clears IsSelected on every option of the notification first, so that afterwards at
            // most the chosen option is selected, and only if its Id is among them.
            var notificationOptions = await GetRecords<NotificationOption>(x => x.NotificationId == notificationId);
            foreach (var optionObj in notificationOptions)
            {
                optionObj.IsSelected = false;
                this.UpdateRecord(optionObj);

            }
            NotificationOption notificationOption = notificationOptions.Where(x => x.Id == notificationItemId).FirstOrDefault();
            if (notificationOption != null)
            {
                notificationOption.IsSelected = true;
                this.UpdateRecord(notificationOption);
            }
        }

        public void UpdateNotificationAnswred(int notificationId, string textAnswer = null)
        {
            var item = this.GetRecord<Notification>(x => x.Id == notificationId);
            if (item != null)
            {
                item.IsAnswered = true;
                // TextAnswer is overwritten even when textAnswer is null, which is the default for
                // calls without a text.
                item.TextAnswer = textAnswer;
                this.InsertOrReplaceRecordWithChildren(item);
            }
        }

        public string GetCorrectOptionHash(int forPickCorrectDialogueId)
        {
            lock (conn)
            {
                // Matches only notifications of type CorrectAnswerChoice; any other type or an
                // unknown id yields null.
                var forPickCorrectDialogue = conn.Table<Notification>().FirstOrDefault(c => c.NotificationType == "CorrectAnswerChoice" && c.Id == forPickCorrectDialogueId);
                return forPickCorrectDialogue?.NotificationCorrectOption;
            }
        }

        public async Task<DialogueOptionsResponse> GetSavedDialogueResponses(int notificationId)
        {
            // Looks the response up by its id, using the notification id as that key.
            return await GetRecordById<DialogueOptionsResponse>(notificationId);
        }

        public async void DeleteUnAnsweredDialgouesForEvent(int eventId)
        {
            // Only notifications that are not yet answered are passed to
            // DeleteRecordsWithChildren; answered ones stay.
            var notifications = await GetRecords<Notification>(x => x.eventId == eventId && x.IsAnswered == false);
            this.DeleteRecordsWithChildren(notifications);
        }

        public Dictionary<string, List<Notification>> GetDialogueFolders(int eventId)
        {
            lock (conn)
            {
                // Notifications with a null or empty Group are left out here and served by
                // GetDialogueTopLevelItemList; GroupBy keeps the SortOrder-then-newest-first order
                // inside each group, and the dictionary is keyed by group name.
                return this.GetRecordsWithChildren<Notification>(x => x.eventId == eventId && x.Group != null && x.Group != string.Empty).OrderBy(x => x.SortOrder).ThenByDescending(x => x.Created).GroupBy(s => s.Group).ToDictionary(x => x.Key, x => x.ToList());
            }
        }

        public List<Notification> GetDialogueTopLevelItemList(int eventId)
        {
            lock (conn)
            {
                return this.GetRecordsWithChildren<Notification>(x => x.eventId == eventId && (x.Group == null || x.Group.Equals(string.Empty))).OrderBy(x => x.SortOrder).ThenByDescending(x => x.Created).ToList();
            }
        }

        public int UpdateDialogueDatetime(int eventId, DateTime time)
        {
            lock (conn)
            {
                // NotificationDatetime and LastNotificationRequestTime both get the same time; the
                // result is the value of conn.Update, or 0 when the event has no stored request
                // time row.
                var requestedTimeData = conn.Table<RequestedTimeUtility>().FirstOrDefault(c => c.eventid == eventId);
                if (requestedTimeData != null)
                {
                    requestedTimeData.NotificationDatetime = time;
                    requestedTimeData.LastNotificationRequestTime = time;
                    return conn.Update(requestedTimeData);
                }
                return 0;
            }
        }

        public int GetUnreadItemsCount(int eventId)
        {
            // Uses the same filter as GetUnreadItemsFromDialogues, so the count matches the length
            // of that list.
            return this.GetRecordsCount<Notification>(x => x.eventId == eventId && x.IsRead == false && x.ParentQuestionnaireId == 0, ConstantsHelper.NotificationsStoreName);
        }

        #endregion

    }
}
