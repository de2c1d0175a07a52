/*
 * Resolves the programs and information categories that a dialogue links to into display models,
 * and keeps only those visible to the participant's groups. A caller can first call
 * GetAllLinkedEntitiesStatus to mark each link as existing locally, missing, or in a different
 * group. It then either builds models from the local database with GetLinkedItemsFromDB, or passes
 * that status list to GetLinkedItemsFromAPI, which pulls whole lists from the API only when some
 * link of a type is missing locally. The participant group string and the time zone given to the
 * constructor are shared by every lookup and every model. Single records are group-checked by
 * IsEntityBelongsToSameGroup, while list queries and API results are given the same group string.
 */
using EventApp.Core.HelperClasses.DialogueHelper;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Core.Model;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EventApp.Core.HelperClasses.DialogueHelper
{
    public sealed class  DialogueLinkedItemHelper
    {
        /// <summary>
        /// Semicolon-separated group names of the participant; never null after construction, so
        /// splitting it in IsEntityBelongsToSameGroup cannot fail.
        /// </summary>
        private readonly string _participantGroups;
        /// <summary>
        /// Copied only into program models; category models leave the time zone unset.
        /// </summary>
        private readonly string _ianaTimeZone;

        public DialogueLinkedItemHelper(string participantGroups, string ianaTimeZone)
        {
            _participantGroups = participantGroups ?? string.Empty;
            _ianaTimeZone = ianaTimeZone;
        }

        /// <summary>
        /// Looks up each link in the local database once, in input order, and gives one EntityInfo
        /// per link, duplicates included; the result has the input shape GetLinkedItemsFromAPI
        /// expects.
        /// </summary>
        public List<EntityInfo> GetAllLinkedEntitiesStatus(List<NotificationLinkedItems> entities)
        {
            List<EntityInfo> entitiesInfo = new List<EntityInfo>();

            foreach(var entity in entities)
            {
                EntityInfo entityStaus = new EntityInfo
                {
                    Id = entity.EntityId,
                    EntityType = entity.Type,
                    EntityStatus = GetEntityStatus(entity.EntityId, entity.Type)
                };

                entitiesInfo.Add(entityStaus);
            }

            return entitiesInfo;
        }

        /// <summary>
        /// Builds models only from local records. A link is dropped when its record is absent or
        /// fails the group check, and links of any type other than Program or Information are
        /// ignored, so the output keeps input order but can be shorter than the input.
        /// </summary>
        public List<DialogueLinkedItemModel> GetLinkedItemsFromDB(List<NotificationLinkedItems> entities)
        {
            List<DialogueLinkedItemModel> validLinkedItems = new List<DialogueLinkedItemModel>();

            foreach(var entity in entities)
            {
                if(entity.Type == EntityType.Program)
                {
                    ProgramItems program = GetProgramById(entity.EntityId);
                    if(program != null && IsEntityBelongsToSameGroup(program.ParticipantstringGroups))
                    {
                        var linkedItem = GetModel(program);
                        validLinkedItems.Add(linkedItem);
                    }
                }else if(entity.Type == EntityType.Information)
                {
                    CustomCategoryItem customCategory = GetCustomCategoryId(entity.EntityId);
                    if (customCategory != null && IsEntityBelongsToSameGroup(customCategory.ParticipantstringGroups))
                    {
                        var linkedItem = GetModel(customCategory);
                        validLinkedItems.Add(linkedItem);
                    }
                }
            }

            return validLinkedItems;
        }

        /// <summary>
        /// Whole lists are loaded once per type rather than once per link. If any link of a type is
        /// NotExists, that type's list comes from the API, otherwise from the local database, and a
        /// type with no links loads nothing. Each link is then matched by Id against its list,
        /// unmatched links are dropped, and every type other than Program is looked up among the
        /// categories.
        /// </summary>
        public async Task<List<DialogueLinkedItemModel>> GetLinkedItemsFromAPI(string authToken, int eventId, List<EntityInfo> entitiesInfo)
        {
            // fetch the data from the API if atleast one of the entities is not exists in the local db
            
            var programEntities = entitiesInfo.Where(x => x.EntityType == EntityType.Program);
            // Stays empty when there are no program links, so the matching loop below simply finds
            // nothing for programs.
            var programs = new List<ProgramItems>();

            // fetch the programs only if they are in the list
            if (programEntities != null && programEntities.Any())
            {
                if (programEntities.Any(x => x.EntityStatus == EntityStatus.NotExists))
                {
                    programs = await FetchProgramsFromAPI(authToken, eventId);
                }
                else
                {
                    programs = GetProgramsFromDB(eventId);
                }
            }

            var categoriesEntities = entitiesInfo.Where(x => x.EntityType == EntityType.Information);
            List<CustomCategoryItem> customCategories;
            if (categoriesEntities != null && categoriesEntities.Any())
            {
                if (categoriesEntities.Any(x => x.EntityStatus == EntityStatus.NotExists))
                {
                    customCategories = await FetchCustomCategoriesFromAPI(authToken, eventId);
                }
                else
                {
                    customCategories = GetCustomCategoriesFromDB(eventId);
                }
            }
            else
            {
                customCategories = new List<CustomCategoryItem>();
            }

            var linkedItems = new List<DialogueLinkedItemModel>();

            foreach (var entity in entitiesInfo)
            {
                if (entity.EntityType == EntityType.Program)
                {
                    // If the loaded list holds duplicate Ids, the first match wins.
                    var program = programs.FirstOrDefault(x => x.Id == entity.Id);
                    if (program != null)
                    {
                        var linkedItem = GetModel(program);
                        linkedItems.Add(linkedItem);
                    }
                }else
                {
                    var customCategory = customCategories.FirstOrDefault(x => x.Id == entity.Id);
                    if (customCategory != null)
                    {
                        var linkedItem = GetModel(customCategory);
                        linkedItems.Add(linkedItem);
                    }
                }
            }

            return linkedItems;
        }

        /// <summary>
        /// NotExists is returned before any group check, so a missing record is never reported as
        /// DifferentGroup. Every type other than Program is resolved as a category, unlike
        /// GetLinkedItemsFromDB, which ignores other types.
        /// </summary>
        private EntityStatus GetEntityStatus(int entityId, EntityType type)
        {
            string entityStringGroup;

            if (type == EntityType.Program)
            {
                var program = GetProgramById(entityId);
                if (program == null)
                {
                    return EntityStatus.NotExists;
                }

                entityStringGroup = program.ParticipantstringGroups;
            }
            else
            {
                var customCategory = GetCustomCategoryId(entityId);
                if (customCategory == null)
                {
                    return EntityStatus.NotExists;
                }

                entityStringGroup = customCategory.ParticipantstringGroups;
            }

            // check that the program lies in the same group as the participant
            if (!IsEntityBelongsToSameGroup(entityStringGroup))
            {
                return EntityStatus.DifferentGroup;
            }

            return EntityStatus.Exists;
        }

        /// <summary>
        /// Splits both strings on ';' and succeeds when they share any segment. The empty segment
        /// is always added on the participant side, so an entity whose group string is empty
        /// matches every participant. Example: participant 'A;B' gives {A, B, ''}; entity 'B;C'
        /// shares B and matches, entity 'C' does not, and entity '' matches through the empty
        /// segment. entityGroup must not be null, since it is split directly.
        /// </summary>
        private bool IsEntityBelongsToSameGroup(string entityGroup)
        {
            var participantGroups = _participantGroups.Split(';').ToList();
            if (!participantGroups.Contains(string.Empty))
            {
                participantGroups.Add(string.Empty);
            }

            var filteredGroups = entityGroup.Split(";").ToList().Intersect(participantGroups);
            return filteredGroups is not null && filteredGroups.Any();
        }

        private ProgramItems GetProgramById(int entityId)
        {
            // A null result is what callers treat as the record not existing locally.
            return ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).GetRecordWithoutChildren<ProgramItems>(x => x.Id == entityId, "");
        }

        private CustomCategoryItem GetCustomCategoryId(int entityId)
        {
            return CustomCategorySQLClient.GetInstance(DBFactory.DBManagerParams).GetRecordWithoutChildren<CustomCategoryItem>(x => x.Id == entityId, "");
        }

        /// <summary>
        /// Program models carry the start, end and hide-end-time fields plus the helper's time
        /// zone, while category models carry only id, name and icon.
        /// </summary>
        private DialogueLinkedItemModel GetModel(ProgramItems program)
        {
            return new DialogueLinkedItemModel
            {
                EntityId = program.Id,
                Title = program.Title,
                HideEndTimeDuration = program.HideEndTimeDuration,
                StartDate = program.StartDate,
                EndDate = program.EndDate,
                ImageUrl = program.MainMediaUrl,
                EntityType = EntityType.Program,
                IanaTimeZone = _ianaTimeZone
            };
        }

        private DialogueLinkedItemModel GetModel(CustomCategoryItem customCategory)
        {
            return new DialogueLinkedItemModel
            {
                EntityId = customCategory.Id,
                Title = customCategory.Name,
                ImageUrl = customCategory.IconUrl,
                EntityType = EntityType.Information
            };
        }
        /// <summary>
        /// Downloads every category of the event and then narrows the list to the participant's
        /// groups with FilterGroupHelper; the event id is sent as a string.
        /// </summary>
        private async Task<List<CustomCategoryItem>> FetchCustomCategoriesFromAPI(string AuthToken, int eventId)
        {
            var result = await CustomCategoryAPI.GetInstance(DBFactory.DBManagerParams)
                                .GetCustomCategories(AuthToken, eventId.ToString());

            return FilterGroupHelper.FilterListForParticipantGroups<CustomCategoryItem>(result, _participantGroups);
        }

        /// <summary>
        /// Same as the category fetch, but for programs.
        /// </summary>
        private async Task<List<ProgramItems>> FetchProgramsFromAPI(string AuthToken, int eventId)
        {
            var result = await ProgramsAPI.GetInstance(DBFactory.DBManagerParams)
                                .GetPrograms(AuthToken, eventId.ToString());

            return FilterGroupHelper.FilterListForParticipantGroups<ProgramItems>(result, _participantGroups);
        }

        /// <summary>
        /// Local counterparts of the API fetches; here the group string is handed to the query
        /// instead of being applied to the results afterwards.
        /// </summary>
        private List<CustomCategoryItem> GetCustomCategoriesFromDB(int eventId)
        {
            return CustomCategorySQLClient.GetInstance(DBFactory.DBManagerParams)
                                          .GetCustomCategoryListWithoutChildrenForParticipantGroups(eventId, _participantGroups);
        }

        private List<ProgramItems> GetProgramsFromDB(int eventId)
        {
            return ProgramSQLClient.GetInstance(DBFactory.DBManagerParams)
                                          .GetProgramListWithoutChildrenForParticipantGroups(eventId, _participantGroups);
        }
    }
}
