/*
 * Lets a WebView file input pick files or capture a photo or video. OnShowFileChooser keeps the
 * WebView, callback and parameters in fields. It calls PerformWebOpertation only when
 * File_Permissions finds camera and both storage permissions granted; otherwise it asks for
 * permissions and returns with the callback pending. PerformWebOpertation reads the accept types,
 * creates capture files with FileProvider URIs, and starts a chooser for result with
 * file_req_code. The callback, capture URI and path sit in static fields, so they are shared
 * across instances and each request overwrites them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Webkit;
using Android.Content;
using Android.OS;
using Android.Util;
using Java.IO;
using IOException = Java.IO.IOException;
using String = System.String;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using Application = Android.App.Application;
using Android.App;
using Android.Content.PM;
using Android.Provider;
using Java.Util;
using Java.Text;
using Uri = Android.Net.Uri;
using System.Linq;
using AndroidX.Core.App;
using EventApp.HelperClasses;
using Environment = Android.OS.Environment;
using Fragment = AndroidX.Fragment.App.Fragment;
using Manifest = Android.Manifest;

namespace EventApp
{
    public class MyWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// The picker always asks for images, whatever accept types the page gave.
        /// </summary>
        private static string file_type = "image/*";
        Context ctx;
        private Fragment mFrag;
        /// <summary>
        /// file_req_code starts at this same value, so the chooser uses request code 1 whether or
        /// not a photo intent is added.
        /// </summary>
        public static int CAMERA_REQUEST = 1;
        public static int PERMISSION_REQUEST = 3;
        string cam_file_data;
        public static IValueCallback file_data;
        /// <summary>
        /// Static, so the latest request's callback replaces any earlier one across all instances.
        /// </summary>
        public static IValueCallback file_path;
        private const int STORAGE_REQUEST = 2;
        private const int MEDIA_TYPE_IMAGE = 1;
        private const int PIC_CROP = 12;
        private static Java.IO.File mediaFile;
        public static Java.IO.File mediaStorageDir { get; set; }
        public WebView _webView;
        public IValueCallback _filePathCallback;
        public WebChromeClient.FileChooserParams _fileChooserParams;
        /// <summary>
        /// Holds the most recent capture target; when both photo and video are offered, the video
        /// branch overwrites the photo URI here.
        /// </summary>
        public static Uri picUri = null;
        /// <summary>
        /// Never changed, so the picker always allows selecting several files.
        /// </summary>
        private bool multiple_files = true;
        public static int file_req_code = 1;

        public MyWebChromeClient(Context ctx, Fragment frag)
        {
            this.ctx = ctx;
            mFrag = frag;
        }

        /// <summary>
        /// To perform webb view operations
        /// </summary>
        /// <param name="webView"></param>
        /// <param name="filePathCallback"></param>
        /// <param name="fileChooserParams"></param>
        public void PerformWebOpertation(WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
        {
            Intent takePictureIntent = null, takeVideoIntent = null;
            bool includeVideo = false;
            bool includePhoto = false;
            file_path = filePathCallback;

            ///whether `accept` attribute of the `input` field is set to `*/*`, `image/*` or `video/*`, 
            ///or left empty (in which case camera intent & video capture intent is made available along with file chooser)        
            foreach (string acceptTypes in fileChooserParams.GetAcceptTypes())
            {
                string[] splited = acceptTypes.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string acceptType in splited)
                {
                    switch (acceptType)
                    {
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
            ///if `accept` attribute is left empty, then both camera & video capture intents are available
            if (fileChooserParams.GetAcceptTypes().Length == 0)
            {
                includePhoto = true;
                includeVideo = true;
            }

            // When photos are accepted the camera intent is offered in the chooser, beside the
            // picker and the video intent.
            if (includePhoto)
            {
                file_req_code = CAMERA_REQUEST;
                takePictureIntent = new Intent(MediaStore.ActionImageCapture);
                // ResolveActivity returns null when no installed app handles image capture; in
                // that case no capture file is prepared.
                if (takePictureIntent.ResolveActivity(ctx.PackageManager) != null)
                {
                    try
                    {
                        ///setup `file`, passed by `EXTRA_OUTPUT` key
                        picUri = getOutputMediaFileUri(MEDIA_TYPE_IMAGE);
                        takePictureIntent.PutExtra("PhotoPath", cam_file_data);
                    }
                    catch (IOException ex)
                    {
                        Log.Error("TAG", "Image file creation failed", ex);
                    }
                    // Without a content URI for the output file, the photo intent is dropped from
                    // the chooser.
                    if (picUri != null)
                    {
                        cam_file_data = "file:" + picUri.Path;
                        takePictureIntent.PutExtra(MediaStore.ExtraOutput, picUri);
                    }
                    else
                    {
                        cam_file_data = null;
                        takePictureIntent = null;
                    }
                }
            }
            if (includeVideo)
            {
                takeVideoIntent = new Intent(MediaStore.ActionVideoCapture);
                if (takeVideoIntent.ResolveActivity(ctx.PackageManager) != null)
                {

                    Java.IO.File videoFile = null;
                    try
                    {
                        // create_video catches its own exceptions and returns null, and a null
                        // file drops the video intent below.
                        videoFile = create_video();
                    }
                    catch (IOException ex)
                    {
                        Log.Error("Video", "Video file creation failed", ex);
                    }

                    if (videoFile != null)
                    {
                        cam_file_data = "file:" + videoFile.AbsolutePath;
                        // The video URI comes from FileProvider, like the photo URI.
                        picUri = FileProvider.GetUriForFile(ctx, Application.Context.PackageName + ".fileprovider", videoFile);

                        takeVideoIntent.PutExtra(MediaStore.ExtraOutput, picUri);
                    }
                    else
                    {
                        cam_file_data = null;
                        takeVideoIntent = null;
                    }
                }
            }

            Intent contentSelectionIntent = new Intent(Intent.ActionGetContent);
            contentSelectionIntent.AddCategory(Intent.CategoryOpenable);
            contentSelectionIntent.SetType(file_type);
            if (multiple_files)
            {
                contentSelectionIntent.PutExtra(Intent.ExtraAllowMultiple, true);
            }

            Intent[] intentArray;
            // Only capture intents that survived setup are offered; with neither, the array is
            // empty and the chooser shows just the picker.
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
                intentArray = new Intent[0];
            }
            // The picker is the chooser's main intent, and the capture intents appear as extra
            // entries. ctx is cast with as, so a context that is not an Activity makes the start
            // call throw, which OnShowFileChooser turns into a cancelled selection.
            Intent chooserIntent = new Intent(Intent.ActionChooser);
            chooserIntent.PutExtra(Intent.ExtraIntent, contentSelectionIntent);
            chooserIntent.PutExtra(Intent.ExtraTitle, "File chooser");
            chooserIntent.PutExtra(Intent.ExtraInitialIntents, intentArray);
            (ctx as Activity).StartActivityForResult(chooserIntent, file_req_code);
        }

        /// <summary />  
        /// Overriding onShowFileChooser method to show file chooser on button click in webview  
        /// </summary> 
        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
        {
            try
            {
                // These are stored before the permission check, so the pending request's WebView,
                // callback and parameters remain in these public fields after permissions are
                // asked for.
                _webView = webView;
                _filePathCallback = filePathCallback;
                _fileChooserParams = fileChooserParams;

                // When permissions are missing, nothing is started yet but true is still returned,
                // so the WebView keeps waiting on the callback.
                if (File_Permissions())
                {
                    PerformWebOpertation(webView, filePathCallback, fileChooserParams);

                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error("TAG", "File chooser could not be started", ex);
                file_path = null;
                // Answering the callback with null cancels the selection, so the page's input is
                // not left pending after a failure.
                filePathCallback?.OnReceiveValue(null);
                return true;
            }
        }


        /// <summary>
        /// Manage permission at cameraintent to popup
        /// </summary>
        /// <returns></returns>
        private bool File_Permissions()
        {
            
            // Returns true only when camera, read storage and write storage are all granted; every
            // other path returns false.
            if ((int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.Camera) == (int)Permission.Granted &&
                (int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) == (int)Permission.Granted &&
                (int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == (int)Permission.Granted)
            {

                return true;
            }

            // ShouldShowRequestPermissionRationale is true after an earlier denial, so in that
            // case the user is sent to the app settings with an explanation instead of being asked
            // again.
            if (ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Manifest.Permission.Camera) || (ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Manifest.Permission.ReadExternalStorage) && ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Manifest.Permission.WriteExternalStorage)))
            {
                SettingHelper.GotoSetting((Activity)ctx, ctx.Resources.GetString(Resource.String.PermissionCameraAndStorage));
                return false;
            }
            var requestPermissons = new List<string>();
            // Storage is asked for when either storage permission is missing, and camera only
            // when storage is not asked for, so at most one group is requested per call.
            if ((int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) != (int)Permission.Granted ||
                (int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) != (int)Permission.Granted)
            {
                requestPermissons.AddRange(new List<string>{ Manifest.Permission.WriteExternalStorage,Manifest.Permission.ReadExternalStorage});
            }
            else if ((int)ctx.CheckCallingOrSelfPermission(Manifest.Permission.Camera) != (int)Permission.Granted)
            {
                requestPermissons.Add(Manifest.Permission.Camera);
            }

            if (requestPermissons.Count > 0)
            {
                // Permissions are requested through the fragment, so the result arrives at the
                // fragment with PERMISSION_REQUEST as its code.
                mFrag.RequestPermissions(requestPermissons.ToArray(), PERMISSION_REQUEST);
                return false;
            }


            return false;
        }

        /// <summary>
        /// To create a record videos
        /// </summary>
        /// <returns></returns>
        private Java.IO.File create_video()
        {
            try
            {
                // CreateTempFile adds its own unique part between the prefix and the .3gp suffix,
                // so two calls with the same stamp still create distinct files.
                string file_name = new SimpleDateFormat("yyyy_mm_ss").Format(new Java.Util.Date());
                string new_name = "file_" + file_name + "_";
                // Videos are also placed in the app's external Pictures directory.
                Java.IO.File sd_directory = ctx.GetExternalFilesDir(Environment.DirectoryPictures);
                return Java.IO.File.CreateTempFile(new_name, ".3gp", sd_directory);
            }
            catch (Exception ex)
            {
                // Any failure, including a null directory or an I/O error, returns null instead of
                // throwing.
                return null;
            }
        }

        /// <summary>
        /// To get a output file uri
        /// </summary>
        /// <param name="type"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        private Uri getOutputMediaFileUri(int type, string suffix = "")
        {
            // Called here only with MEDIA_TYPE_IMAGE, the one type for which getOutputMediaFile
            // builds a file.
            return FileProvider.GetUriForFile(ctx, Application.Context.PackageName + ".fileprovider", getOutputMediaFile(type, suffix));
        }

        /// <summary>
        /// Return only the file URI and let the camera create the actual file
        /// </summary>
        /// <param name="type"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        private Java.IO.File getOutputMediaFile(int type, string suffix = "")
        {
            mediaStorageDir = ctx.GetExternalFilesDir(Environment.DirectoryPictures);
            // If external storage is unavailable, GetExternalFilesDir returns null and this call
            // throws a .NET exception. PerformWebOpertation's IOException catch does not handle
            // it, so OnShowFileChooser's catch cancels the request.
            if (!mediaStorageDir.Exists())
            {
                mediaStorageDir.Mkdirs();
            }

            // Names are IMG_ plus a second-resolution stamp, the suffix and .jpg, so two calls in
            // the same second reuse one path.
            string timeStamp = new SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Java.Util.Date());

            if (type == MEDIA_TYPE_IMAGE)
            {
                mediaFile = new Java.IO.File(mediaStorageDir.Path + Java.IO.File.Separator +
                    "IMG_" + timeStamp + suffix + ".jpg");
            }
            else
            {
                return null;
            }

            return mediaFile;
        }


        /// <summary>
        /// For the final permission set to permissionrequest
        /// </summary>
        /// <param name="request"></param>
        public override void OnPermissionRequest(PermissionRequest request)
        {
            // Only the base behaviour runs, and WebChromeClient's default declines the page's
            // request for device resources.
            base.OnPermissionRequest(request);

        }
    }
}
