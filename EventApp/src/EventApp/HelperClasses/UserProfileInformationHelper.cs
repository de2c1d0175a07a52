namespace EventApp.HelperClasses
{
    /// <summary>
    /// Opens an attendee's profile screen as a slide-in activity; the page argument is not used, and
    /// the launch goes through the current Android activity.
    /// </summary>
    public class UserProfileInformationHelper : global::EventApp.Core.Interfaces.IUserProfileInformationHelper
    {
        public void OpenUserProfileInformation(int participantId, Microsoft.Maui.Controls.Page p)
        {
            Android.App.Activity context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            Android.Content.Intent profile = new Android.Content.Intent(context, typeof(ParticipantDetailsSlideActivity));
            profile.PutExtra("IndexId", 0);
            profile.PutExtra("ParticipantId", participantId);
            profile.PutExtra("SlideType", "WithOutSearch");
            profile.PutExtra("comeFrom", "Feedclick");
            context.StartActivity(profile);
            // Must follow StartActivity so the slide animation applies to this transition rather
            // than the next one.
            context.OverridePendingTransition(Resource.Animation.SlideInRight, Resource.Animation.SlideOutLeft);
        }
    }
}
