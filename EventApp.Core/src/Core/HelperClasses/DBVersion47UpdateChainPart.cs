/*
 * Migrates an event database to a newer schema in a single SQLite transaction. Every old table
 * involved is first read into memory, some through SQLiteNetExtensions recursive loads so their
 * child rows come along, and then dropped. The new tables are created next, and each old record is
 * mapped field by field into a new model type. Records are matched to their children by id fields
 * in the flat lists. The results are inserted, and old Utility rows are then merged into
 * RequestedTimeUtility. A commit makes every drop, create and insert take effect together, and an
 * exception rolls all of them back.
 */
using EventApp.Models;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Model.Programs;
using SQLite;
using SQLiteNetExtensions;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensions.Attributes;
using SQLiteNetExtensions.Interfaces;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Implements IDBVersionUpdateChainPart through one Execute method. It holds no fields, so each
    /// call works only from the database found at the given path.
    /// </summary>
    class DBVersion47UpdateChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Opens a new SQLiteConnection on dbPath, which is disposed when the using block ends,
        /// after either the commit or the rollback. The method returns nothing, so a caller cannot
        /// tell whether the migration was applied.
        /// </summary>
        public void Execute(string dbPath)
        {
            // Every step below runs on this one connection inside one transaction. A failure part
            // way rolls back every drop and insert made so far, and the catch at the end only
            // prints the exception, so Execute returns normally with the old tables kept.
            using (var conn = new SQLiteConnection(dbPath))
            {
                // The try covers every read, drop, create and insert, so any exception thrown by
                // the library or by a conversion lands in the single catch below.
                try
                {
                    // In SQLite, DROP TABLE and CREATE TABLE are transactional, so the rollback in
                    // the catch also restores every dropped table with its rows, not just the
                    // inserted data.
                    conn.BeginTransaction();
                     // The old information categories must be read with their children before any
                     // table drops. Recursive loading fills InfoVirtualMeetingDetails and its
                     // VODDetails, and those two tables are dropped on the next lines, so reading
                     // later would lose them.
                     var CustomCategories = conn.GetAllWithChildren<CustomCategories>(recursive: true);

                    // The order is read first, then drop. Each old table is loaded into memory
                    // before it is dropped, because the new tables are created only after every
                    // old one is gone.
                    conn.DropTable<InfoVODDetails>();

                    // Dropped only after the recursive read above. From here on, its rows exist
                    // only as the InfoVirtualMeetingDetails property of each loaded category.
                    conn.DropTable<InfoVirtualMeetingDetails>();
                    // The category rows now live only in the CustomCategories list, which the item
                    // loop further down turns into CustomCategoryItem and CategoryFolder rows.
                    conn.DropTable<CustomCategories>();

                    // Medias and linked programs are read as flat lists. They are matched to their
                    // item later by customCategoryItemId, not through relationships.
                    var CustomCategoryMedias = conn.Table<CustomCategoryMedias>().ToList();
                    // The medias are kept only in the in-memory list. They are later attached to
                    // the item whose Id equals their customCategoryItemId.
                    conn.DropTable<CustomCategoryMedias>();

                    // Read as whole rows so that ProgramId, customCategoryItemId and Title can be
                    // copied into the new LinkedProgram records.
                    var LinkedPrograms = conn.Table<LinkedPrograms>().ToList();
                    // Dropped before the new LinkedProgram table is created. Because the old table
                    // is already gone, the new table can be created even if both map to the same
                    // name.
                    conn.DropTable<LinkedPrograms>();


                    // Programs are loaded recursively for the same reason as the categories. Their
                    // VirtualMeetingDetails and VODDetails tables are dropped just below.
                    var Programs = conn.GetAllWithChildren<Core.Model.Programs>(recursive: true);

                    // Dropped after the recursive read, so every program and its loaded details
                    // are held in the Programs list.
                    conn.DropTable<Core.Model.Programs>();

                    // Program detail rows now live only as the VirtualMeetingDetails property of
                    // each loaded program.
                    conn.DropTable<Core.Model.VirtualMeetingDetails>();
                    // VOD rows now live only under each program's
                    // VirtualMeetingDetails.VODDetails.
                    conn.DropTable<Core.Model.VODDetails>();


                    // These rows become the new Tags rows near the end, independent of any
                    // program.
                    var ApplicationInstanceTags = conn.Table<ApplicationInstanceTags>().ToList();
                    conn.DropTable<ApplicationInstanceTags>();

                    // Read as a flat list. Each row is later matched to its program through
                    // ProgramId.
                    var ProgramMedia =conn.Table<Core.Model.ProgramMedia>().ToList(); 
                    conn.DropTable<Core.Model.ProgramMedia>();

                    // Matched to programs later through the lowercase programId field.
                    var ProgramCustomCategories = conn.Table<Core.Model.ProgramCustomCategories>().ToList();
                    conn.DropTable<Core.Model.ProgramCustomCategories>();

                    // Each track row later becomes a TrackInformations row keyed by trackId.
                    var ProgramTrack = conn.Table<Core.Model.ProgramTrack>().ToList();
                    conn.DropTable<Core.Model.ProgramTrack>();

                    // Program tags are not copied as rows. They are only turned into each
                    // program's comma separated id string.
                    var ProgramTags = conn.Table<Core.Model.ProgramTags>().ToList();
                    conn.DropTable<Core.Model.ProgramTags>();

                    // Each question later becomes an EvaluationQuestions row whose Id is the old
                    // EQID.
                    var EvaluationQuestion = conn.Table<EvaluationQuestion>().ToList();
                    conn.DropTable<EvaluationQuestion>();

                    // Answers are later grouped by ProgramItemID into one ProgramEvaluationAnswers
                    // record per program.
                    var EvaluationQuestionAnswer = conn.Table<EvaluationQuestionAnswer>().ToList();
                    conn.DropTable<EvaluationQuestionAnswer>();

                    // The load is non-recursive, which still fills the question's direct children,
                    // ProgramQuestionOptions. The options table is dropped right after, so it must
                    // be read here.
                    var ProgramQuestions = conn.GetAllWithChildren<Core.Model.ProgramQuestion>(recursive: false);
                    // The question table is dropped before the option table. Both have already
                    // been read through the load above.
                    conn.DropTable<Core.Model.ProgramQuestion>();
                    // The options now exist only in each loaded question's ProgramQuestionOptions
                    // list.
                    conn.DropTable<Core.Model.ProgramQuestionOption>();

                    // Responses are read flat. They are later matched to questions through
                    // ProgramQuestionId.
                    var ProgramQuestionResponses = conn.Table<Core.Model.ProgramQuestionResponse>().ToList();
                    conn.DropTable<Core.Model.ProgramQuestionResponse>();


                    // The new tables are created only after all the old ones are dropped. Some new
                    // types share a name with old ones, such as ProgramMedia,
                    // ProgramCustomCategories, ProgramQuestionOption and ProgramQuestionResponse,
                    // and may map to the same table names.
                    conn.CreateTables<CustomCategoryItem, CustomCategoryMedia, CategoryFolder,LinkedProgram>();
                    // A single VirtualMeetingDetails table serves both information items and
                    // programs. Rows tell them apart by whether InformationId or ProgramId is set.
                    conn.CreateTable<VirtualMeetingDetails>();
                    // VOD rows are shared the same way. Each one is written as the child of a
                    // VirtualMeetingDetails record.
                    conn.CreateTable<VODDetails>();

                    // These are the program-side tables. ProgramItems rows and their medias,
                    // linked categories and details are all written by one recursive insert later.
                    conn.CreateTables<ProgramItems, ProgramMedia, ProgramCustomCategories,TrackInformations, Tags >();
                    // These are the question-side tables. ParticipantQuestions rows are later
                    // written with their option lists, and responses are written on their own.
                    conn.CreateTables <ParticipantQuestions,ProgramQuestionOption, ProgramQuestionResponse >();

                    // ProgramEvaluationAnswersDTO gets its own table because each answer group
                    // stores its DTO list as a child relation.
                    conn.CreateTables<EvaluationQuestions, ProgramEvaluationAnswers, ProgramEvaluationAnswersDTO>();

                    // The list is declared at method level because it is filled inside the program
                    // loop but inserted outside that branch. The empty collection expression gives
                    // an empty List.
                    List<ProgramEvaluationAnswers> ProgramEvaluationAnswersList = [];


                    // With no old categories nothing is inserted here, but the new tables already
                    // exist and stay empty.
                    if (CustomCategories!=null && CustomCategories.Any())
                    {
                        // These collect the new items so that each table gets a single bulk insert
                        // after the loop, rather than one insert per record.
                        var SelectedDBCustomCategoryItem = new List<CustomCategoryItem>();
                        // Holds one folder per distinct folderId. Existence is checked against
                        // this list while the loop runs.
                        var SelectedDBCategoryFolder = new List<CategoryFolder>();

                        // Each old category record produces exactly one CustomCategoryItem,
                        // whether or not it has links, medias, details or a folder.
                        foreach (var existingInformation in CustomCategories)
                        {
                            {
                                // The new Id is taken from customCategoryItemId, not from any row
                                // id of the old record. The linked programs and medias below are
                                // matched against this value.
                                var newInformation = new CustomCategoryItem
                                {
                            EventId = existingInformation.eventId,
                            HasLinks = existingInformation.HasLinks,
                            HasMedia = existingInformation.HasMedia,
                            Id = existingInformation.customCategoryItemId,
                            Name = existingInformation.Name,
                            Description = existingInformation.Description,
                            Created = existingInformation.Created,
                            Modified = existingInformation.Modified,
                            IconUrl = existingInformation.IconUrl,
                            FeaturedImageUrl = existingInformation.FeaturedImageUrl,
                            Address = existingInformation.Address,
                            City = existingInformation.City,
                            Latitude = existingInformation.Latitude,
                            Longitude = existingInformation.Longitude,
                            SortOrder = existingInformation.SortOrder,
                          

                            VirtualMeetingType = existingInformation.VirtualMeetingType,
                            VirtualMeetingLink = existingInformation.VirtualMeetingLink,
                            VirtualMeetingCode = existingInformation.VirtualMeetingCode,
                            VirtualMeetingAdminBaseUrl = existingInformation.VirtualMeetingAdminBaseUrl,
                            ContentType = existingInformation.ContentType,
                            ContentUrl = existingInformation.ContentUrl,
                            ShowFeatureImageBelowTitle = existingInformation.ShowFeatureImageBelowTitle,

                            LinkedParticipantsIdsString = existingInformation.LinkedParticipantsIds,
                            ParticipantstringGroups = existingInformation.ParticipantGroups
                        };

                                // Each item rescans the full linked-program list. This is a linear
                                // scan per item, so the cost grows as items times links.
                                if (LinkedPrograms != null && LinkedPrograms.Any())
                                {
                                    // Where is lazy, so both the Any call and the foreach below
                                    // run this filter over the whole list again. For example, with
                                    // 50 links the filter checks 50 rows twice for this item.
                                    var dbLinkedPrograms = LinkedPrograms.Where(x => x.customCategoryItemId == newInformation.Id);
                                    if (dbLinkedPrograms != null && dbLinkedPrograms.Any())
                                    {
                                        // The list is built only when at least one link matches.
                                        // Otherwise LinkedPrograms keeps whatever default the new
                                        // type gives it.
                                        var newDbLinkedPrograms = new List<LinkedProgram>();
                                        foreach (var dbLinkedProgram in dbLinkedPrograms)
                                        {
                                            // Only ProgramId, the item id and Title are copied. No
                                            // old row id is carried over to the new link record.
                                            var newDbLinkedProgram = new LinkedProgram
                                            {
                                                ProgramId = dbLinkedProgram.ProgramId,
                                                CustomCategoryItemId = dbLinkedProgram.customCategoryItemId,
                                                Title = dbLinkedProgram.Title
                                            };
                                            newDbLinkedPrograms.Add(newDbLinkedProgram);
                                        }
                                        // Attaching the links here lets the recursive insert of
                                        // the items write them as child rows.
                                        newInformation.LinkedPrograms = newDbLinkedPrograms;
                                    }
                                }

                                if (CustomCategoryMedias != null && CustomCategoryMedias.Any())
                                {
                                    // Matches medias the same way as the links, comparing their
                                    // customCategoryItemId with the new item's Id.
                                    var dbLinkMedias = CustomCategoryMedias.Where(x => x.customCategoryItemId == newInformation.Id);
                                    if (dbLinkMedias != null && dbLinkMedias.Any())
                                    {
                                        var newCustomCategoryMedias = new List<CustomCategoryMedia>();
                                        foreach (var dbLinkedMedias in dbLinkMedias)
                                        {
                                            // Unlike program medias further down, category medias
                                            // keep the old row's own Id and also carry the
                                            // CustomCategoryId.
                                            var newDbLinkedMedias = new CustomCategoryMedia
                                            {
                                                Id = dbLinkedMedias.Id,
                                                IsImage = dbLinkedMedias.IsImage,
                                                IsVideo = dbLinkedMedias.IsVideo,
                                                CustomCategoryId = dbLinkedMedias.CustomCategoryId,
                                                CustomCategoryItemId = dbLinkedMedias.customCategoryItemId,
                                                Url = dbLinkedMedias.Url,
                                                ThumbUrl = dbLinkedMedias.ThumbUrl,
                                                Title = dbLinkedMedias.Title,
                                                Type = dbLinkedMedias.Type
                                            };
                                            newCustomCategoryMedias.Add(newDbLinkedMedias);
                                        }
                                        // The medias are attached so the recursive insert writes
                                        // them along with their item.
                                        newInformation.CustomCategoryMedias = newCustomCategoryMedias;
                                    }
                                }

                                // Only details that were actually loaded are carried over. The new
                                // record keeps InformationId as its owner key. The program branch
                                // sets ProgramId instead.
                                if (existingInformation.InfoVirtualMeetingDetails != null)
                                {
                                    // This value is present only because the categories were
                                    // loaded with recursive set to true before their detail tables
                                    // were dropped.
                                    var infoVirtualMeetingDetails = existingInformation.InfoVirtualMeetingDetails;
                                    // Only status, owner id and the three UTC times are copied
                                    // into the new details record.
                                    var VirtualMeetingDetail = new VirtualMeetingDetails()
                                    {

                                        VirtualMeetingStatus = infoVirtualMeetingDetails.VirtualMeetingStatus,
                                        InformationId = infoVirtualMeetingDetails.InformationId,
                                        VirtualMeetingItemStartUTC = infoVirtualMeetingDetails.VirtualMeetingItemStartUTC,
                                        VirtualMeetingItemEndUTC = infoVirtualMeetingDetails.VirtualMeetingItemEndUTC,
                                        CurrentUTC = infoVirtualMeetingDetails.CurrentUTC
                                    };

                                    // The VOD record is copied only when the old details had one
                                    // loaded. Otherwise the new details have no VOD child.
                                    if (infoVirtualMeetingDetails.VODDetails != null)
                                    {
                                        var infoVODDetails = infoVirtualMeetingDetails.VODDetails;

                                        // Every VOD field is copied one to one. InformationId ties
                                        // the record to the information item rather than to a
                                        // program.
                                        var VODDetail = new VODDetails()
                                        {
                                            InformationId = infoVODDetails.InformationId,
                                            VodDetailId = infoVODDetails.VodDetailId,
                                            ApplicationId = infoVODDetails.ApplicationId,
                                            EventId = infoVODDetails.EventId,
                                            EntityName = infoVODDetails.EntityName,
                                            VodType = infoVODDetails.VodType,
                                            IsDeleted = infoVODDetails.IsDeleted,
                                            PlayBackUrl = infoVODDetails.PlayBackUrl,
                                            VodVideoDetailId = infoVODDetails.VodVideoDetailId,
                                            StorageTillUTCDate = infoVODDetails.StorageTillUTCDate,
                                            PublishUTCDate = infoVODDetails.PublishUTCDate,
                                            EntityTitle = infoVODDetails.EntityTitle,
                                            VideoUrl = infoVODDetails.VideoUrl,
                                            VideoPosterUrl = infoVODDetails.VideoPosterUrl,
                                            VideoId = infoVODDetails.VideoId,
                                            VideoFullUrl = infoVODDetails.VideoFullUrl
                                        };

                                        // Nesting the VOD under the details lets one recursive
                                        // insert of the item write the item, its details and the
                                        // VOD together.
                                        VirtualMeetingDetail.VODDetails = VODDetail;
                                    }

                                    // Attached to the new item. Items without old details get no
                                    // details record.
                                    newInformation.VirtualMeetingDetails = VirtualMeetingDetail;
                                }


                                // A folderId of 0 or less means the item has no folder. No folder
                                // row is made and LinkedCategoryFolderId keeps its default.
                                if (existingInformation.folderId > 0)
                                {
                                    // Every item with a positive folderId gets the link, even when
                                    // the folder row itself was created from an earlier item.
                                    newInformation.LinkedCategoryFolderId = existingInformation.folderId;

                                    // Many items carry the same folder columns, so only the first
                                    // item seen for a folderId creates the folder. Later items
                                    // with the same id but different names or icons are ignored.
                                    if (!SelectedDBCategoryFolder.Exists(x => x.Id == existingInformation.folderId))
                                    {
                                        // The folder data is taken from the folder columns of the
                                        // item row. The folder also takes the item's eventId,
                                        // ApplicationId and PinnedToMenu.
                                        var dbFolder = new CategoryFolder()
                                        {

                                            Id = existingInformation.folderId,
                                            Name = existingInformation.folderName,
                                            EventId = existingInformation.eventId,
                                            IconUrl = existingInformation.folderIconUrl,
                                            IconUrlOriginal = existingInformation.folderIconUrlOriginal,
                                            ApplicationId = existingInformation.ApplicationId,
                                            PinnedToMenu = existingInformation.PinnedToMenu
                                        };
                                        // Adding the folder here makes later items with the same
                                        // folderId skip creating it. For example, items with
                                        // folderIds 3, 3 and 7 produce two folders.
                                        SelectedDBCategoryFolder.Add(dbFolder);
                                    }
                                }

                                // The item is added after all its children are attached, since the
                                // insert below reads them from the object.
                                SelectedDBCustomCategoryItem.Add(newInformation);
                            }
                        }

                        // The guard skips the bulk insert when the list is empty.
                        if (SelectedDBCustomCategoryItem.Any())
                        {
                            // The recursive insert also writes the linked programs, medias and
                            // virtual meeting and VOD details attached above.
                            conn.InsertAllWithChildren(SelectedDBCustomCategoryItem, recursive: true);
                        }

                        // Folders are written with a plain InsertAll and no children, and they are
                        // written after the items.
                        if (SelectedDBCategoryFolder.Any())
                        {
                            // The true argument runs the inserts in one transaction, so either
                            // every folder is written or none is.
                            conn.InsertAll(SelectedDBCategoryFolder, true);
                        }
                    }
                     // The list is reset here, but nothing has been added to it since line 85, so
                     // it is still empty at this point.
                     ProgramEvaluationAnswersList = new();

                    // With no old programs, no ProgramItems rows are written, and no evaluation
                    // answers are grouped either.
                    if (Programs != null && Programs.Any())
                    {

                        // Collects every new program so that one recursive insert writes them all
                        // together with their children.
                        var SelectedAppProgramItems = new List<ProgramItems>();
                        // Each old program gives one ProgramItems record with the same Id. Medias,
                        // categories, tags and answers below are all matched by that Id.
                        foreach (var existingInformation in Programs)
                        {
                            // The old MainMediaUrl moves into IconUrl, and MainMediaUrl is cleared
                            // to an empty string.
                            var newProgram = new ProgramItems
                            {
                                EventId = existingInformation.eventId,
                                HasLinks = existingInformation.HasLinks,
                                HasMedia = existingInformation.HasMedia,
                                Id = existingInformation.Id,
                                Title = existingInformation.Title,
                                Description = existingInformation.Description,
                                StartDate = existingInformation.StartDate,
                                EndDate = existingInformation.EndDate,
                                Modified = existingInformation.Modified,
                                IconUrl = existingInformation.MainMediaUrl,
                                MainMediaUrl = string.Empty,
                                Address = existingInformation.Address,
                                City = existingInformation.City,
                                Latitude = existingInformation.Latitude,
                                Longitude = existingInformation.Longitude,
                                Location = existingInformation.Location,
                                Track = existingInformation.Track,
                                FeaturedImageUrl = existingInformation.FeaturedImageUrl,

                                VirtualMeetingType = existingInformation.VirtualMeetingType,
                                VirtualMeetingLink = existingInformation.VirtualMeetingLink,
                                VirtualMeetingCode = existingInformation.VirtualMeetingCode,
                                VirtualMeetingAdminBaseUrl = existingInformation.VirtualMeetingAdminBaseUrl,

                                MyProgram = Convert.ToBoolean(existingInformation.MyProgram),

                                EvaluationCommaSeaparatedIds = existingInformation.EQIDs,
                                IsEvaluated = existingInformation.IsEvaluated,
                                ShowFeatureImageBelowTitle = existingInformation.ShowFeatureImageBelowTitle,
                                HideEndTimeDuration = existingInformation.HideEndTimeDuration,

                                QuestionCommaSeparatedIds = existingInformation.PQIDs,

                                ParticipantstringGroups = existingInformation.ParticipantGroups
                            };

                            // Tags are flattened into a comma separated id string, for example tag
                            // ids 4 and 9 give "4,9". No tag rows are linked here, and the tag
                            // table itself is filled separately from ApplicationInstanceTags.
                            if (ProgramTags != null && ProgramTags.Any())
                            {
                                // Tags are matched on the lowercase programId. The ids are joined
                                // in the order the rows appear in the ProgramTags list.
                                var dbProgramtags = ProgramTags.Where(x => x.programId == newProgram.Id);
                                if (dbProgramtags != null && dbProgramtags.Any())
                                {
                                    // Convert.ToString turns each tagId into its text form before
                                    // the join. A program with no tag rows keeps the default
                                    // TagsCommaSeaparatedIds.
                                    var ids = dbProgramtags.Select(x => Convert.ToString(x.tagId)).ToArray();
                                    newProgram.TagsCommaSeaparatedIds = string.Join(",", ids);
                                }
                            }


                            // Program medias are matched through ProgramId against the new
                            // program's Id.
                            if (ProgramMedia != null && ProgramMedia.Any())
                            {
                                var dbLinkMedias = ProgramMedia.Where(x => x.ProgramId == newProgram.Id);
                                if (dbLinkMedias != null && dbLinkMedias.Any())
                                {
                                    // The list is named after category medias, but it holds the
                                    // new ProgramMedia records for this program.
                                    var newCustomCategoryMedias = new List<ProgramMedia>();
                                    foreach (var dbLinkedMedias in dbLinkMedias)
                                    {
                                        // The new media Id comes from ProgramMediaId, not from the
                                        // old row's own key.
                                        var newDbLinkedMedias = new ProgramMedia
                                        {
                                            Id = dbLinkedMedias.ProgramMediaId,
                                            evenId = dbLinkedMedias.evenId,
                                            IsImage = dbLinkedMedias.IsImage,
                                            IsVideo = dbLinkedMedias.IsVideo,
                                            ProgramId = dbLinkedMedias.ProgramId,
                                            Url = dbLinkedMedias.Url,
                                            ThumbUrl = dbLinkedMedias.ThumbUrl,
                                            Title = dbLinkedMedias.Title,
                                            Type = dbLinkedMedias.Type
                                        };
                                        // The evenId field is copied under the same name on both
                                        // the old and the new media.
                                        newCustomCategoryMedias.Add(newDbLinkedMedias);
                                    }
                                    // The medias are attached so the recursive insert of the
                                    // programs writes them as child rows.
                                    newProgram.ProgramMedias = newCustomCategoryMedias;
                                }
                            }



                            // The link rows that tie a program to custom categories are matched
                            // through programId.
                            if (ProgramCustomCategories != null && ProgramCustomCategories.Any())
                            {
                                var dbLinkedCustomCategories = ProgramCustomCategories.Where(x => x.programId == newProgram.Id);
                                if (dbLinkedCustomCategories != null && dbLinkedCustomCategories.Any())
                                {
                                    // The full name selects the new RenleDex.Standard.Model type,
                                    // since the old Core.Model type has the same name.
                                    var newprogramCustomCategories = new List<RenleDex.Standard.Model.ProgramCustomCategories>();
                                    foreach (var dbLinkedProgramCustomCategories in dbLinkedCustomCategories)
                                    {
                                        // Only eventId, programId, CustomCategoryId and Title are
                                        // copied. No row id is carried over.
                                        var newDbLinkedCustomCategories = new RenleDex.Standard.Model.ProgramCustomCategories
                                        {
                                            eventId = dbLinkedProgramCustomCategories.eventId,
                                            programId = dbLinkedProgramCustomCategories.programId,
                                            CustomCategoryId = dbLinkedProgramCustomCategories.CustomCategoryId,
                                            Title = dbLinkedProgramCustomCategories.Title
                                        };
                                        newprogramCustomCategories.Add(newDbLinkedCustomCategories);
                                    }
                                    // Attached as LinkedCustomCategories so they are written along
                                    // with the program.
                                    newProgram.LinkedCustomCategories = newprogramCustomCategories;
                                }
                            }

                            // This is present only because the programs were loaded recursively
                            // before their detail tables were dropped.
                            if (existingInformation.VirtualMeetingDetails != null)
                            {
                                var infoVirtualMeetingDetails = existingInformation.VirtualMeetingDetails;
                                // Same mapping as for information items, except that ProgramId is
                                // copied instead of InformationId.
                                var VirtualMeetingDetail = new VirtualMeetingDetails()
                                {

                                    VirtualMeetingStatus = infoVirtualMeetingDetails.VirtualMeetingStatus,
                                    ProgramId = infoVirtualMeetingDetails.ProgramId,
                                    VirtualMeetingItemStartUTC = infoVirtualMeetingDetails.VirtualMeetingItemStartUTC,
                                    VirtualMeetingItemEndUTC = infoVirtualMeetingDetails.VirtualMeetingItemEndUTC,
                                    CurrentUTC = infoVirtualMeetingDetails.CurrentUTC
                                };

                                // The VOD record is copied only when the old program details had
                                // one.
                                if (infoVirtualMeetingDetails.VODDetails != null)
                                {
                                    var infoVODDetails = infoVirtualMeetingDetails.VODDetails;

                                    // Every VOD field is copied one to one, with ProgramId tying
                                    // it to the program.
                                    var VODDetail = new VODDetails()
                                    {
                                        ProgramId = infoVODDetails.ProgramId,
                                        VodDetailId = infoVODDetails.VodDetailId,
                                        ApplicationId = infoVODDetails.ApplicationId,
                                        EventId = infoVODDetails.EventId,
                                        EntityName = infoVODDetails.EntityName,
                                        VodType = infoVODDetails.VodType,
                                        IsDeleted = infoVODDetails.IsDeleted,
                                        PlayBackUrl = infoVODDetails.PlayBackUrl,
                                        VodVideoDetailId = infoVODDetails.VodVideoDetailId,
                                        StorageTillUTCDate = infoVODDetails.StorageTillUTCDate,
                                        PublishUTCDate = infoVODDetails.PublishUTCDate,
                                        EntityTitle = infoVODDetails.EntityTitle,
                                        VideoUrl = infoVODDetails.VideoUrl,
                                        VideoPosterUrl = infoVODDetails.VideoPosterUrl,
                                        VideoId = infoVODDetails.VideoId,
                                        VideoFullUrl = infoVODDetails.VideoFullUrl
                                    };

                                    // Nested under the details so the single recursive insert
                                    // writes it.
                                    VirtualMeetingDetail.VODDetails = VODDetail;
                                }

                                // Programs without old details get no details record.
                                newProgram.VirtualMeetingDetails = VirtualMeetingDetail;
                            }

                            // The program is added before its answers are grouped. The grouping
                            // below only reads newProgram.Id.
                            SelectedAppProgramItems.Add(newProgram);

                            // The answers for each program are grouped into one
                            // ProgramEvaluationAnswers holding a DTO per old row. For example,
                            // three old rows with ProgramItemID 12 make one group with three DTOs.
                            // Answers whose program is not in Programs are dropped.
                            if (EvaluationQuestionAnswer != null && EvaluationQuestionAnswer.Any())
                            {
                                // Answers are matched on ProgramItemID against the new program Id,
                                // which equals the old program Id.
                                var dbevaluationAnswer = EvaluationQuestionAnswer.Where(x => x.ProgramItemID == newProgram.Id);
                                if (dbevaluationAnswer != null && dbevaluationAnswer.Any())
                                {
                                    // One group per program, keyed by the lowercase programid. Its
                                    // DTO list starts empty and is filled by the loop below.
                                    var newevaluationAnswer = new ProgramEvaluationAnswers
                                    {
                                        programid = newProgram.Id,
                                        AnswersDto = new List<ProgramEvaluationAnswersDTO>()
                                    };
                                    foreach (var dbevaluationAnswers in dbevaluationAnswer)
                                    {
                                        // EQID becomes evaluationquestionid and ProgramItemID
                                        // becomes ProgramId. Nothing else from the old answer row
                                        // is kept.
                                        var newDbevaluationAnswers = new ProgramEvaluationAnswersDTO
                                        {
                                            Answer = dbevaluationAnswers.Answer,
                                            evaluationquestionid = dbevaluationAnswers.EQID,
                                            ProgramId = dbevaluationAnswers.ProgramItemID
                                        };
                                        newevaluationAnswer.AnswersDto.Add(newDbevaluationAnswers);
                                    }
                                    // The group is added only when it has at least one DTO,
                                    // because of the Any check above.
                                    ProgramEvaluationAnswersList.Add(newevaluationAnswer);
                                }
                            }

                        }

                        if (SelectedAppProgramItems.Any())
                        {
                            // The recursive insert writes each program together with its medias,
                            // linked categories, details and VOD.
                            conn.InsertAllWithChildren(SelectedAppProgramItems, recursive: true);
                        }
                    }


                    // This sits outside the Programs branch but can only be non-empty when
                    // programs existed.
                    if (ProgramEvaluationAnswersList.Any())
                    {
                        // Each group is written with its AnswersDto list, so the DTO rows go into
                        // the ProgramEvaluationAnswersDTO table.
                        conn.InsertAllWithChildren(ProgramEvaluationAnswersList, recursive: true);
                    }


                    // The evaluation questions are migrated on their own. They do not depend on
                    // programs or answers.
                    if (EvaluationQuestion != null && EvaluationQuestion.Any())
                    {
                        var SelectedDBEvaluationQuestions = new List<EvaluationQuestions>();
                        foreach (var dbEvaluationQuestion in EvaluationQuestion)
                        {
                            // Modified is stored as the text produced by Convert.ToString of the
                            // old value. The other fields are copied unchanged, including the
                            // Anynomous spelling.
                            var newDbEvaluationQuestions = new EvaluationQuestions()
                            {
                                Id = dbEvaluationQuestion.EQID,
                                SortOrder = dbEvaluationQuestion.SortOrder,
                                Question = dbEvaluationQuestion.Question,
                                Type = dbEvaluationQuestion.Type,
                                Anynomous = dbEvaluationQuestion.Anynomous,
                                IsDeleted = dbEvaluationQuestion.IsDeleted,
                                Modified = Convert.ToString(dbEvaluationQuestion.Modified)
                            };
                            SelectedDBEvaluationQuestions.Add(newDbEvaluationQuestions);
                        }

                        if (SelectedDBEvaluationQuestions.Any())
                        {
                            // The questions are written with a plain InsertAll, which adds no
                            // child rows.
                            conn.InsertAll(SelectedDBEvaluationQuestions, true);
                        }
                    }

                    // With no old program questions, neither questions nor responses are written,
                    // even if old response rows existed.
                    if (ProgramQuestions != null && ProgramQuestions.Any())
                    {
                        var SelectedDBParticipantQuestion = new List<ParticipantQuestions>();
                        var SelectedDBProgramQuestionResponse = new List<ProgramQuestionResponse>();
                        foreach (var dbProgramQuestion in ProgramQuestions)
                        {
                            // The new type uses lowercase names such as id and questionTitle. Each
                            // one gets the matching old value.
                            var newProgramQuestion = new ParticipantQuestions
                            {
                                id = dbProgramQuestion.Id,
                                questionTitle = dbProgramQuestion.QuestionTitle,
                                ProgramQuestionType = dbProgramQuestion.ProgramQuestionType,
                                isAnonymous = dbProgramQuestion.IsAnonymous,
                                isRequired = dbProgramQuestion.IsRequired,
                                EventId = dbProgramQuestion.EventId
                            };

                            // Options are copied only for POLL questions, so options stored on any
                            // other type are lost. The check reads Type while only
                            // ProgramQuestionType is assigned above, so it relies on
                            // ParticipantQuestions tying the two together.
                            if (newProgramQuestion.Type == ProgramQuestionType.ChoiceAction)
                            {
                                // These options came from the non-recursive load of the questions.
                                var dbProgramQuestionOptions = dbProgramQuestion.ProgramQuestionOptions;
                                if (dbProgramQuestionOptions != null && dbProgramQuestionOptions.Any())
                                {
                                    var newProgramQuestionOptions = new List<ProgramQuestionOption>();
                                    foreach (var dbProgramQuestionOption in dbProgramQuestionOptions)
                                    {
                                        // Each option keeps its own Id, its ProgramQuestionId,
                                        // SortOrder and OptionName.
                                        var newDbProgramQuestionOption = new ProgramQuestionOption
                                        {
                                            Id = dbProgramQuestionOption.Id,
                                            ProgramQuestionId = dbProgramQuestionOption.ProgramQuestionId,
                                            SortOrder = dbProgramQuestionOption.SortOrder,
                                            OptionName = dbProgramQuestionOption.OptionName
                                        };
                                        newProgramQuestionOptions.Add(newDbProgramQuestionOption);
                                    }
                                    // Attached as programQuestionOptions so the recursive insert
                                    // below writes them with the question.
                                    newProgramQuestion.programQuestionOptions = newProgramQuestionOptions;
                                }
                            }

                            // Every question is added, with or without options.
                            SelectedDBParticipantQuestion.Add(newProgramQuestion);


                            // Every response is matched against the lowercase id of the new
                            // question, which holds the old question Id.
                            if (ProgramQuestionResponses != null && ProgramQuestionResponses.Any())
                            {
                                // Every response for each question is kept. Responses whose
                                // question is not in ProgramQuestions are dropped.
                                foreach (var responses in ProgramQuestionResponses.Where(x => x.ProgramQuestionId == newProgramQuestion.id))
                                {
                                    // No row id is copied. Each response keeps only its question,
                                    // program, text and chosen option.
                                    var newResponse = new ProgramQuestionResponse()
                                    {
                                        ProgramQuestionId = responses.ProgramQuestionId,
                                        ProgramId = responses.ProgramId,
                                        Text = responses.Text,
                                        OptionId = responses.OptionId,
                                    };
                                    // Responses are gathered across all questions and written
                                    // together after the loop.
                                    SelectedDBProgramQuestionResponse.Add(newResponse);
                                }
                            }
                        }

                        if (SelectedDBParticipantQuestion.Any())
                        {
                            // The recursive insert writes the questions and their attached option
                            // lists.
                            conn.InsertAllWithChildren(SelectedDBParticipantQuestion, recursive: true);
                        }

                        if (SelectedDBProgramQuestionResponse.Any())
                        {
                            // The responses are written on their own with a plain InsertAll.
                            conn.InsertAll(SelectedDBProgramQuestionResponse, true);
                        }
                    }

                    // The tracks come from the flat ProgramTrack rows that were read before that
                    // table was dropped.
                    if (ProgramTrack != null && ProgramTrack.Any())
                    {
                        // The HashSet removes duplicates only by the ProgramTrack type's equality.
                        // With default reference equality every row stays, and rows sharing a
                        // trackId would give duplicate Ids to InsertAll.
                        HashSet<EventApp.Core.Model.ProgramTrack> hashSetprogram = new HashSet<EventApp.Core.Model.ProgramTrack>(ProgramTrack);

                        // Despite the name, this list holds TrackInformations. It is declared in
                        // this block, so it does not clash with the response list declared inside
                        // the question branch.
                        var SelectedDBProgramQuestionResponse = new List<TrackInformations>();

                        // One TrackInformations record is made per element left in the set, in the
                        // set's iteration order.
                        foreach (var dbProgramTrack in hashSetprogram)
                        {
                            // The track Id comes from trackId, and the other fields are copied
                            // from the same row.
                            var newDbTrack = new TrackInformations
                            {
                                Id = dbProgramTrack.trackId,
                                Name = dbProgramTrack.Name,
                                EventId = dbProgramTrack.eventId,
                                IconUrl = dbProgramTrack.IconUrl,
                                TrackColor = dbProgramTrack.TrackColor

                            };
                            SelectedDBProgramQuestionResponse.Add(newDbTrack);
                        }

                        if (SelectedDBProgramQuestionResponse.Any())
                        {
                            // The tracks are written with a plain InsertAll, which adds no child
                            // rows.
                            conn.InsertAll(SelectedDBProgramQuestionResponse, true);
                        }
                    }

                    // Each application instance tag becomes one Tags row, whether or not any
                    // program refers to it.
                    if (ApplicationInstanceTags != null && ApplicationInstanceTags.Any())
                    {
                        var SelectedDBTags = new List<Tags>();

                        foreach (var dbInformation in ApplicationInstanceTags)
                        {
                            // The old ApplicationInstanceId becomes the tag's EventId.
                            var newDbInformation = new Tags
                            {
                                Id = dbInformation.Id,
                                EventId = dbInformation.ApplicationInstanceId,
                                TagName = dbInformation.TagName
                            };
                            // All tags are collected before a single bulk insert.
                            SelectedDBTags.Add(newDbInformation);
                        }

                        if (SelectedDBTags.Any())
                        {
                            // The tags are written in one bulk InsertAll call.
                            conn.InsertAll(SelectedDBTags, true);
                        }
                    }


                    // Utility and RequestedTimeUtility are never dropped or created here, so both
                    // tables must already exist or the read throws.
                    var Utilities = conn.Table<Utility>().ToList();

                    // With no old Utility rows, RequestedTimeUtility is left unchanged.
                    if (Utilities != null && Utilities.Any())
                    {
                        // New rows go to this list for an insert. Events that already have a row
                        // go to the update list below.
                        var SelectedDbRequestedTime = new List<RequestedTimeUtility>();
                        var SelectedDbRequestedTimeToBeUpdated = new List<RequestedTimeUtility>();

                        // The existing rows are read once, before the loop. Lookups see only this
                        // snapshot, not the rows queued while the loop runs.
                        var TotalDbRequestedTime = conn.Table<RequestedTimeUtility>().ToList();



                        // Each old utility is paired with at most one existing row, the first
                        // whose eventid matches.
                        foreach (var oldUtility in Utilities)
                        {
                            // When a row for the event already exists, its NotificationDatetime
                            // wins and only the program and category times come from the old
                            // utility. Otherwise all three times come from the old record.
                            var itemPresent = TotalDbRequestedTime.FirstOrDefault(x => x.eventid == oldUtility.eventId);
                            // FirstOrDefault returns null when no existing row has this event.
                            // That sends the utility to the insert branch.
                            if (itemPresent != null)
                            {
                                // The new object takes its eventid and NotificationDatetime from
                                // the existing row. The program and category times are replaced
                                // with the old utility's values.
                                SelectedDbRequestedTimeToBeUpdated.Add(new RequestedTimeUtility
                                {

                                    eventid = itemPresent.eventid,
                                    NotificationDatetime = itemPresent.NotificationDatetime,
                                    ProgramDatetime = oldUtility.ProgramDatetime,
                                    CustomCategoryDatetime =oldUtility.customCategoryDatetime
                                });
                            }
                            else
                            {
                                // With no existing row, all three times come from the old utility,
                                // keyed by its eventId.
                                SelectedDbRequestedTime.Add(new RequestedTimeUtility
                                {

                                    eventid = oldUtility.eventId,
                                    NotificationDatetime = oldUtility.NotificationDatetime,
                                    ProgramDatetime = oldUtility.ProgramDatetime,
                                    CustomCategoryDatetime = oldUtility.customCategoryDatetime
                                });
                            }
                        }

                        // The new rows are inserted before the updates are applied.
                        if (SelectedDbRequestedTime.Any())
                        {
                            // The new rows are written in one bulk InsertAll call.
                            conn.InsertAll(SelectedDbRequestedTime, true);
                        }

                        if (SelectedDbRequestedTimeToBeUpdated.Any())
                        {
                            // UpdateAll matches rows by primary key. If eventid is not the key of
                            // RequestedTimeUtility, these new objects may update nothing.
                            conn.UpdateAll(SelectedDbRequestedTimeToBeUpdated, true);
                        }

                    }
                    // Commit is reached only when every step above succeeded, and it makes all the
                    // drops, creates and inserts take effect together.
                    conn.Commit();
                }
                catch (Exception e)
                {
                    // Every change is rolled back and the error is only printed, as in the other
                    // steps of the chain.
                    conn.Rollback();
                    // The exception is handed to ExtensionHelper.Print and not rethrown, so
                    // callers see a normal return.
                    ExtensionHelper.Print(e);
                }

            }

        }
    }
}
