/*
 * Android side of the picture helper. One method opens the system chooser for any image type and
 * returns a task for the picked stream; the other opens a full-screen image detail activity for a
 * URL with a slide-up transition.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using EventApp.Core.Interfaces;

namespace EventApp.HelperClasses
{
    public class PictureHelperImplementation : IPictureHelper
    {
        public Task<Stream> GetImageStreamAsync()
        {
            // Define the Intent for getting images
            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);

            // Start the picture-picker activity (resumes in FormsEntryActivity)
            var Act = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as FormsEntryActivity;
            // The current activity must be a FormsEntryActivity, because the as cast yields null
            // otherwise. PickImageId lets its result handling tell this pick apart from other
            // results. Each call stores a new TaskCompletionSource in the property, replacing any
            // earlier one, so only the latest pick's task can still be completed through it.
            Act.StartActivityForResult(
                Intent.CreateChooser(intent, "Select Picture"),
                FormsEntryActivity.PickImageId);

            // Save the TaskCompletionSource object as a FormsEntryActivity property
            Act.PickImageTaskCompletionSource = new TaskCompletionSource<Stream>();

            // Return Task object
            return Act.PickImageTaskCompletionSource.Task;
        }

        public void OpenImage(string url, Page p, string title, string imageOrientation)
        {
            var Act = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as FormsEntryActivity;
            if (!string.IsNullOrEmpty(url))
            {
                Intent intent = new Intent(Act, typeof(FeedImageDetailActivity));

                // The same URL is passed as both thumbnail and original. A null or empty URL skips
                // the whole launch.
                intent.PutExtra("ThumbUrl", url);
                intent.PutExtra("OriginalUrl", url);
                intent.PutExtra("ImageTitle", title);
                intent.PutExtra("ImageOrientation", imageOrientation);

                Act.StartActivity(intent);
                Act.OverridePendingTransition(Resource.Animation.slide_in_bottom, Resource.Animation.slide_out_bottom);
            }
        }
    }

}
