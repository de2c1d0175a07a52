using Android.App;
using Android.Content.PM;

namespace EventApp
{
    /// <summary>
    /// The information pager opened from the listing and a folder's list: the same screen and
    /// extras as the one opened from the drawer (subId, IndexId, InfoTitle, ActivityType
    /// Main*/Folder*, ExternalUrl), swiping from item to item.
    /// </summary>
    [Activity(Label = "InformationDetails", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class InformationDetailsSlideActivity : InformationDetailsSlideFromMenuActivity
    {
    }
}
