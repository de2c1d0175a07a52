/*
 * Starts MediaActivity for a camera or gallery pick and turns its activity result into a Task of
 * the returned photo path; it also reads a file into bytes. StartMediaActivity hooks a one-shot
 * listener to FormsEntryActivity's ActivityResult event before starting the activity. The listener
 * completes the task with the "PhotoUri" extra, or null if the result was not Ok.
 */
using Android.Content;
using Android.Provider;
using System.IO;
using System.Threading.Tasks;
using System;
using Java.Util;
using Android.App;
using Java.Lang;
using EventApp.HelperClasses;

namespace EventApp.HelperClasses
{
    class MediaHelper : global::EventApp.Core.Interfaces.IMediaHandler
    {
        /// <summary>
        /// Request codes for the two pick types; the listener does not check them, so it completes
        /// on whichever result arrives first.
        /// </summary>
        public static int CameraRequestCode = 100;
        public static int GalleryRequestCode = 101;
        class ActivityResultListener
        {
            public Task<string> Task
            {
                get { return Complete.Task; }
            }
            readonly TaskCompletionSource<string> Complete = new TaskCompletionSource<string>();
            public ActivityResultListener(FormsEntryActivity activity)
            {
                activity.ActivityResult += OnActivityResult;
            }
            void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                // Unhooks from FormsEntryActivity.Instance, the activity StartMediaActivity
                // subscribed to, so each listener handles exactly one result.
                FormsEntryActivity.Instance.ActivityResult -= OnActivityResult;
                if ((int)resultCode == (int)Result.Ok)
                {
                    string picturePath = data.GetStringExtra("PhotoUri");
                    Complete.TrySetResult(picturePath);
                }
                else
                {
                    Complete.TrySetResult(null);
                }
            }
        }
        public async Task<byte[]> GetFileBytes(string path)
        {
            byte[] bytes = null;

            try
            {
                // Returns null for a null or empty path, a missing file, or a read that throws.
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    bytes = await File.ReadAllBytesAsync(path);
                }
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex.StackTrace);
            }

            return bytes;
        }
        public Task<string> StartMediaActivity(string type)
        {
            var activity = FormsEntryActivity.Instance;
            var listener = new ActivityResultListener(activity);
            var intent = new Intent(activity.ApplicationContext, typeof(MediaActivity));
            intent.PutExtra("PermissionType", type);
            // A type other than "Camera" or "Gallery" starts no activity, yet the task is still
            // returned and stays pending until some later activity result fires.
            if (type == "Camera")
            {
                activity.StartActivityForResult(intent, CameraRequestCode);
            }
            else if (type == "Gallery")
            {
                activity.StartActivityForResult(intent, GalleryRequestCode);
            }
            return listener.Task;
        }
    }
}
