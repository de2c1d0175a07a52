/*
 * Tracks app version launches in app preferences. The version name is read from the package
 * manager once per process, each parsed version has its own first-launch flag, and the last run
 * version is stored as a string.
 */
namespace Ixvovik.Android
{
    using System;
    using global::Android.App;
    using global::Android.Content.PM;
    using Ixvovik.Android.HelperClasses;

    internal readonly struct VersionTrackingAndroid
    {
        static readonly string VersionNumberString =
                    Application.Context.ApplicationContext.PackageManager.GetPackageInfo(
                            Application.Context.ApplicationContext.PackageName, 0).VersionName;

        internal const string VersionOfLastRunKey = "VersionOfLastRun";

        internal static Version CurrentVersion =>
            Version.TryParse(VersionNumberString, out Version result)
                ? result
                : null;

        static string FirstLauchKey => $"HasBeenLaunchedBefore_{CurrentVersion}";

        /// <summary>
        /// Reading this property has a side effect: the first read for a version returns true and
        /// sets the flag, so every later read returns false, even within the same run.
        /// </summary>
        internal static bool IsFirstLaunchOfVersion
        {
            get
            {
                bool value = !AppPreferences.GetBool(FirstLauchKey, false);

                if (value)
                {
                    AppPreferences.Set(FirstLauchKey, true);
                }
                return value;
            }
        }

        internal static Version VersionOfLastRun =>
            Version.TryParse(AppPreferences.GetString(VersionOfLastRunKey, ""), out Version result)
                ? result
                : null;

        internal static void SetCurrentVersionAsLastVersion()
        {
            // Falls back to the raw version name when it does not parse, then to an empty string,
            // which VersionOfLastRun reads back as null.
            AppPreferences.Set(VersionOfLastRunKey, CurrentVersion?.ToString() ?? VersionNumberString ?? string.Empty);
        }
    }
}
