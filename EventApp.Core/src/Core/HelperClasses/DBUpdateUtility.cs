/*
 * Upgrades an existing SQLite database file in place through a set of independent parts, each with
 * an Execute(dbPath) that opens its own connection, storing DateTime values as ticks, and disposes
 * it when done. Most parts add columns to existing tables, create new tables, or overwrite
 * request-time columns in RequestedTimeUtility with the fixed value 20000101. The largest part
 * reads rows from older participant, interest and leaderboard tables, drops those tables,
 * recreates them from RenleDex.Standard.Model types and reinserts the converted rows. Every part
 * wraps its statements in one try block, so the first failing statement ends that part and the
 * exception is swallowed or printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RenleDex.Standard.HelperClasses;
using EventApp.Core.Model;
using EventApp.Models;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// this is part for update database version 52
    /// resets the program request time and adds the DisplayGroupInfoInApp column to program items
    /// </summary>
    internal class DBVersion52UpdateChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Opens a connection scoped to this call, so nothing stays open between parts; any
        /// exception is swallowed and the caller cannot tell whether the columns were changed.
        /// </summary>
        public void Execute(string dbPath)
        {
            using (SQLiteConnection sqLiteConnection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true))
            {
                // One try covers both statements, so if the UPDATE throws, for example because
                // RequestedTimeUtility does not exist, the ALTER is never attempted.
                try
                {
                    // The UPDATE has no WHERE clause, so every row gets the new ProgramDatetime.
                    // It runs before the ALTER, so it has already taken effect when the ALTER
                    // fails because DisplayGroupInfoInApp already exists.
                    sqLiteConnection.Execute("UPDATE RequestedTimeUtility SET ProgramDatetime = 20000101");
                    //Adding a new column to the ProgramItem table.
                    sqLiteConnection.Execute("ALTER TABLE ProgramItems ADD COLUMN DisplayGroupInfoInApp INTEGER DEFAULT 0");
                }
                catch (Exception ex)
                {
                    // ignored
                }
            }
        }
    }

    /// <summary>
    /// this is part for update database version 51
    /// code update for tickets alters, and adding two new tables ticketType and ticketCheckIn
    /// </summary>
    internal class DBVersion51UpdateChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Creates the two ticket tables from their model mappings, and swallows any exception.
        /// </summary>
        public void Execute(string dbPath)
        {
            using (SQLiteConnection sqLiteConnection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true))
            {
                try
                {
                    // SQLite-net's CreateTable creates the table if it is missing and otherwise
                    // adds any mapped columns it lacks, so running this part again does not throw
                    // on an existing table.
                    sqLiteConnection.CreateTable<RenleDex.Standard.Model.TicketCheckIn>();
                    // Runs only if the TicketCheckIn table was created without an exception; a
                    // failure there leaves TicketType uncreated.
                    sqLiteConnection.CreateTable<RenleDex.Standard.Model.TicketType>();
                }
                catch (Exception ex)
                {
                    // ignored
                }
            }
        }
    }

    /// <summary>
    /// This part is for AllEvent table, Adding a new column for the visibility of the participant QR code</summary>
    internal class AlterMenuAddTicketCheckInChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Adds one column to AllEvents; like the other ALTER-based parts it is not idempotent by
        /// itself and relies on the catch when run twice.
        /// </summary>
        public void Execute(string dbPath)
        {
            using (SQLiteConnection sqLiteConnection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true))
            {
                try
                {
                    // SQLite rejects ADD COLUMN for a column that already exists, so a second run
                    // throws here and the catch below swallows it. Rows already in AllEvents read
                    // 0 from the DEFAULT.
                    sqLiteConnection.Execute("ALTER TABLE AllEvents ADD COLUMN IsParticipantQRVisible INTEGER DEFAULT 0");
                }
                catch (Exception ex)
                {
                    // ignored
                }
            }
        }
    }

    /// <summary>
    /// this is part for update database version 50
    /// code update for version 48 that needed bug fix for offline mode
    /// </summary>
    internal class DBVersion50UpdateChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Resets both the Last...RequestTime and the ...Datetime column of RequestedTimeUtility
        /// for each of three kinds (custom category, notification, program), six updates in all,
        /// each touching every row.
        /// </summary>
        public void Execute(string dbPath)
        {
            using (SQLiteConnection sqLiteConnection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true))
            {
                try
                {
                    // The custom-category pair comes first; if either of these two throws, the
                    // notification and program columns keep their old values.
                    sqLiteConnection.Execute("UPDATE RequestedTimeUtility SET LastCustomCategoryRequestTime = 20000101");
                    sqLiteConnection.Execute("UPDATE RequestedTimeUtility SET CustomCategoryDatetime = 20000101");

                    // Notification pair; runs only if both custom-category updates succeeded.
                    sqLiteConnection.Execute("UPDATE RequestedTimeUtility SET LastNotificationRequestTime = 20000101");
                    sqLiteConnection.Execute("UPDATE RequestedTimeUtility SET NotificationDatetime = 20000101");

                    // Program pair, last in the order; it also depends on the
                    // LastProgramRequestTime column existing in RequestedTimeUtility.
                    sqLiteConnection.Execute("UPDATE RequestedTimeUtility SET LastProgramRequestTime = 20000101");
                    sqLiteConnection.Execute("UPDATE RequestedTimeUtility SET ProgramDatetime = 20000101");
                }
                catch (Exception ex)
                {
                    // Failures here are printed rather than ignored, but the reset can still stop
                    // partway, leaving later columns unchanged.
                    ex.Print();
                }
            }
        }
    }

    /// <summary>
    /// Moves participant, participant-interest, participant-group and leaderboard data from the
    /// older model types to the RenleDex.Standard.Model types: read old rows, drop old tables,
    /// create new ones, insert converted rows.
    /// </summary>
    internal class DBVersion49UpdateChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Each read of old rows happens before the matching DropTable; moving a drop above its
        /// read would lose that data. No transaction spans the whole method, only the individual
        /// InsertAll calls.
        /// </summary>
        public void Execute(string dbPath)
        {
            using (SQLiteConnection sqLiteConnection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true))
            {
                try
                {
                    // .Result blocks the calling thread until the secure-storage lookups finish.
                    // eventId comes from the stored app id and is stamped onto the relation and
                    // group rows built from ParticipantInfo.
                    var appId = SecureStorageWrapper.GetCurrentAppId().Result;
                    var eventId = SecureStorageWrapper.GetEventId(appId).Result;
                    // Participants and event relations are gathered from two sources, the
                    // ParticipantInfo row and the old Participants table, so both sets can be
                    // deduplicated together before a single insert.
                    List<RenleDex.Standard.Model.Participant> participants = new List<RenleDex.Standard.Model.Participant>();
                    List<RenleDex.Standard.Model.ParticipantEventRelation> participantEventRelation =
                        new List<RenleDex.Standard.Model.ParticipantEventRelation>();

                    // Only the first ParticipantInfo row is migrated; any further rows are lost
                    // when the table is dropped next.
                    var participantInfo = sqLiteConnection.Table<ParticipantInfo>().FirstOrDefault();
                    sqLiteConnection.DropTable<ParticipantInfo>();
                    // The group table is created here because the group rows built from
                    // ParticipantInfo are inserted before the other new tables exist.
                    sqLiteConnection.CreateTable<RenleDex.Standard.Model.ParticipantGroup>();
                    // Stays -1 when there is no ParticipantInfo row; that -1 is still written as
                    // ParticipantId on every migrated MyRank and gamification-point row further
                    // down.
                    var partId = -1;
                    // save old data
                    if (participantInfo != null)
                    {
                        partId = participantInfo.participantId;
                        // This copy leaves ModifiedUtc, Note, IsFavorite and the group text unset,
                        // all of which the copy from the old Participants table fills in.
                        participants.Add(new RenleDex.Standard.Model.Participant
                        {
                            Id = participantInfo.participantId,
                            OwningUserId = participantInfo.OwningUserId,
                            Company = participantInfo.Company,
                            LastName = participantInfo.LastName,
                            FirstName = participantInfo.FirstName,
                            PhotoUrl = participantInfo.PhotoUrl,
                            IconUrl = participantInfo.IconUrl,
                            Phone = participantInfo.Phone,
                            Email = participantInfo.Email,
                            TwitterHandle = participantInfo.TwitterHandle,
                            FacebookProfileId = participantInfo.FacebookProfileId,
                            LinkedInPublicProfileUrl = participantInfo.LinkedInPublicProfileUrl,
                            Notes = participantInfo.Notes,
                            Title = participantInfo.Title,
                            Instagram = participantInfo.Instagram,
                            Website = participantInfo.Website,
                            UserHash = participantInfo.UserHash,
                            LinkedInToken = participantInfo.LinkedInToken,
                            LinkedInId = participantInfo.LinkedInId,
                        });
                        // The relation uses the eventId read from secure storage, not a value from
                        // the ParticipantInfo row.
                        participantEventRelation.Add(new RenleDex.Standard.Model.ParticipantEventRelation
                        {
                            EventId = eventId,
                            ParticipantId = participantInfo.participantId
                        });

                        if (!string.IsNullOrEmpty(participantInfo.ParticipantGroups))
                        {
                            // Split on commas with no trimming or empty-entry removal: "A,B" gives
                            // groups A and B, "A, B" gives "A" and " B", and "A,,B" adds an empty
                            // name between them.
                            var participantGroups = participantInfo.ParticipantGroups.Split(',');
                            List<RenleDex.Standard.Model.ParticipantGroup> partGroups = new List<RenleDex.Standard.Model.ParticipantGroup>();
                            foreach (var groupName in participantGroups)
                            {
                                partGroups.Add(new RenleDex.Standard.Model.ParticipantGroup()
                                {
                                    EventId = eventId,
                                    ParticipantId = participantInfo.participantId,
                                    Name = groupName,
                                });
                            }

                            if (partGroups.Count > 0)
                            {
                                // runInTransaction makes the group insert all-or-nothing; an
                                // exception jumps to the outer catch with the ParticipantInfo
                                // table already dropped.
                                sqLiteConnection.InsertAll(partGroups, runInTransaction: true);
                            }
                        }

                        // Only a positive app id gets the participant id stored under a key built
                        // from that app id and "ParticipantId".
                        if (appId > 0)
                        {
                            SecureStorageWrapper.Set(SecureStorageWrapper.GetFormattedKey(appId, "ParticipantId"), partId);
                        }
                    }

                    // Both old tables are fully read into memory before they are dropped on the
                    // following lines.
                    var participantsList = sqLiteConnection.Table<EventApp.Models.Participants>().ToList();
                    var myPartInterestList = sqLiteConnection.Table<EventApp.Models.ParticipantInterest>().ToList();
                    sqLiteConnection.DropTable<EventApp.Models.Participants>();
                    sqLiteConnection.DropTable<EventApp.Models.ParticipantInterest>();
                    // Creates the new participant, interest and relation tables in one call; the
                    // old rows are reinserted into them below.
                    sqLiteConnection.CreateTables<RenleDex.Standard.Model.Participant, RenleDex.Standard.Model.ParticipantInterest,
                            RenleDex.Standard.Model.ParticipantEventRelation>();

                    // save old data
                    if (participantsList != null && participantsList.Count > 0)
                    {
                        foreach (var element in participantsList)
                        {
                            // The old row's eventId is not copied onto the participant; it goes
                            // into the separate relation row, so the event link survives only
                            // through ParticipantEventRelation.
                            var pt = new RenleDex.Standard.Model.Participant()
                            {
                                Id = element.ParticipantId,
                                OwningUserId = element.OwningUserId,
                                ModifiedUtc = element.ModifiedUtc,
                                Company = element.Company,
                                LastName = element.LastName,
                                FirstName = element.FirstName,
                                PhotoUrl = element.PhotoUrl,
                                IconUrl = element.IconUrl,
                                Phone = element.Phone,
                                Email = element.Email,
                                TwitterHandle = element.TwitterHandle,
                                FacebookProfileId = element.FacebookProfileId,
                                LinkedInPublicProfileUrl = element.LinkedInPublicProfileUrl,
                                Notes = element.Notes,
                                Note = element.Note,
                                Title = element.Title,
                                Instagram = element.Instagram,
                                Website = element.Website,
                                IsFavorite = element.IsFavorite,
                                ParticipantstringGroups = element.ParticipantGroups
                            };
                            participants.Add(pt);
                            participantEventRelation.Add(new RenleDex.Standard.Model.ParticipantEventRelation
                            {
                                EventId = element.eventId,
                                ParticipantId = element.ParticipantId
                            });
                        }
                    }

                    // The ParticipantInfo entry, if any, was added to this list first, ahead of
                    // the rows from the old Participants table.
                    if (participants.Count > 0)
                    {
                        // Deduplicated on Id, so a participant present in both ParticipantInfo and
                        // the old Participants table is inserted once rather than twice with the
                        // same Id.
                        var finalList = participants.DistinctBy(x => x.Id);
                        sqLiteConnection.InsertAll(finalList, runInTransaction: true);
                    }

                    if (participantEventRelation.Count > 0)
                    {
                        // Deduplicated on the pair (ParticipantId, EventId), so one participant
                        // may link to several events: (5, 10) and (5, 11) both stay while a second
                        // (5, 10) is dropped.
                        var finalList = participantEventRelation.DistinctBy(x => new { x.ParticipantId, x.EventId });
                        if (finalList != null && finalList.Any())
                        {
                            sqLiteConnection.InsertAll(finalList, runInTransaction: true);
                        }
                    }

                    // Interests are carried over one for one, keeping participantId, EventId and
                    // title; no deduplication is done here.
                    if (myPartInterestList != null && myPartInterestList.Count > 0)
                    {
                        List<RenleDex.Standard.Model.ParticipantInterest> myList =
                            new List<RenleDex.Standard.Model.ParticipantInterest>();
                        foreach (var intIem in myPartInterestList)
                        {
                            RenleDex.Standard.Model.ParticipantInterest interesteItem =
                                new RenleDex.Standard.Model.ParticipantInterest
                                {
                                    ParticipantId = intIem.participantId,
                                    EventId = intIem.EventId,
                                    Title = intIem.title,
                                };

                            myList.Add(interesteItem);
                        }
                        sqLiteConnection.InsertAll(myList, runInTransaction: true);
                    }

                    // GetAllWithChildren with recursive: true loads each leaderboard together with
                    // its LeaderboardParticipants, its MyRank and MyRank's
                    // ParticipantGamificationPoints through the SQLiteNetExtensions relationships;
                    // it must run before the four drops below.
                    var leaderboardList = sqLiteConnection.GetAllWithChildren<EventLeaderboard>(recursive: true);
                    sqLiteConnection.DropTable<EventLeaderboard>();
                    sqLiteConnection.DropTable<MyGamificationRank>();
                    sqLiteConnection.DropTable<LeaderboardParticipant>();
                    sqLiteConnection.DropTable<ParticipantGamificationPoint>();
                    // All four leaderboard-related tables are recreated together so the child rows
                    // inserted with their parents have tables to go into.
                    sqLiteConnection.CreateTables<RenleDex.Standard.Model.EventLeaderboard, RenleDex.Standard.Model.MyGamificationRank,
                            RenleDex.Standard.Model.LeaderboardParticipant, RenleDex.Standard.Model.ParticipantGamificationPoint>();

                    // save old data
                    if (leaderboardList != null && leaderboardList.Count > 0)
                    {
                        List<RenleDex.Standard.Model.EventLeaderboard> leaderboardListLocal =
                            new List<RenleDex.Standard.Model.EventLeaderboard>();
                        foreach (var element in leaderboardList)
                        {
                            // Only the event id is carried from the old leaderboard; every other
                            // field of the new one keeps its default.
                            var l = new RenleDex.Standard.Model.EventLeaderboard()
                            {
                                eventid = element.EventId,
                            };
                            if (element.LeaderboardParticipants != null && element.LeaderboardParticipants.Any())
                            {
                                List<RenleDex.Standard.Model.LeaderboardParticipant> leaderboardparticipants =
                                    new List<RenleDex.Standard.Model.LeaderboardParticipant>();
                                foreach (var leader in element.LeaderboardParticipants)
                                {
                                    // Each leaderboard entry keeps its own participant, rank,
                                    // points and event id as read from the old row.
                                    RenleDex.Standard.Model.LeaderboardParticipant tempLeader =
                                        new RenleDex.Standard.Model.LeaderboardParticipant
                                        {
                                            ParticipantId = leader.ParticipantId,
                                            Rank = leader.Rank,
                                            Points = leader.Points,
                                            eventid = leader.EventId,
                                        };
                                    leaderboardparticipants.Add(tempLeader);
                                }

                                l.LeaderboardParticipants = leaderboardparticipants;
                            }

                            if (element.MyRank != null)
                            {
                                // The new rank takes its event id from the new leaderboard and its
                                // ParticipantId from partId, not from the old rank row, so it is
                                // -1 when there was no ParticipantInfo.
                                l.MyRank = new RenleDex.Standard.Model.MyGamificationRank()
                                {
                                    eventid = l.eventid,
                                    MyPoints = element.MyRank.MyPoints,
                                    MyRank = element.MyRank.MyRank,
                                    ParticipantId = partId,
                                };

                                if (element.MyRank.ParticipantGamificationPoints != null
                                    && element.MyRank.ParticipantGamificationPoints.Any())
                                {
                                    List<RenleDex.Standard.Model.ParticipantGamificationPoint> participantGamificationPoints =
                                        new List<RenleDex.Standard.Model.ParticipantGamificationPoint>();
                                    foreach (var item in element.MyRank.ParticipantGamificationPoints)
                                    {
                                        // Points copy the old rule, item, frequency, points and
                                        // sync flag, with event id and ParticipantId set the same
                                        // way as on MyRank.
                                        RenleDex.Standard.Model.ParticipantGamificationPoint tempP =
                                            new RenleDex.Standard.Model.ParticipantGamificationPoint()
                                            {
                                                eventid = l.eventid,
                                                SynchedWithServer = item.SynchedWithServer,
                                                Frequency = item.Frequency,
                                                ItemId = item.ItemId,
                                                Points = item.Points,
                                                RuleId = item.RuleId,
                                                ParticipantId = partId
                                            };
                                        participantGamificationPoints.Add(tempP);
                                    }

                                    l.MyRank.ParticipantGamificationPoints = participantGamificationPoints;
                                }
                            }
                            leaderboardListLocal.Add(l);
                        }

                        // InsertAllWithChildren with recursive: true writes each leaderboard along
                        // with its participants, MyRank and points, filling in the foreign keys
                        // from the object graph.
                        sqLiteConnection.InsertAllWithChildren(leaderboardListLocal, recursive: true);
                    }

                }
                catch (Exception ex)
                {
                    // An exception at any step ends the method here; tables already dropped or
                    // recreated before it stay that way, and only the printed message records the
                    // failure.
                    ex.Print();
                }
            }
        }
    }

    /// <summary>this is part for update database version 48 code</summary>
    internal class DBVersion48UpdateChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Adds Company, JobTitle and IsFullImage to CustomCategoryItem, then resets
        /// LastNotificationRequestTime on every RequestedTimeUtility row.
        /// </summary>
        public void Execute(string dbPath)
        {
            using (SQLiteConnection sqLiteConnection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true))
            {
                // Query is used only to run each ALTER; its empty result is discarded. If Company
                // already exists, the first ALTER throws and the two other columns and the
                // notification reset are all skipped.
                try
                {
                    //Adding a new column to the CustomCategoryItem table.
                    sqLiteConnection.Query<RenleDex.Standard.Model.CustomCategoryItem>("ALTER TABLE CustomCategoryItem ADD COLUMN Company TEXT");

                    //Adding a new column to the CustomCategoryItem table.
                    sqLiteConnection.Query<RenleDex.Standard.Model.CustomCategoryItem>("ALTER TABLE CustomCategoryItem ADD COLUMN JobTitle TEXT");

                    //Adding a new column to the CustomCategoryItem table.
                    sqLiteConnection.Query<RenleDex.Standard.Model.CustomCategoryItem>("ALTER TABLE CustomCategoryItem ADD COLUMN IsFullImage INTEGER DEFAULT 0");

                    //We can't determine whether there is a new push notification for the customer or not.
                    sqLiteConnection.Execute("UPDATE RequestedTimeUtility SET LastNotificationRequestTime = 20000101");
                }
                catch (Exception ex)
                {
                    // ignored
                }
            }
        }
    }

    /// <summary>this is part for update database version 46 code</summary>
    internal class RequestTimeUtilityAlterChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Adds three request-time columns to RequestedTimeUtility; the DBVersion50 part updates
        /// these same columns, so it depends on them existing.
        /// </summary>
        public void Execute(string dbPath)
        {
            using (SQLiteConnection sqLiteConnection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true))
            {
                // SQLite only allows adding a NOT NULL column when a default is given, which is
                // why each ALTER carries DEFAULT 20000101; existing rows receive that value.
                try
                {
                    //Adding a new column to the RequestedTimeUtility table.
                    sqLiteConnection.Query<RenleDex.Standard.Model.RequestedTimeUtility>("ALTER TABLE RequestedTimeUtility ADD COLUMN LastProgramRequestTime DATETIME NOT NULL DEFAULT 20000101");

                    //Adding a new column to the RequestedTimeUtility table.
                    sqLiteConnection.Query<RenleDex.Standard.Model.RequestedTimeUtility>("ALTER TABLE RequestedTimeUtility ADD COLUMN LastCustomCategoryRequestTime DATETIME NOT NULL DEFAULT 20000101");

                    //Adding a new column to the RequestedTimeUtility table.
                    sqLiteConnection.Query<RenleDex.Standard.Model.RequestedTimeUtility>("ALTER TABLE RequestedTimeUtility ADD COLUMN LastNotificationRequestTime DATETIME NOT NULL DEFAULT 20000101");
                }
                catch (Exception ex)
                {
                    // A failure on the first or second ALTER skips the remaining ones, and the
                    // message is printed.
                    ex.Print();
                }
            }
        }
    }

    /// <summary>this is part for update database version 44 code</summary>
    internal class CustomMenuAlterChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Adds NeedCustomMenuNames, defaulting to 0, and LanguageCode to AllEvents.
        /// </summary>
        public void Execute(string dbPath)
        {
            using (SQLiteConnection sqLiteConnection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true))
            {
                // LanguageCode has no default, so rows already in AllEvents hold NULL until the
                // server supplies a value; if the first ALTER throws, LanguageCode is not added at
                // all.
                try
                {
                    //Adding a new column to the AllEvents table.
                    sqLiteConnection.Query<RenleDex.Standard.Model.AllEvents>("ALTER TABLE AllEvents " +
                                                                                   "ADD COLUMN NeedCustomMenuNames INTEGER DEFAULT 0");

                    //Adding a new column to the AllEvents table to store the language code from server.
                    sqLiteConnection.Query<RenleDex.Standard.Model.AllEvents>("ALTER TABLE AllEvents " +
                                                                                   "ADD COLUMN LanguageCode TEXT");
                }
                catch (Exception ex)
                {
                    // ignored
                }
            }
        }
    }
}
