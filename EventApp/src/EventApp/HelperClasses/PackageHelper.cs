/*
 * A lazily created single instance that looks up string resources by their name at runtime instead
 * of by a compile-time resource id.
 */
using Android.Content.Res;
using Android.Content;
namespace EventApp.HelperClasses
{
    public class PackageHelper
    {
        private static PackageHelper Instance;
        private PackageHelper()
        {
        }

        public static PackageHelper getInstance()
        {
            if (Instance == null)
            {
                Instance = new PackageHelper();
            }
            return Instance;
        }

        public string GetStringResourceByName(Context ctx, string aString)
        {
            var PackageName = ctx.PackageName;
            // GetIdentifier returns 0 when no string resource has this name, and GetString then
            // throws instead of returning text.
            int resourceId = ctx.Resources.GetIdentifier(aString, "string", PackageName);
            return ctx.Resources.GetString(resourceId);
        }
    }
}
