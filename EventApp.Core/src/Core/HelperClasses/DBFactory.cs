/*
 * Keeps one SQLite database file per app id and schema version under the home directory, because
 * both DBVersion and the app id are part of the file name. Database() asks DBUpgradeUtility what
 * version is on disk and returns if it already matches. If no file is found, or the found file is
 * version 1, it builds every table from scratch. Otherwise it moves the older file and its -shm
 * and -wal sidecars to the new path and runs the upgrade chain on it. DeleteDatabaseFile disposes
 * the shared SQL and API clients before it removes the files, and the existence checks rebuild the
 * same file name.
 */
using EventApp.Core.Model;
using EventApp.Models;
using RenleDex.Standard.Model;
using SQLite;
using System;
using System.Globalization;
using RenleDex.Standard.HelperClasses;
using UsageData = EventApp.Core.Model.UsageData;
using UserStateStore = EventApp.Core.Model.UserStateStore;
using MyInformation = EventApp.Core.Model.MyInformation;
using ChatMessage = RenleDex.Standard.Model.ChatMessage;
using ChatParticipant = RenleDex.Standard.Model.ChatParticipant;
using EventAdvertisements = RenleDex.Standard.Model.EventAdvertisements;
using PinnedFolder = RenleDex.Standard.Model.PinnedFolder;
using AllEvents = RenleDex.Standard.Model.AllEvents;
using ProgramMedia = RenleDex.Standard.Model.ProgramMedia;
using ProgramCustomCategories = RenleDex.Standard.Model.ProgramCustomCategories;
using ProgramQuestionOption = RenleDex.Standard.Model.ProgramQuestionOption;
using ProgramQuestionResponse = RenleDex.Standard.Model.ProgramQuestionResponse;
using ParticipantInterest = RenleDex.Standard.Model.ParticipantInterest;
using EventLeaderboard = RenleDex.Standard.Model.EventLeaderboard;
using MyGamificationRank = RenleDex.Standard.Model.MyGamificationRank;
using LeaderboardParticipant = RenleDex.Standard.Model.LeaderboardParticipant;
using ParticipantGamificationPoint = RenleDex.Standard.Model.ParticipantGamificationPoint;
using EventGamificationRule = RenleDex.Standard.Model.EventGamificationRule;

namespace EventApp.Core.HelperClasses
{
    public class DBFactory
    {
        /// <summary>
        /// This number is part of the file name, so raising it moves DbPath to a new file; an older
        /// file that DBUpgradeUtility reports is then moved over and upgraded.
        /// </summary>
        public const int DBVersion = 56;
        /// <summary>
        /// Set to true only after the older file has been moved to DbPath; nothing in this class
        /// sets it back to false.
        /// </summary>
        public static bool IsDBVersionChanged = false;

        public static RenleDex.Standard.DB.DBManagerParams DBManagerParams
        {
            get
            {
                // .Result blocks the caller until the async secure-storage read finishes.
                int? appId = SecureStorageWrapper.GetCurrentAppId().Result;
                if (appId != null)
                {
                    return new RenleDex.Standard.DB.DBManagerParams(appId.Value, AppSettings.Current.ManageUrl, AppSettings.Current.ClientApiUrl,
                        AppSettings.Current.PollUrl, RenleDex.Standard.Platforms.MobilieOperationSystem.Android);
                }
                else
                {
                    // Callers such as ParticipantSQLClient.GetInstance get null when no app id is
                    // stored.
                    return null;
                }
            }
        }

        /// <summary>
        /// Each access reads secure storage again and blocks on it; nothing is cached.
        /// </summary>
        public static int? CurrentAppId => SecureStorageWrapper.GetCurrentAppId().Result;

        /// <summary>
        /// Set once when the class is first used. If no app id is stored yet, the id part is empty,
        /// e.g. "EventApp_56_.sqlite", while app id 12 gives "EventApp_56_12.sqlite".
        /// </summary>
        public static string db_file = string.Format("EventApp_{0}_{1}.sqlite", DBVersion, CurrentAppId);
        public static string DbPath
        {
            get
            {
                // Built on every access from db_file, so it always points at the name that
                // Database() or the static initializer last set.
                return System.IO.Path.Combine(Ixvovik.Core.HelperClasses.Database.PathConstant.HomeDirectory, db_file);
            }
        }

        /// <summary>
        /// Makes sure DbPath holds a database with the current schema, by creating the tables,
        /// migrating an older file, or doing nothing when the file is already current.
        /// </summary>
        public static void Database()
        {
            // Recomputed here so the name follows the current app id; a missing id becomes -1,
            // e.g. "EventApp_56_-1.sqlite".
            db_file = string.Format("EventApp_{0}_{1}.sqlite", DBVersion, CurrentAppId ?? -1);
            // Null means no database file was found; otherwise it carries the found file's Version
            // and FileAndPath.
            var result = DBUpgradeUtility.DetermineExistingDBVersion(DBVersion);
            if (result != null)
            {
                if (result.Version == DBVersion)
                    return;
            }

            if (result == null || result.Version == 1)
            {
                // A version 1 file is deleted instead of migrated, so its data is lost and empty
                // tables are built in its place.
                if (result != null && result.Version == 1)
                    System.IO.File.Delete(result.FileAndPath);

                try
                {
                    // The sqlite-net connection creates the file if it is missing; CreateTable
                    // creates any table that does not exist and adds any missing columns, so
                    // calling it again is harmless.
                    using (var database = new SQLiteConnection(DbPath))
                    {
                        database.CreateTable<NewsFeeds>();
                        database.CreateTable<ParticipantInfo>();
                        database.CreateTable<NewsRSSFeeds>();
                        database.CreateTable<Utility>();
                        database.CreateTable<Brand>();
                        database.CreateTable<BrandOptions>();
                        database.CreateTable<Notes>();
                        database.CreateTable<ImageArchive>();
                        database.CreateTable<MyTicket>();
                        database.CreateTable<UsageData>();
                        database.CreateTable<ChatMessage>();
                        database.CreateTable<ChatParticipant>();
                        database.CreateTable<RecentActivityCount>();
                        database.CreateTable<MyInformation>();
                        database.CreateTable<UserStateStore>();

                        database.CreateTable<ApplicationInformation>();
                        database.CreateTable<ColorProfile>();
                        database.CreateTable<SplashModel>();
                        database.CreateTable<EventAdvertisements>();
                        database.CreateTable<PinnedFolder>();
                        database.CreateTable<EventVODDetails>();
                        database.CreateTable<EventVirtualMeetingDetails>();
                        database.CreateTable<LiveStreamingDto>();
                        database.CreateTable<AllEvents>();
                        database.CreateTable<Interest>();

                        // The generic CreateTables overloads just group several CreateTable calls
                        // into one call.
                        database.CreateTables<Notification, NotificationOption, NotificationDimension, RequestedTimeUtility>();
                        database.CreateTables<CustomCategoryItem, CustomCategoryMedia, CategoryFolder, LinkedProgram>();
                        database.CreateTables<ProgramItems, ProgramMedia, ProgramCustomCategories, TrackInformations, Tags>();
                        database.CreateTables<ParticipantQuestions, ProgramQuestionOption, ProgramQuestionResponse>();
                        database.CreateTables<EvaluationQuestions, ProgramEvaluationAnswers, ProgramEvaluationAnswersDTO>();
                        database.CreateTables<RenleDex.Standard.Model.Programs.VODDetails, RenleDex.Standard.Model.Programs.VirtualMeetingDetails>();
                        database.CreateTable<NotificationLinkedItems>();
                        database.CreateTable<CustomMenuItemTranslations>();

                        database.CreateTables<Participant, ParticipantGroup, ParticipantInterest, ParticipantEventRelation>();
                        database.CreateTables<EventLeaderboard, MyGamificationRank, LeaderboardParticipant, ParticipantGamificationPoint>();
                        database.CreateTable<EventGamificationRule>();

                        database.CreateTable<TicketCheckIn>();
                        database.CreateTable<TicketType>();

                        database.CreateTables<CustomBranding, ParticipantKeyInformationData, DialogueOptionsResponse, DialogueTextResponse>();
                        database.CreateTables<GroupSelections, GroupSelectionOptions, AssignedGroup, GroupSelectionResponse, ProgramQuestionResponseIdWithClearTime>();

                        System.Console.WriteLine(db_file + "dbfactory client +++++");
                    }
                }
                catch (Exception ex)
                {
                    // Errors are printed and swallowed, so the app keeps going with whatever
                    // tables were created before the failure.
                    System.Console.WriteLine("exception dbfactory client +++++");
                    ex.Print();
                }
            }
            else
            {
                try
                {
                    // The sidecar files move with the main file so changes still held in the
                    // write-ahead log stay with it.
                    var existingFileShm = result.FileAndPath + "-shm";
                    var newFileShm = DbPath + "-shm";
                    if (System.IO.File.Exists(existingFileShm))
                    {
                        // File.Copy overwrites a target left by an earlier attempt. If any step
                        // throws, the catch returns before the upgrade steps run.
                        System.IO.File.Copy(existingFileShm, newFileShm, true);
                        System.IO.File.Delete(existingFileShm);
                    }
                    var existingFileWal = result.FileAndPath + "-wal";
                    var newFileWal = DbPath + "-wal";
                    if (System.IO.File.Exists(existingFileWal))
                    {
                        System.IO.File.Copy(existingFileWal, newFileWal, true);
                        System.IO.File.Delete(existingFileWal);
                    }
                    // The main file is copied last and its original is deleted only after the copy
                    // succeeds.
                    System.IO.File.Copy(result.FileAndPath, DbPath, true);
                    System.IO.File.Delete(result.FileAndPath);
                    IsDBVersionChanged = true;
                }
                catch (Exception e)
                {
                    e.PrintWithDetails();
                    // Returning here skips the upgrade chain, so the file is left in whatever
                    // state the failed move produced.
                    return;
                }

                // A fixed en-US culture keeps the "f" pattern the same on every device, whatever
                // the user's locale.
                var formatter = new CultureInfo("en-US").DateTimeFormat;
                int? appId = SecureStorageWrapper.GetCurrentAppId().Result;
                if (appId != null)
                {
                    // The key is scoped to the app id, so each app keeps its own last refresh
                    // time.
                    var key = SecureStorageWrapper.GetFormattedKey(appId.Value, "LastRefreshMenuTime");
                    var timeStamp = DateTime.Now;
                    // The stored time is moved back 30 minutes; an upgrade at 10:00 stores 9:30.
                    timeStamp = timeStamp.Subtract(TimeSpan.FromMinutes(30));
                    SecureStorageWrapper.Set(key, timeStamp.ToString("f", formatter));
                }
                // Returns the upgrade steps that start from the found version; they run in list
                // order against the moved file at DbPath.
                var upgradeChainParts = DBUpgradeUtility.GetUpgradeChainParts(result.Version);
                for (var i = 0; i < upgradeChainParts.Count; i++)
                    upgradeChainParts[i].Execute(DbPath);
            }
        }

        /// <summary>
        /// Removes the database file and its -shm and -wal sidecars for the given app id at the
        /// current DBVersion; files left from other versions are not touched.
        /// </summary>
        public static void DeleteDatabaseFile(string appId)
        {
            try
            {
                // The shared clients are disposed first so that no open connection holds the file
                // while it is deleted.
                RenleDex.Standard.DB.RenleDexSQLClient.Dispose();
                SQLClient.DisposeSQLClient(true);
                ChatSQLClient.DisposeSQLClient(true);
                APIClient.DisposeInstance();

                // Uses the same name pattern as db_file, but with the caller's string id.
                var dbFile = string.Format("EventApp_{0}_{1}.sqlite", DBVersion, appId);
                var path = System.IO.Path.Combine(Ixvovik.Core.HelperClasses.Database.PathConstant.HomeDirectory, dbFile);
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                var shm = path + "-shm";
                if (System.IO.File.Exists(shm))
                {
                    System.IO.File.Delete(shm);
                }

                var wal = path + "-wal";
                if (System.IO.File.Exists(wal))
                {
                    System.IO.File.Delete(wal);
                }
            }
            catch (Exception e)
            {
                // A failure partway through is printed and swallowed, which can leave some of the
                // files in place.
                e.PrintWithDetails();
            }
        }

        public static bool IsDBExists()
        {
            // Checks the path from the current db_file, so the answer depends on the app id used
            // when db_file was last set.
            return System.IO.File.Exists(DbPath);
        }

        public static bool IsDBExistsForAppId(int appId)
        {
            // Rebuilds the file name for the given id instead of using db_file, so it works for an
            // app other than the current one.
            var dbFile = string.Format("EventApp_{0}_{1}.sqlite", DBVersion, appId);
            var path = System.IO.Path.Combine(Ixvovik.Core.HelperClasses.Database.PathConstant.HomeDirectory, dbFile);
            return System.IO.File.Exists(path);
        }
    }
}
