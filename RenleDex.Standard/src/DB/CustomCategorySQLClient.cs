/*
 * Reads custom category items, category folders, media and linked programs for an event from the
 * local database, using the record helpers inherited from RenleDexSQLClient. Callers get the
 * single instance through GetInstance, which depends on the static connection conn shared with the
 * base class. The synchronous list queries lock conn, sort by SortOrder then Name, and pass the
 * list to FilterGroupHelper, which keeps the entries matching the participant groups string. The
 * async queries await GetRecords and sort the result afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.DBInterface;

using RenleDex.Standard.Model;

namespace RenleDex.Standard.DB
{
    public class CustomCategorySQLClient : RenleDexSQLClient, ICustomCategoryClient
    {

        /// <summary>
        /// The single instance handed out by GetInstance; the constructor is private, so
        /// GetInstance is the only way to get one.
        /// </summary>
        static CustomCategorySQLClient _customCategoryInstance;
        private CustomCategorySQLClient(DBManagerParams dParams) : base(dParams)
        {
        }

        public static CustomCategorySQLClient GetInstance(DBManagerParams dbParams)
        {
            // A new instance is built when none exists yet or when the shared connection is null;
            // otherwise the existing one is returned and dbParams is not used.
            if ((_customCategoryInstance == null) || (conn == null))
            {
                _customCategoryInstance = new CustomCategorySQLClient(dbParams);
            }
            return _customCategoryInstance;
        }
        public async Task<List<CustomCategoryItem>> GetInformationItems(string auth, string eventId)
        {
            // Convert.ToInt32 turns a null eventId into 0 and throws FormatException on text that
            // is not an integer.
            int Eventid = System.Convert.ToInt32(eventId);
            var infoItemlist = await GetRecords<CustomCategoryItem>(x => x.EventId == Eventid, HelperClasses.ConstantsHelper.CustomCategoryStoreName);

            // A null result is returned unchanged, and an empty one is not sorted.
            if (infoItemlist != null && infoItemlist.Any())
            {
                infoItemlist = infoItemlist.OrderBy(x => x.SortOrder).ToList();
            }

            return infoItemlist;
        }

        public List<CustomCategoryItem> GetInformationFolderItems(string auth, int folderId, int eventId)
        {
            return null;
        }

        public List<CustomCategoryItem> GetCustomCategoryListWithParticipantGroups(int eventId, string partipantGroups)
        {
            lock (conn)
            {
                var list = this.GetRecordsWithChildren<CustomCategoryItem>(x => x.EventId == eventId).OrderBy(x => x.SortOrder).ThenBy(x => x.Name).ToList();
                return HelperClasses.FilterGroupHelper.FilterListForParticipantGroups(list, partipantGroups);
            }
        }

        public List<CustomCategoryItem> GetCustomCategoryListWithoutChildrenForParticipantGroups(int eventId, string partipantGroups)
        {
            lock (conn)
            {
                var list = this.GetRecordsWithOutChildren<CustomCategoryItem>(x => x.EventId == eventId).OrderBy(x => x.SortOrder).ThenBy(x => x.Name).ToList();
                return HelperClasses.FilterGroupHelper.FilterListForParticipantGroups(list, partipantGroups);
            }
        }

        /// <summary>
        /// Top level means items that are not linked to any folder, that is, LinkedCategoryFolderId
        /// is null; the items of one folder come from the folder-id variant below.
        /// </summary>
        public List<CustomCategoryItem> GetTopLevelCustomCategoryListWithParticipantGroups(int eventId, string partipantGroups)
        {
            lock (conn)
            {
                var list = this.GetRecordsWithChildren<CustomCategoryItem>(x => ((x.EventId == eventId) && (x.LinkedCategoryFolderId == null))).OrderBy(x => x.SortOrder).ThenBy(x => x.Name).ToList();
                return HelperClasses.FilterGroupHelper.FilterListForParticipantGroups(list, partipantGroups);
            }
        }

        public List<CustomCategoryItem> GetCustomCategoryListWithParticipantGroupsForFolderId(int folderId, int eventId, string partipantGroups)
        {
            lock (conn)
            {
                var list = this.GetRecordsWithChildren<CustomCategoryItem>(x => ((x.EventId == eventId) && (x.LinkedCategoryFolderId == folderId))).OrderBy(x => x.SortOrder).ThenBy(x => x.Name).ToList();
                return HelperClasses.FilterGroupHelper.FilterListForParticipantGroups(list, partipantGroups);
            }
        }

        public bool HasCustomCategoryItemsForFolder(int folderId, int eventId)
        {
            lock (conn)
            {
                // Loads items without children because only their presence matters; the result is
                // true when at least one item of the event is linked to the folder.
                var items = this.GetRecordsWithOutChildren<CustomCategoryItem>(x => ((x.EventId == eventId) && (x.LinkedCategoryFolderId == folderId))).ToList();
                return items.Any();
            }
        }

        /// <summary>
        /// Passes pinnedToMenu as false, so this returns only folders that are not pinned to the
        /// menu, not all folders; pinned ones come from GetPinnedCategoryFolders.
        /// </summary>
        public async Task<List<CategoryFolder>> GetCategoryFolders(int eventId)
        {
            return await GetCategoryFolders(eventId, false);
        }

        public async Task<List<CategoryFolder>> GetPinnedCategoryFolders(int eventId)
        {
            return await GetCategoryFolders(eventId, true);
        }

        private async Task<List<CategoryFolder>> GetCategoryFolders(int eventId, bool pinnedToMenu)
        {
            var results = await GetRecords<CategoryFolder>(x => ((x.EventId == eventId) && (x.PinnedToMenu == pinnedToMenu)));
            // The null-conditional keeps a null result as null; otherwise the folders are sorted
            // by Name.
            return results?.OrderBy(x => x.Name).ToList();
        }

        public CustomCategoryItem GetItemFromCustomCategoryList(int customCategoryId)
        {
            return this.GetRecord<CustomCategoryItem>(x => x.Id == customCategoryId);
        }

        public async Task<List<CustomCategoryMedia>> GetCustomCategoryMedia(int informationId)
        {
            return await GetRecords<CustomCategoryMedia>(x => x.CustomCategoryId == informationId);
        }

        public async Task<List<LinkedProgram>> GetLinkedPrograms(int informationId)
        {
            return await GetRecords<LinkedProgram>(x => x.CustomCategoryItemId == informationId);
        }

    }
}
