/*
 * Lets a page in a WebView upload files by opening a chooser that combines an image picker with
 * optional photo and video capture. OnShowFileChooser saves the WebView, callback and chooser
 * parameters on WebviewActivity and checks camera and storage permissions. Only when all three
 * permissions are granted does it call PerformWebOpertation; otherwise it requests the missing
 * ones or opens settings. PerformWebOpertation reads the accept types to pick capture intents and
 * creates output files in the app's external Pictures directory, exposed through a FileProvider
 * URI. It then starts the chooser for a result, leaving the callback, capture URI and request code
 * in public static fields.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Java.IO;
using IOException = Java.IO.IOException;
using Java.Text;
using Java.Util;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using EventApp.HelperClasses;
using Activity = Android.App.Activity;

namespace EventApp
{
    /// <summary>
    /// The context passed in must be an Activity, because it is cast to Activity to request
    /// permissions, open settings and start the chooser.
    /// </summary>
    public class ActivityWebChromeClient : WebChromeClient
    {
        Context ctx;
        /// <summary>
        /// CAMERA_REQUEST equals the starting value of file_req_code, so the chooser is started
        /// with request code 1 whether or not a photo intent was built.
        /// </summary>
        public static int CAMERA_REQUEST = 1;
        public static int PERMISSION_REQUEST = 3;
        private String cam_file_data = null;
        public static IValueCallback file_data;
        /// <summary>
        /// Holds the callback from the most recent PerformWebOpertation call; each new call
        /// overwrites it.
        /// </summary>
        public static IValueCallback file_path;
        /// <summary>
        /// Static and shared by every instance; when both photo and video are offered, the video
        /// branch runs last and leaves the video URI here.
        /// </summary>
        public static Android.Net.Uri picUri = null;
        private const int STORAGE_REQUEST = 2;
        private const string file_type = "image/*";
        private const int MEDIA_TYPE_IMAGE = 1;
        public static int file_req_code = 1;
        private const int PIC_CROP = 12;
        static Java.IO.File mediaFile = null;
        /// <summary>
        /// Reassigned to the external Pictures directory on every getOutputMediaFile call.
        /// </summary>
        public static Java.IO.File mediaStorageDir { get; set; } = null;

        /// <summary>
        /// Never changed in the shown code, so the gallery picker always allows multiple selection.
        /// </summary>
        private bool multiple_files = true;
        public ActivityWebChromeClient(Context ctx)
        {
            this.ctx = ctx;
        }
        public void PerformWebOpertation(Android.Webkit.WebView webView, Android.Webkit.IValueCallback filePathCallback, Android.Webkit.WebChromeClient.FileChooserParams fileChooserParams)
        {
            Intent takePictureIntent = null;
            Intent takeVideoIntent = null;

            bool includeVideo = false;
            bool includePhoto = false;

            file_path = filePathCallback;

            //checking for image...
            foreach (string acceptTypes in fileChooserParams.GetAcceptTypes())
            {
                foreach (string acceptType in acceptTypes.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    switch (acceptType)
                    {
                        // also if 'any' is included, we want both...
                        case "*/*":
                            includePhoto = true;
                            includeVideo = true;
                            break;
                        case "image/*":
                            includePhoto = true;
                            break;
                        case "video/*":
                            includeVideo = true;
                            break;
                    }
                }
            }

            //no accept types...
            if (fileChooserParams.GetAcceptTypes().Length == 0)
            {
                // Only a zero-length array reaches this point; an array holding just empty or
                // unrecognised strings leaves both flags false, so only the gallery picker is
                // offered.
                includePhoto = true;
                includeVideo = true;
            }

            //checking for photo...
            if (includePhoto)
            {
                // Set only on the photo path, but the value is 1 either way, the same as its
                // initial value.
                file_req_code = CAMERA_REQUEST;
                takePictureIntent = new Intent(MediaStore.ActionImageCapture);
                if (takePictureIntent.ResolveActivity(ctx.PackageManager) != null)
                {
                    try
                    {
                        // Builds a FileProvider content URI for a new IMG_ file; an IOException is
                        // logged and leaves picUri as it was.
                        picUri = getOutputMediaFileUri(MEDIA_TYPE_IMAGE);
                        takePictureIntent.PutExtra("PhotoPath", cam_file_data);
                    }
                    catch (IOException ex)
                    {
                        Log.Error("TAG", "Image file creation failed", new object[] { ex });
                    }

                    // Continue only if the File was successfully created

                    if (picUri != null)
                    {
                        cam_file_data = "file:" + picUri.Path;
                        // ExtraOutput tells the camera app to write the full-size image to this
                        // URI rather than return a thumbnail.
                        takePictureIntent.PutExtra(MediaStore.ExtraOutput, picUri);
                    }
                    else
                    {
                        // Clearing the intent keeps a photo option without an output target out of
                        // the chooser.
                        cam_file_data = null;
                        takePictureIntent = null;
                    }
                }
            }


            //checking for video...
            if (includeVideo)
            {
                takeVideoIntent = new Intent(MediaStore.ActionVideoCapture);
                if (takeVideoIntent.ResolveActivity(ctx.PackageManager) != null)
                {
                    // Create the File where the video should go
                    Java.IO.File photoFile = null;
                    try
                    {
                        // create_video catches every exception itself and returns null, which
                        // leads to the else branch below.
                        photoFile = create_video();
                    }
                    catch (IOException ex)
                    {
                        // Error occurred while creating the File
                        Log.Error("Video", "Video file creation failed", new object[] { ex });
                    }

                    // Continue only if the File was successfully created
                    if (photoFile != null)
                    {
                        // Replaces any photo path stored above, so when both are offered
                        // cam_file_data ends up describing the video file.
                        cam_file_data = "file:" + photoFile.AbsolutePath;
                        // The video URI comes from FileProvider, like the photo URI.
                        picUri = FileProvider.GetUriForFile(ctx, Android.App.Application.Context.PackageName + ".fileprovider", photoFile);
                        takeVideoIntent.PutExtra(MediaStore.ExtraOutput, picUri);
                    }
                    else
                    {
                        cam_file_data = null;
                        takeVideoIntent = null;
                    }
                }
            }


            var contentSelectionIntent = new Intent(Intent.ActionGetContent);
            contentSelectionIntent.AddCategory(Intent.CategoryOpenable);
            contentSelectionIntent.SetType(file_type);
            if (multiple_files)
            {
                //no isue to have multiple files attachen back/send to the site
                contentSelectionIntent.PutExtra(Intent.ExtraAllowMultiple, true);
            }

            // Photo comes before video, which sets their order among the chooser's extra entries.
            Intent[] intentArray;
            if (takePictureIntent != null && takeVideoIntent != null)
            {
                intentArray = new Intent[] { takePictureIntent, takeVideoIntent };
            }
            else if (takePictureIntent != null)
            {
                intentArray = new Intent[] { takePictureIntent };
            }
            else if (takeVideoIntent != null)
            {
                intentArray = new Intent[] { takeVideoIntent };
            }
            else
            {
                // With no capture intents, the chooser offers only the content picker.
                intentArray = new Intent[0];
            }

            var chooserIntent = new Intent(Intent.ActionChooser);
            chooserIntent.PutExtra(Intent.ExtraIntent, contentSelectionIntent);
            chooserIntent.PutExtra(Intent.ExtraTitle, "File chooser");
            // The chooser shows the picker as its main target, titled "File chooser", with the
            // capture intents added as extra options.
            chooserIntent.PutExtra(Intent.ExtraInitialIntents, intentArray);
            ((Activity)ctx).StartActivityForResult(chooserIntent, file_req_code);
        }

        /// <summary>
        /// Returns true on every path, telling the WebView this client owns the callback. When
        /// permissions are missing, no chooser opens and the callback is not answered here; the
        /// saved WebView, callback and params stay on WebviewActivity.
        /// </summary>
        public override bool OnShowFileChooser(Android.Webkit.WebView webView, Android.Webkit.IValueCallback filePathCallback, Android.Webkit.WebChromeClient.FileChooserParams fileChooserParams)
        {
            try
            {
                WebviewActivity._webView = webView;
                WebviewActivity._filePathCallback = filePathCallback;
                WebviewActivity._fileChooserParams = fileChooserParams;

                WebviewActivity._fileChooserParams = fileChooserParams;

                if (File_Permissions())
                {
                    PerformWebOpertation(webView, filePathCallback, fileChooserParams);
                }
                // Any exception falls to the catch, which answers the callback with null so the
                // page's file input is not left waiting.
                return true;
            }
            catch (Exception) { filePathCallback?.OnReceiveValue(null); return true; }
        }

        #region File Operation
        //Call for checking permissions....
        private bool File_Permissions()
        {
            // All three permissions granted is the only case that returns true and lets the
            // chooser open.
            if (((int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.Camera) == (int)Permission.Granted
                    && (int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) == (int)Permission.Granted
                    && (int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == (int)Permission.Granted))
            {
                return true;
            }
            else if (ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Manifest.Permission.Camera)
                   || ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Manifest.Permission.ReadExternalStorage)
                   && ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Manifest.Permission.WriteExternalStorage))
            {
                // Because && binds tighter than ||, this branch runs when a camera rationale is
                // due, or when both storage rationales are due; it opens settings with a message
                // and gives up on this request.
                SettingHelper.GotoSetting((Activity)ctx, ctx.Resources.GetString(Resource.String.permission_message));
                return false;
            }
            else
            {
                var permissions = new List<string>();

                // Storage is requested when either storage permission is missing, and the
                // camera only when storage is not being requested, so one prompt may leave another
                // permission still missing.
                if ((int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) != (int)Permission.Granted
                    || ((int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) != (int)Permission.Granted))
                {
                    permissions.AddRange(
                        new List<string>
                        {
                            Manifest.Permission.WriteExternalStorage,
                            Manifest.Permission.ReadExternalStorage
                        }
                    );
                }
                else if ((int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.Camera) != (int)Permission.Granted)
                {
                    permissions.Add(Manifest.Permission.Camera);
                }

                if (permissions.Count > 0)
                {
                    // Request code 3 (PERMISSION_REQUEST); the method returns false after
                    // requesting, so this call never opens the chooser itself.
                    ActivityCompat.RequestPermissions((Activity)ctx, permissions.ToArray(), PERMISSION_REQUEST);
                }
                return false;
            }
        }

        //Creating video file for capture...
        private Java.IO.File create_video()
        {
            // Any failure, including a missing external directory, returns null instead of
            // throwing.
            try
            {
                string timeStamp = new SimpleDateFormat("yyyy_mm_ss").Format(new Date());
                string file_name = "file_" + timeStamp + "_";
                Java.IO.File storageDir = ctx.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
                // CreateTempFile inserts a generated string between prefix and suffix, so two
                // calls with the same timestamp still get distinct .3gp files.
                return Java.IO.File.CreateTempFile(file_name, ".3gp", directory: storageDir);
            }
            catch (Exception) { return null; }
        }

        private Android.Net.Uri getOutputMediaFileUri(int type, string suffix = "")
        {
            // The authority is the package name plus ".fileprovider" and must match a FileProvider
            // declared in the manifest, or GetUriForFile cannot map the file.
            return FileProvider.GetUriForFile(ctx, Android.App.Application.Context.PackageName + ".fileprovider",
                getOutputMediaFile(type, suffix));
        }

        private Java.IO.File getOutputMediaFile(int type, string suffix = "")
        {
            mediaStorageDir = ctx.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            // Create the storage directory if it does not exist
            if (!mediaStorageDir.Exists())
            {
                mediaStorageDir.Mkdirs();
            }
            // Create a media file name
            string timeStamp = new SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Date());
            // Only MEDIA_TYPE_IMAGE builds a file; any other type returns null.
            if (type == MEDIA_TYPE_IMAGE)
            {
                // Builds a path such as "<Pictures dir>/IMG_<yyyyMMdd_HHmmss><suffix>.jpg";
                // constructing a Java File does not create it on disk, which leaves the camera app
                // to write it.
                mediaFile = new Java.IO.File(mediaStorageDir.Path + Java.IO.File.Separator +
                                              "IMG_" + timeStamp + suffix + ".jpg");
            }
            else
            {
                return null;
            }

            return mediaFile;
        }
        #endregion

        public override void OnPermissionRequest(PermissionRequest request)
        {
            // WebView permission requests (camera, microphone) are left entirely to the base class
            // behaviour.
            base.OnPermissionRequest(request);
        }
    }

}
