/*
 * Starts the profile list activity on top of the current Android activity, passing a back-press
 * flag and the caller's fromChat value as extras, then slides it in from the bottom.
 */
using EventApp.Core.Interfaces;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Android;
using Android.Content;
namespace EventApp.HelperClasses
{
    class ShowProfileHelper: IShowProfileHelper
    {
        public static bool isOpeningProfile = false;
        /// <summary>
        /// A current activity must be available. Otherwise Act is null and
        /// StartActivity throws.
        /// </summary>
        public void OpenProfilePage(Page p,string fromChat)
        {
            var Act = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            Intent intent = new Intent((Context)Act, typeof(ProfileListActivity));
            // The flag goes in as the string "true", not a boolean, so the receiver must read it
            // as a string extra.
            intent.PutExtra("needbackpress", "true");

            intent.PutExtra("fromChat", fromChat);

            Act.StartActivity(intent);
            Act.OverridePendingTransition(Resource.Animation.slide_in_bottom, Resource.Animation.slide_out_bottom);
        }
    }
}
