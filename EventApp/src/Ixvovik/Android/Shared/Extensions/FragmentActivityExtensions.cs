/*
 * Finds fragments in an activity's support fragment manager by tag, either returning the fragment
 * or testing whether it is visible. A tag with no fragment gives null or false.
 */
using AndroidX.Fragment.App;

namespace Ixvovik.Android.Shared.Extensions
{
    static  class FragmentActivityExtensions
    {
        internal static bool IsFragmentVisible(this FragmentActivity fragmentActivity, string tagName)
        {
            Fragment fragment = fragmentActivity.SupportFragmentManager.FindFragmentByTag(tagName);

            if (fragment != null && fragment.IsVisible is true)
            {
                return true;
            }

            return false;
        }

        internal static Fragment GetFragment(this FragmentActivity fragmentActivity, string tagName) =>
            fragmentActivity.SupportFragmentManager.FindFragmentByTag(tagName);
    }
}
