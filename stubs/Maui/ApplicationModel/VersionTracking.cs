// Stand-in for MAUI's VersionTracking (Microsoft.Maui.ApplicationModel): the served package's net10.0 build throws
// NotImplementedInReferenceAssemblyException. The versions that have run are kept in VersionTracking.json in the device's
// data folder (HOME); the current version is the app's assembly version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace Microsoft.Maui.ApplicationModel
{
    public interface IVersionTracking
    {
        bool IsFirstLaunchForCurrentVersion { get; }
        string CurrentVersion { get; }
    }

    public static class VersionTracking
    {
        private static readonly Dictionary<string, Tracking> byDevice = new Dictionary<string, Tracking>();

        /// <summary>
        /// The tracking of the device whose data folder is current; a run records its version at first use.
        /// </summary>
        public static IVersionTracking Default
        {
            get
            {
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "VersionTracking.json");
                lock (byDevice)
                {
                    if (!byDevice.TryGetValue(file, out var tracking))
                    {
                        byDevice[file] = tracking = new Tracking(file);
                    }
                    return tracking;
                }
            }
        }

        private sealed class Tracking : IVersionTracking
        {
            public Tracking(string file)
            {
                CurrentVersion = (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0)).ToString();
                var versions = File.Exists(file) ? JsonSerializer.Deserialize<List<string>>(File.ReadAllText(file)) : new List<string>();
                IsFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
                if (IsFirstLaunchForCurrentVersion)
                {
                    versions.Add(CurrentVersion);
                    File.WriteAllText(file, JsonSerializer.Serialize(versions));
                }
            }

            public bool IsFirstLaunchForCurrentVersion { get; }
            public string CurrentVersion { get; }
        }
    }
}
