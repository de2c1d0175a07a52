using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// An older database file found on the device and the schema version in its name.
    /// </summary>
    public class ExistingDBVersion
    {
        public int Version { get; set; }
        public string FileAndPath { get; set; }
    }

    /// <summary>
    /// Finds the current event's database file by the version in its name and lists the upgrade
    /// steps that bring it to the current version.
    /// </summary>
    internal static class DBUpgradeUtility
    {
        /// <summary>
        /// Looks for "EventApp_{version}_{appId}.sqlite" from currentVersion down to 1 and returns
        /// the newest one found, or null when the event has no file yet.
        /// </summary>
        public static ExistingDBVersion DetermineExistingDBVersion(int currentVersion)
        {
            var appId = DBFactory.CurrentAppId ?? -1;
            for (var version = currentVersion; version > 0; version--)
            {
                var path = Path.Combine(Ixvovik.Core.HelperClasses.Database.PathConstant.HomeDirectory,
                    string.Format("EventApp_{0}_{1}.sqlite", version, appId));
                if (File.Exists(path))
                    return new ExistingDBVersion { Version = version, FileAndPath = path };
            }
            return null;
        }

        /// <summary>
        /// The steps of every version above fromVersion, in order. A version's unnumbered steps run
        /// after its numbered one.
        /// </summary>
        public static List<IDBVersionUpdateChainPart> GetUpgradeChainParts(int fromVersion)
        {
            var chain = new List<(int Version, IDBVersionUpdateChainPart Part)>
            {
                (2, new DBVersion2UpdateChainPart()), (3, new DBVersion3UpdateChainPart()),
                (4, new DBVersion4UpdateChainPart()), (5, new DBVersion5UpdateChainPart()),
                (6, new DBVersion6UpdateChainPart()), (7, new DBVersion7UpdateChainPart()),
                (8, new DBVersion8UpdateChainPart()), (9, new DBVersion9UpdateChainPart()),
                (10, new DBVersion10UpdateChainPart()), (11, new DBVersion11UpdateChainPart()),
                (12, new DBVersion12UpdateChainPart()), (13, new DBVersion13UpdateChainPart()),
                (14, new DBVersion14UpdateChainPart()), (15, new DBVersion15UpdateChainPart()),
                (16, new DBVersion16UpdateChainPart()), (17, new DBVersion17UpdateChainPart()),
                (18, new DBVersion18UpdateChainPart()), (19, new DBVersion19UpdateChainPart()),
                (20, new DBVersion20UpdateChainPart()), (21, new DBVersion21UpdateChainPart()),
                (22, new DBVersion22UpdateChainPart()), (23, new DBVersion23UpdateChainPart()),
                (24, new DBVersion24UpdateChainPart()), (25, new DBVersion25UpdateChainPart()),
                (26, new DBVersion26UpdateChainPart()), (27, new DBVersion27UpdateChainPart()),
                (28, new DBVersion28UpdateChainPart()), (29, new DBVersion29UpdateChainPart()),
                (30, new DBVersion30UpdateChainPart()), (31, new DBVersion31UpdateChainPart()),
                (32, new DBVersion32UpdateChainPart()), (33, new DBVersion33UpdateChainPart()),
                (34, new DBVersion34UpdateChainPart()), (35, new DBVersion35UpdateChainPart()),
                (36, new DBVersion36UpdateChainPart()), (37, new DBVersion37UpdateChainPart()),
                (38, new DBVersion38UpdateChainPart()), (39, new DBVersion39UpdateChainPart()),
                (40, new DBVersion40UpdateChainPart()), (41, new DBVersion41UpdateChainPart()),
                (42, new DBVersion42UpdateChainPart()), (43, new DBVersion43UpdateChainPart()),
                (44, new DBVersion44UpdateChainPart()), (44, new CustomMenuAlterChainPart()),
                (45, new DBVersion45UpdateChainPart()),
                (46, new DBVersion46UpdateChainPart()), (46, new AddNotificationLinkedItemsChainPart()),
                (46, new AddCustomMenuItemTraslationsChainPart()), (46, new ResetDailogueDateTimeChainPart()),
                (46, new RequestTimeUtilityAlterChainPart()),
                (47, new DBVersion47UpdateChainPart()), (48, new DBVersion48UpdateChainPart()),
                (49, new DBVersion49UpdateChainPart()), (50, new DBVersion50UpdateChainPart()),
                (51, new DBVersion51UpdateChainPart()), (51, new AlterMenuAddTicketCheckInChainPart()),
                (52, new DBVersion52UpdateChainPart())
            };
            return chain.Where(x => x.Version > fromVersion && x.Version <= DBFactory.DBVersion)
                .Select(x => x.Part).ToList();
        }
    }
}
