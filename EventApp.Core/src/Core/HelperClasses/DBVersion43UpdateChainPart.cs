/*
 * Moves the local SQLite database to the newer data model inside one transaction. For each group
 * of tables it reads the old rows into memory, drops the old tables, creates the new ones and maps
 * the saved rows into new model objects. Application info is handled first, then interests, then
 * the events group. In the events group, list entries are inserted as plain rows, and the current
 * event is rebuilt from the first menu event row, with pinned folders, advertisements and
 * streaming details attached as children. The event code is read from secure storage. Any
 * exception rolls the whole step back and is written to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventApp.Core.Model;
using EventApp.Models;
using RenleDex.Standard.Model;
using SQLite;
using SQLiteNetExtensions.Extensions;
using AllEvents = RenleDex.Standard.Model.AllEvents;
using ApplicationInformation = RenleDex.Standard.Model.ApplicationInformation;
using ColorProfile = RenleDex.Standard.Model.ColorProfile;
using EventAdvertisements = RenleDex.Standard.Model.EventAdvertisements;
using EventVirtualMeetingDetails = RenleDex.Standard.Model.EventVirtualMeetingDetails;
using Interest = RenleDex.Standard.Model.Interest;
using PinnedFolder = RenleDex.Standard.Model.PinnedFolder;
using LegacyAllEvents = EventApp.Core.Model.AllEvents;
using LegacyPinnedFolder = EventApp.Core.Model.PinnedFolder;
using LegacyEventAdvertisements = EventApp.Models.EventAdvertisements;

namespace EventApp.Core.HelperClasses;

/// <summary>
/// Version 43 step: rebuilds application info, interests, events, folders, ads and streaming tables
/// in the newer data model. Old data is read, the old table is dropped, and the rows are copied
/// into the new one.
/// </summary>
internal class DBVersion43UpdateChainPart : IDBVersionUpdateChainPart
{
    /// <summary>
    /// Opens its own connection on dbPath. The using declaration disposes it when Execute returns,
    /// after the commit or the rollback has run. Every call on the connection goes through the
    /// transaction started below.
    /// </summary>
    public void Execute(string dbPath)
    {
        // EventApps to RenleDex Model changes in 43.0 release
        using var database = new SQLiteConnection(dbPath);
        // Nothing in this block rethrows. Whether the step succeeds or fails, Execute returns
        // normally to its caller.
        try
        {
            // Each DropTable, CreateTable and insert below joins this transaction. SQLite treats
            // table drops and creates as part of a transaction, so a rollback brings back the
            // dropped tables and their rows.
            database.BeginTransaction();
            #region ApplicationInfo

            // Only the first application info row is kept.
            var applicationInfo = database.Table<ApplicationInfo>().FirstOrDefault();

            // The drop comes after the read and before the create. An error anywhere goes to the
            // catch, where the whole step is rolled back.
            database.DropTable<ApplicationInfo>();
            // sqlite-net's CreateTable creates the table if it does not exist. If the table
            // already exists, it adds any missing columns and keeps the existing rows.
            database.CreateTable<ApplicationInformation>();
            // The color profile gets its own table because it is written as a child row of the
            // application information below.
            database.CreateTable<ColorProfile>();
            // This step creates the splash table but writes no rows to it.
            database.CreateTable<SplashModel>();

            // FirstOrDefault returns null on an empty table. In that case the new application
            // tables are created but stay empty.
            if (applicationInfo != null)
            {
                // The color profile is attached as a child and written with InsertWithChildren,
                // and the dark theme logo goes to both objects. EnableGamification is always set
                // to true, whatever the old value was.
                var applicationInformation = new ApplicationInformation
                {
                    appid = applicationInfo.AppId,
                    authenticationMode = applicationInfo.AuthenticationMode,
                    Name = applicationInfo.AppName,
                    startBackgroundImageUri = applicationInfo.StartBackgroundImageUri,
                    brandPageImageUri = applicationInfo.BrandPageImageUri,
                    logoUri = applicationInfo.LogoUri,
                    DarkThemeLogoUri = applicationInfo.LogoUriDarkMode,
                    IconUrl = applicationInfo.IconUrl,
                    adMode = applicationInfo.AdMode,
                    colorProfile = new ColorProfile
                    {
                        Id = applicationInfo.ColorProfileId,
                        TopNavBackgroundColor = applicationInfo.ColorTopNavBackgroundColor,
                        MenuBackgroundColor = applicationInfo.ColorMenuBackgroundColor,
                        MenuForegroundColor = applicationInfo.ColorMenuForegroundColor,
                        TopNavForegroundColor = applicationInfo.ColorTopNavForegroundColor,
                        LogoUri = applicationInfo.ColorLogoUri,
                        DarkThemeLogoUri = applicationInfo.LogoUriDarkMode,
                        DetailPageColorTheme = applicationInfo.DetailPageColorTheme
                    },
                    startBackgroundColor = applicationInfo.StartBackgroundColor,
                    introductionText = applicationInfo.IntroductionText,
                    startForegroundColor = applicationInfo.StartForegroundColor,
                    AskForParticipantDetailsUponRegistration = applicationInfo.AskForParticipantDetailsUponRegistration,
                    DisplayPoweredByRenleDex = applicationInfo.DisplayPoweredByRenleDex,
                    EnableMessaging = applicationInfo.EnableMessaging,
                    EnableActivityFeed = applicationInfo.EnableActivityFeed,
                    EnableGamification = true,
                    EnableAppRatingFeature = applicationInfo.EnableAppRatingFeature
                };

                // With recursive set to true, SQLite-Net Extensions also inserts the nested
                // ColorProfile as its own row, following the relationship attributes on the
                // models.
                database.InsertWithChildren(applicationInformation, recursive: true);
            }

            #endregion Application Info

            #region Interests

            // Interests keep their old ids and event ids, so references to them still hold.
            var eventApps1Interests = database.Table<Interests>().ToList();

            // The ToList above has already loaded every row into memory, so dropping the table
            // here loses no data that the copy needs.
            database.DropTable<Interests>();

            // The new Interest table is created only after the old one is dropped. If both types
            // map to the same table name, the table is rebuilt with the new columns.
            database.CreateTable<Interest>();

            // An empty old table skips the insert, and the new table stays empty.
            if (eventApps1Interests != null && eventApps1Interests.Any())
            {
                // The list is filled with one new row for each old row, in the same order.
                var interests = new List<Interest>();
                // Each old interest maps to exactly one new Interest. No rows are filtered out or
                // merged.
                foreach (var interest in eventApps1Interests)
                {
                    // Only Id, EventId and Name are copied. Any other columns on the old interest
                    // rows are not carried over.
                    interests.Add(new Interest
                    {
                        Id = interest.Id,
                        EventId = interest.EventId,
                        Name = interest.Name
                    });
                }

                // Two old rows with the same Id would break the primary key here. The resulting
                // exception sends control to the catch, and the whole step is rolled back.
                database.InsertAll(interests);
            }

            #endregion Interests

            #region AllEvents

            // Every old table is read and then dropped before any new table is created, because
            // some new types may share a table name with the old ones.
            var eventApps1AllEvents = database.Table<LegacyAllEvents>().ToList();
            // The list was loaded before this drop, so the copy further down still has every old
            // event row.
            database.DropTable<LegacyAllEvents>();

            // Only the first menu event row and the first live streaming, virtual meeting and VOD
            // rows are kept. All of them are attached to that single current event.
            var eventMenuEvent = database.Table<MenuEvents>().FirstOrDefault();
            // Rows after the first menu event row are lost when this table is dropped.
            database.DropTable<MenuEvents>();

            // Only the first VOD detail row is kept. It is attached under the virtual meeting
            // details further down.
            var vodDetails = database.Table<VODEventDetails>().FirstOrDefault();
            // Any other VOD rows are dropped with the table and are not copied.
            database.DropTable<VODEventDetails>();

            // Only the first virtual meeting row is kept, no matter which event it belongs to.
            var eventVirtualMeetingDetails = database.Table<VirtualMeetingEventDetails>().FirstOrDefault();
            // The other virtual meeting rows go with the table.
            database.DropTable<VirtualMeetingEventDetails>();

            // The live streaming row is the anchor for the streaming data. Without it, no
            // streaming, virtual meeting or VOD data reaches the new model.
            var liveStreaming = database.Table<LiveStreaming>().FirstOrDefault();
            // This is the last old streaming table to be dropped. After this point, the three rows
            // read above exist only in memory.
            database.DropTable<LiveStreaming>();
            // Table reads leave the navigation properties empty, so the detail rows read above are
            // attached to the live streaming row here.
            if (liveStreaming != null && eventVirtualMeetingDetails != null)
            {
                // The VOD row is linked even when it is null. Later code checks vodDetails itself
                // before reading this property.
                eventVirtualMeetingDetails.VODEventDetails = vodDetails;
                // When either row is missing, virtualMeetingEventDetails stays unset. The copy
                // below only reads it when eventVirtualMeetingDetails is not null.
                liveStreaming.virtualMeetingEventDetails = eventVirtualMeetingDetails;
            }

            // Pinned folders are read now and written later, as children of the current event.
            var eventApps1Folder = database.Table<LegacyPinnedFolder>().ToList();
            // The old folder table is dropped before the new PinnedFolder table is created.
            database.DropTable<LegacyPinnedFolder>();

            // Advertisements are read now and attached to the current event later.
            var eventApps1Advertisements = database.Table<LegacyEventAdvertisements>().ToList();
            // After this drop, every old table in the events group has been read and removed.
            database.DropTable<LegacyEventAdvertisements>();

            // The new folder table must exist before InsertWithChildren writes folder rows under
            // the current event.
            database.CreateTable<PinnedFolder>();
            // This table receives the advertisements attached to the current event.
            database.CreateTable<EventAdvertisements>();
            // This table receives the VOD details nested under the virtual meeting details.
            database.CreateTable<EventVODDetails>();
            // This table receives the virtual meeting details nested under the live streaming
            // data.
            database.CreateTable<EventVirtualMeetingDetails>();
            // The live streaming child of the current event is written to this table.
            database.CreateTable<LiveStreamingDto>();
            // CreateTable for custom menu translations runs here too, so later steps only find an
            // existing table.
            database.CreateTable<AllEvents>();
            // This step creates the table but writes no rows to it.
            database.CreateTable<CustomMenuItemTranslations>();

            // Old list entries use ListApplicationId as the new event Id. They do not carry time
            // zones, messaging, activity feeds, archived or deleted flags, so those keep their
            // defaults.
            if (eventApps1AllEvents != null && eventApps1AllEvents.Any())
            {
                // Each old list entry becomes one new event, which keeps the list order.
                var allEvents = new List<AllEvents>();
                // For example, an old entry with ListApplicationId 12 becomes a new AllEvents row
                // with Id 12.
                foreach (var allEvent in eventApps1AllEvents)
                {
                    // EnableMyExtraInformation takes the old EnableMyInformation value. All other
                    // copied flags keep their names.
                    allEvents.Add(new AllEvents
                    {
                        Id = allEvent.ListApplicationId,
                        Name = allEvent.Name,
                        ListLogoUrl = allEvent.ListLogoUrl,
                        IsCurrent = allEvent.IsCurrent,
                        RequiresApplicationCode = allEvent.RequiresApplicationCode,
                        HasTicket = allEvent.HasTicket,
                        Description = allEvent.Description,
                        SortOrder = allEvent.SortOrder,
                        EnableNewsFeeds = allEvent.EnableNewsFeeds,
                        EnableMyProgram = allEvent.EnableMyProgram,
                        EnableNotes = allEvent.EnableNotes,
                        EnableMyExtraInformation = allEvent.EnableMyInformation,
                        EnableImageArchive = allEvent.EnableImageArchive,
                        EnableGamification = allEvent.EnableGamification,
                        EnableProgram = allEvent.EnableProgram,
                        EnableInformation = allEvent.EnableInformation,
                        EnableDialogue = allEvent.EnableDialogue,
                        RequireEventCheckIn = allEvent.RequireEventCheckIn,
                        EnableParticipantList = allEvent.EnableParticipantList,
                        EnableUserEditedParticipant = allEvent.EnableUserEditedParticipant,
                        Latitude = allEvent.Latitude,
                        Longitude = allEvent.Longitude,
                        Address = allEvent.Address,
                        City = allEvent.City,
                        StartDate = allEvent.StartDate,
                        EndDate = allEvent.EndDate,
                        GamificationLastModifiedDate = allEvent.GamificationLastModifiedDate,
                        EnableParticipantSelfCheckIn = allEvent.EnableParticipantSelfCheckIn
                    });
                }

                // These are plain inserts, so no children are attached to list events.
                database.InsertAll(allEvents);
            }

            // now worry about all the menu events.
            if (eventMenuEvent != null)
            {
                // The menu event holds the richer record of the current event, including time
                // zones and flags that the list entries lack.
                var currentEvent = new AllEvents
                {
                    Id = eventMenuEvent.Id,
                    Name = eventMenuEvent.Name,
                    ListLogoUrl = eventMenuEvent.ListLogoUrl,
                    IsCurrent = eventMenuEvent.IsCurrent,
                    RequiresApplicationCode = eventMenuEvent.RequiresApplicationCode,
                    IanaTimeZone = eventMenuEvent.TimeZoneIanaName,
                    WindowsTimeZone = eventMenuEvent.TimeZoneDotNetId,
                    HasTicket = eventMenuEvent.HasTicket,
                    Description = eventMenuEvent.Description,
                    SortOrder = eventMenuEvent.SortOrder,
                    EnableNewsFeeds = eventMenuEvent.EnableNewsFeeds,
                    EnableMyProgram = eventMenuEvent.EnableMyProgram,
                    EnableNotes = eventMenuEvent.EnableNotes,
                    EnableMessaging = eventMenuEvent.EnableMessaging,
                    EnableMyExtraInformation = eventMenuEvent.EnableMyInformation,
                    EnableImageArchive = eventMenuEvent.EnableImageArchive,
                    EnableActivityFeeds = eventMenuEvent.EnableActivityFeeds,
                    EnableGamification = eventMenuEvent.EnableGamification,
                    EnableProgram = eventMenuEvent.EnableProgram,
                    EnableInformation = eventMenuEvent.EnableInformation,
                    EnableDialogue = eventMenuEvent.EnableDialogue,
                    RequireEventCheckIn = eventMenuEvent.RequireEventCheckIn,
                    EnableParticipantList = eventMenuEvent.EnableParticipantList,
                    EnableUserEditedParticipant = eventMenuEvent.EnableUserEditedParticipant,
                    Latitude = eventMenuEvent.Latitude,
                    Longitude = eventMenuEvent.Longitude,
                    Address = eventMenuEvent.Address,
                    City = eventMenuEvent.City,
                    StartDate = eventMenuEvent.StartDate,
                    EndDate = eventMenuEvent.EndDate,
                    GamificationLastModifiedDate = eventMenuEvent.GamificationLastModifiedDate,
                    IsArchived = eventMenuEvent.IsArchived,
                    IsDeleted = eventMenuEvent.IsDeleted,
                    EnableParticipantSelfCheckIn = eventMenuEvent.EnableParticipantSelfCheckIn
                };

                // .Result blocks on the async secure storage call. With no current app id, the
                // event code is set to an empty string.
                currentEvent.EventCode = SecureStorageWrapper.GetCurrentAppId().Result is { } appId
                    ? SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(appId, "GlobalEventCode")).Result
                    : string.Empty;

                // Every old pinned folder and advertisement is assigned to the current event,
                // whatever event it came from.
                if (eventApps1Folder != null && eventApps1Folder.Any())
                {
                    // Folders are only built when a menu event exists. Without one, the old
                    // folders are dropped and not copied.
                    var folders = new List<PinnedFolder>();
                    // Each old folder keeps its Id, so existing references to a folder id still
                    // match.
                    foreach (var pinnedFolder in eventApps1Folder)
                    {
                        // For example, a folder that belonged to event 5 is moved to event 9 when
                        // the menu event has Id 9.
                        folders.Add(new PinnedFolder
                        {
                            Id = pinnedFolder.Id,
                            EventId = eventMenuEvent.Id,
                            Name = pinnedFolder.Name,
                            Icon = pinnedFolder.Icon
                        });
                    }

                    // One folder is added for each old row, so this list has items whenever old
                    // folders exist.
                    if (folders != null && folders.Any())
                    {
                        // The folders are written with the event by the recursive insert further
                        // down.
                        currentEvent.PinnedFolders = folders;
                    }
                }

                // Without old advertisements, Advertisements stays unset on the current event.
                if (eventApps1Advertisements != null && eventApps1Advertisements.Any())
                {
                    // Advertisements are collected so that they can be attached to the current
                    // event as children.
                    var advertisements = new List<EventAdvertisements>();
                    // Each old advertisement becomes one new row, whatever event it came from.
                    foreach (var advertisement in eventApps1Advertisements)
                    {
                        // The numeric id comes from AdvertisementsId. For example, "42" becomes id
                        // 42. A value that cannot be converted, or does not fit in an int, makes
                        // Convert.ToInt32 throw, and the whole step is rolled back.
                        advertisements.Add(new EventAdvertisements
                        {
                            id = Convert.ToInt32(advertisement.AdvertisementsId),
                            AdvertisementsId = advertisement.AdvertisementsId,
                            PageUrl = advertisement.PageUrl,
                            BannerUrl = advertisement.BannerUrl,
                            EventId = eventMenuEvent.Id
                        });
                    }

                    // This list has one entry for each old advertisement, so it has items here.
                    if (advertisements != null && advertisements.Any())
                    {
                        // Like the folders, the advertisements are only written through the
                        // recursive insert of currentEvent.
                        currentEvent.Advertisements = advertisements;
                    }
                }

                // The streaming data keeps the EventId stored on the old live streaming row, not
                // the menu event's Id.
                if (liveStreaming != null)
                {
                    // Live streaming stuff here...
                    currentEvent.LiveStreamingDto = new LiveStreamingDto
                    {
                        EventId = liveStreaming.EventId,
                        EnableLiveStreaming = liveStreaming.EnableLiveStreaming,
                        LiveStreamingStartDate = liveStreaming.LiveStreamingStartDate,
                        LiveStreamingEndDate = liveStreaming.LiveStreamingEndDate,
                        LiveStreamingStartDateUtc = liveStreaming.LiveStreamingStartDateUtc,
                        LiveStreamingEndDateUtc = liveStreaming.LiveStreamingEndDateUtc,
                        LiveStreamingAccessCode = liveStreaming.LiveStreamingAccessCode,
                        EnableWebAccessToStream = liveStreaming.EnableWebAccessToStream,
                        LiveStreamType = liveStreaming.LiveStreamType,
                        LiveStreamData = liveStreaming.LiveStreamData,
                        LiveStreamBaseLink = liveStreaming.LiveStreamBaseLink
                    };

                    // Only the existence of the old virtual meeting and VOD rows is checked. The
                    // values are taken from the navigation properties on the live streaming row.
                    if (eventVirtualMeetingDetails != null)
                    {
                        // These values come from the row that was linked to liveStreaming earlier.
                        // That link is set only when both rows exist, and both conditions hold
                        // inside this block.
                        currentEvent.LiveStreamingDto.VirtualMeetingDetails = new EventVirtualMeetingDetails
                        {
                            EventId = liveStreaming.virtualMeetingEventDetails.EventId,
                            VirtualMeetingStatus = liveStreaming.virtualMeetingEventDetails.VirtualMeetingStatus,
                            VirtualMeetingItemStartUTC =
                                liveStreaming.virtualMeetingEventDetails.VirtualMeetingItemStartUTC,
                            VirtualMeetingItemEndUTC = liveStreaming.virtualMeetingEventDetails.VirtualMeetingItemEndUTC,
                            CurrentUTC = liveStreaming.virtualMeetingEventDetails.CurrentUTC
                        };

                        // The VOD details are nested two levels down, under the virtual meeting
                        // details, not directly under the event.
                        if (vodDetails != null)
                        {
                            // The VOD fields are copied one to one from the linked old VOD row.
                            currentEvent.LiveStreamingDto.VirtualMeetingDetails.VODDetails = new EventVODDetails
                            {
                                EventId = liveStreaming.virtualMeetingEventDetails.VODEventDetails.EventId,
                                VodStreamingType = liveStreaming.virtualMeetingEventDetails.VODEventDetails
                                    .VodStreamingType,
                                VodDetailId = liveStreaming.virtualMeetingEventDetails.VODEventDetails.VodDetailId,
                                ApplicationId = liveStreaming.virtualMeetingEventDetails.VODEventDetails.ApplicationId,
                                EntityId = liveStreaming.virtualMeetingEventDetails.VODEventDetails.EntityId,
                                EntityName = liveStreaming.virtualMeetingEventDetails.VODEventDetails.EntityName,
                                VodType = liveStreaming.virtualMeetingEventDetails.VODEventDetails.VodType,
                                IsDeleted = liveStreaming.virtualMeetingEventDetails.VODEventDetails.IsDeleted,
                                PlayBackUrl = liveStreaming.virtualMeetingEventDetails.VODEventDetails.PlayBackUrl,
                                LiveStreamPlayBackUrl = liveStreaming.virtualMeetingEventDetails.VODEventDetails
                                    .LiveStreamPlayBackUrl,
                                VodVideoDetailId = liveStreaming.virtualMeetingEventDetails.VODEventDetails
                                    .VodVideoDetailId,
                                VodDetailApplicationInstanceId = liveStreaming.virtualMeetingEventDetails.VODEventDetails
                                    .VodDetailApplicationInstanceId,
                                LiveStreamId = liveStreaming.virtualMeetingEventDetails.VODEventDetails.LiveStreamId,
                                StorageTillUTCDate = liveStreaming.virtualMeetingEventDetails.VODEventDetails
                                    .StorageTillUTCDate,
                                PublishUTCDate = liveStreaming.virtualMeetingEventDetails.VODEventDetails
                                    .PublishUTCDate,
                                PublishDate = liveStreaming.virtualMeetingEventDetails.VODEventDetails.PublishDate,
                                StorageTillDate = liveStreaming.virtualMeetingEventDetails.VODEventDetails
                                    .StorageTillDate,
                                EntityTitle = liveStreaming.virtualMeetingEventDetails.VODEventDetails.EntityTitle,
                                VideoUrl = liveStreaming.virtualMeetingEventDetails.VODEventDetails.VideoUrl,
                                VideoPosterUrl = liveStreaming.virtualMeetingEventDetails.VODEventDetails
                                    .VideoPosterUrl,
                                VideoId = liveStreaming.virtualMeetingEventDetails.VODEventDetails.VideoId,
                                VODLatestStatus = liveStreaming.virtualMeetingEventDetails.VODEventDetails
                                    .VODLatestStatus,
                                VideoFullUrl = liveStreaming.virtualMeetingEventDetails.VODEventDetails.VideoFullUrl,
                                IsRecorded = liveStreaming.virtualMeetingEventDetails.VODEventDetails.IsRecorded,
                                AssetId = liveStreaming.virtualMeetingEventDetails.VODEventDetails.AssetId,
                                IsLiveVideo = liveStreaming.virtualMeetingEventDetails.VODEventDetails.IsLiveVideo
                            };
                        }
                    }
                }

                // If the current event was also in the event list, it is already inserted and must
                // be replaced, or a duplicate Id would fail the insert.
                if (eventApps1AllEvents.Exists(x => x.ListApplicationId == currentEvent.Id))
                {
                    // The replace writes the menu event's values over the list entry with the same
                    // Id. For example, list entry 7 is replaced by menu event 7 with its time
                    // zones and archived and deleted flags. The folders, advertisements and
                    // streaming children are written as well.
                    database.InsertOrReplaceWithChildren(currentEvent, recursive: true);
                }
                else
                {
                    // This case is reached when the current event was not in the old list. It is
                    // inserted as a new row together with its children.
                    database.InsertWithChildren(currentEvent, recursive: true);
                }
            }
            #endregion AllEvents

            // The commit makes the drops, creates and inserts of this whole step permanent
            // together.
            database.Commit();
        }
        catch (Exception exception)
        {
            // The rollback undoes every drop and insert made so far, so the database stays in its
            // version 42 shape.
            database.Rollback();
            // Only the message is written, with no trailing newline. The exception is then
            // swallowed.
            Console.Write(exception.Message);
        }
    }
}
