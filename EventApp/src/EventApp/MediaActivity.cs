/*
 * Obtains a photo from the camera or the gallery without any screen of its own, and returns a file
 * path to the activity that started it. OnCreate reads PermissionType: the camera value starts the
 * camera flow, and any other non-empty value starts the gallery flow. Each flow opens its picker
 * when permissions are already held, opens settings when a rationale is flagged, or requests
 * permissions and continues in OnRequestPermissionsResult. OnActivityResult puts the path under
 * the PhotoUri key, sets the result and finishes.
 */
using System;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.ExifInterface.Media;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using Java.IO;
using Java.Text;
using Java.Util;
using RenleDex.Standard.HelperClasses;
using Application = Android.App.Application;
using Environment = Android.OS.Environment;
using Permission = Android.Content.PM.Permission;
using Uri = Android.Net.Uri;

namespace EventApp
{
    [Activity(Label = "MediaActivity", Theme = "@style/Theme.Transparent")]

    public class MediaActivity : Activity
    {
        /// <summary>
        /// Holds the PermissionType extra, which is compared with the name of
        /// PermissionsType.Camera.
        /// </summary>
        string type;
        /// <summary>
        /// The FileProvider content URI that the camera app writes the photo to.
        /// </summary>
        Uri PicUri;
        /// <summary>
        /// Absolute path of the file chosen for the camera photo. GetOutputMediaFile sets it,
        /// OnSaveInstanceState saves it, and OnCreate restores it after recreation.
        /// </summary>
        string CapturedImagePath;
        Java.IO.File CapturedImageFile;
        /// <summary>
        /// Subfolder created under the public Pictures directory for camera photos.
        /// </summary>
        const string CONST_TAKE_PHOTO_FOLDER_NAME = "Feed_Photos";
        /// <summary>
        /// Each value serves as both the permission request code and the activity request code of
        /// its flow, so both callbacks tell camera from gallery by the same number.
        /// </summary>
        readonly int CAMERA_REQUEST = 1;
        readonly int GALLERY_REQUEST = 2;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A saved bundle means the activity is being recreated while a picker may still be
            // open. It restores the capture path and returns early, so no second permission flow
            // or picker starts before OnActivityResult arrives.
            if (savedInstanceState != null)
            {
                CapturedImagePath = savedInstanceState.GetString("CapturedImagePath");
                if (!string.IsNullOrEmpty(CapturedImagePath))
                    CapturedImageFile = new Java.IO.File(CapturedImagePath);
                return;
            }

            type = Intent.GetStringExtra("PermissionType");

            // A missing or empty PermissionType starts nothing, and the activity stays open
            // without a result.
            if (!string.IsNullOrEmpty(type))
            {
                if (type == PermissionsType.Camera.ToString())
                {

                    // ShouldAskCameraPermissions returns true when every needed permission is
                    // already granted, so the camera opens with no request.
                    if (ShouldAskCameraPermissions())
                    {
                        OpenCameraActivity();
                    }
                    else if (ShouldShowCameraRationale())
                    {
                        // Reached when the system flags a rationale. The user is sent to the app
                        // settings with the SettingsText message instead of being asked again.
                        SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.SettingsText));
                    }
                    else
                    {
                        // Requests the missing permissions; the answer arrives in
                        // OnRequestPermissionsResult with request code 1.
                        AskPermissionsForCamera();
                    }
                }
                else
                {

                    if (ShouldAskGalleryPermissions())
                    {
                        OpenGalleryActivity();
                    }
                    else if (ShouldShowGalleryRationale())
                    {
                        SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.SettingsText));
                    }
                    else
                    {
                        AskPermissionsForGallery();
                    }
                }

            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Stores the capture path under the same key that OnCreate reads back, so a recreated
            // activity can still find the camera's file.
            outState.PutString("CapturedImagePath", CapturedImagePath);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);


            // The literal 1 and 2 match CAMERA_REQUEST and GALLERY_REQUEST, which are passed to
            // RequestPermissions. If any permission is denied, nothing opens and the activity
            // finishes with a cancelled result.
            if (requestCode == 1)
            {
                // An empty array means the request dialog was cancelled, so the camera is not
                // opened.
                if (grantResults.Length > 0 && grantResults.All(P => P == Permission.Granted))
                {
                    OpenCameraActivity();

                }
                else
                {
                    SetResult(Result.Canceled, new Intent());
                    Finish();
                }
            }

            if (requestCode == 2)
            {
                if (grantResults.All(P => P == Permission.Granted))
                {
                    OpenGalleryActivity();

                }
                else
                {
                    SetResult(Result.Canceled, new Intent());
                    Finish();
                }
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            var intent = new Intent();

            // The camera intent returns no data when ExtraOutput is set, so success is judged by
            // the result code and whether the file exists at the path saved before launch.
            if (requestCode == CAMERA_REQUEST && resultCode == Result.Ok && !string.IsNullOrEmpty(CapturedImagePath))
            {
                var imageFile = new Java.IO.File(CapturedImagePath);
                if (imageFile.Exists())
                {
                    // HandleRotation rewrites the photo upright in the same file and returns that
                    // path, so PhotoUri holds a plain file path rather than a URI.
                    intent.PutExtra("PhotoUri", HandleRotation(CapturedImagePath));
                    SetResult(Result.Ok, intent);
                }
                else
                {
                    SetResult(Result.Canceled, intent);
                }
            }
            else if (requestCode == GALLERY_REQUEST && resultCode == Result.Ok && data?.Data != null)
            {
                // Gallery picks come back as a content URI. ParsePhotoURI copies the image to a
                // cache file and returns that file's path, or null if reading fails early.
                intent.PutExtra("PhotoUri", ParsePhotoURI(data.Data));
                SetResult(Result.Ok, intent);
            }
            else
            {
                SetResult(Result.Canceled, intent);
            }

            // Every branch ends here, so each picker launch produces exactly one result and closes
            // this activity.
            Finish();
        }

        void AskPermissionsForCamera()
        {
            var PermissionsNeeded = new System.Collections.Generic.List<string>();

            // On Android 10 (Q) and older, the camera flow also needs storage access, because the
            // photo is written under the public Pictures directory. Newer versions need only the
            // camera permission.
            if (Build.VERSION.SdkInt <= BuildVersionCodes.Q)
            {
                if (CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                    PermissionsNeeded.Add(Manifest.Permission.WriteExternalStorage);

                if (CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                    PermissionsNeeded.Add(Manifest.Permission.ReadExternalStorage);
            }

            if (CheckCallingOrSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
                PermissionsNeeded.Add(Manifest.Permission.Camera);

            // Requests only the permissions that are missing, under CAMERA_REQUEST.
            if (PermissionsNeeded.Any())
                ActivityCompat.RequestPermissions(this, PermissionsNeeded.ToArray(), CAMERA_REQUEST);
        }

        /// <summary>
        /// True when the system flags a rationale for the camera permission, or, on Q and older,
        /// for either storage permission. OnCreate then opens settings.
        /// </summary>
        bool ShouldShowCameraRationale()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
            {
                return true;
            }
            else
            {
                if (Build.VERSION.SdkInt <= BuildVersionCodes.Q)
                {
                    if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.WriteExternalStorage)
                      || ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.ReadExternalStorage))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True only when the camera permission is granted and, on Q and older, both storage
        /// permissions are too. For example, on Q with the camera granted but write storage denied,
        /// it returns false and the flow moves to the rationale or request step.
        /// </summary>
        bool ShouldAskCameraPermissions()
        {
            if (CheckCallingOrSelfPermission(Manifest.Permission.Camera) == Permission.Granted)
            {
                if (Build.VERSION.SdkInt <= BuildVersionCodes.Q)
                {
                    if (CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted &&
                       CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        void OpenCameraActivity()
        {
            // ExtraOutput tells the camera app to write the full-size image to PicUri instead of
            // returning it in the result intent.
            Intent intentCamera = new Intent(MediaStore.ActionImageCapture);
            // As a side effect, this sets CapturedImagePath and CapturedImageFile, which
            // OnActivityResult and HandleRotation read later.
            PicUri = GetOutputMediaFileUri();
            intentCamera.PutExtra(MediaStore.ExtraOutput, PicUri);
            StartActivityForResult(intentCamera, CAMERA_REQUEST);
        }

        void AskPermissionsForGallery()
        {
            var PermissionsNeeded = new System.Collections.Generic.List<string>();

            // Android 13 (Tiramisu) and newer use the image-only media permission; older versions
            // need read storage instead.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                if (CheckCallingOrSelfPermission(Manifest.Permission.ReadMediaImages) != Permission.Granted)
                    PermissionsNeeded.Add(Manifest.Permission.ReadMediaImages);
            }
            else
            {
                if (CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                    PermissionsNeeded.Add(Manifest.Permission.ReadExternalStorage);

                // Uses a strict less-than-Q test, unlike the camera flow's Q-or-older test, so on
                // Q itself the gallery asks only for read access.
                if (Build.VERSION.SdkInt < BuildVersionCodes.Q && CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                    PermissionsNeeded.Add(Manifest.Permission.WriteExternalStorage);

            }

            if (PermissionsNeeded.Any())
                ActivityCompat.RequestPermissions(this, PermissionsNeeded.ToArray(), GALLERY_REQUEST);
        }

        /// <summary>
        /// Follows the same version split as AskPermissionsForGallery. Below Q, it is true only
        /// when rationales are flagged for both read and write storage.
        /// </summary>
        bool ShouldShowGalleryRationale()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.ReadMediaImages))
                {
                    return true;
                }

                return false;
            }
            else
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.ReadExternalStorage))
                {
                    if (Build.VERSION.SdkInt < BuildVersionCodes.Q)
                    {
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.WriteExternalStorage))
                        {
                            return true;
                        }
                        else return false;
                    }
                    else
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True when the permissions for this version are granted: ReadMediaImages on Tiramisu and
        /// newer, read storage from Q, and both read and write storage below Q.
        /// </summary>
        bool ShouldAskGalleryPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                if (CheckCallingOrSelfPermission(Manifest.Permission.ReadMediaImages) == Permission.Granted)
                {

                    return true;

                }
                return false;
            }
            else
            {
                if (CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                {
                    if (Build.VERSION.SdkInt < BuildVersionCodes.Q)
                    {
                        if (CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                        {
                            return true;
                        }
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        void OpenGalleryActivity()
        {
            // ActionPick on the external images collection returns the chosen image as a content
            // URI in the result's Data.
            Intent intentGallery = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
            StartActivityForResult(intentGallery, GALLERY_REQUEST);
        }

        string ParsePhotoURI(Uri PhotoUri)
        {
            string filePath = null;

            // A URI with an authority, such as a content URI, is copied through the
            // ContentResolver. Any other URI is treated as a file URI, and its path is returned
            // directly.
            if (PhotoUri != null && PhotoUri.Authority != null)
            {
                try
                {
                    Stream Ins = ContentResolver.OpenInputStream(PhotoUri);
                    if (Ins != null)
                    {
                        // Every call writes to the same TempFile.jpg in the external cache, so a
                        // later pick replaces the earlier file.
                        filePath = CreateTemporalFile();
                        Bitmap originalBitmap = BitmapFactory.DecodeStream(Ins);
                        FileStream outs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write);
                        // Re-encodes the image as JPEG at quality 100 whatever the source format,
                        // so the caller always receives a JPEG file.
                        originalBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, outs);
                        outs.Close();
                    }
                    Ins.Close();
                }
                catch (Exception ex)
                {
                    // If reading fails before CreateTemporalFile runs, filePath stays null and
                    // null is returned.
                    System.Console.WriteLine(ex.Message);
                }
            }
            else
            {
                filePath = PhotoUri.Path;
            }

            return filePath;
        }

        string HandleRotation(string ImagePath)
        {
            // RectifyImage decodes CapturedImageFile and applies its EXIF rotation; the result is
            // then written back over ImagePath, the file the camera produced.
            Bitmap originalBitmap = MediaActivity.RectifyImage(this, CapturedImageFile);
            var imageInXS = ContentResolver.OpenInputStream(Uri.FromFile(CapturedImageFile));
            FileStream outs = new FileStream(ImagePath, FileMode.OpenOrCreate, FileAccess.Write);
            originalBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, outs);
            outs.Close();
            imageInXS.Close();

            // OnActivityResult passes CapturedImagePath as ImagePath, so the caller gets back the
            // path of the rewritten file.
            return CapturedImagePath;
        }

        string CreateTemporalFile()
        {
            // The file name is fixed, and only the path is built here; the file is created when
            // ParsePhotoURI opens it for writing.
            var file = new Java.IO.File(this.ExternalCacheDir.AbsolutePath, "TempFile.jpg");
            return file.AbsolutePath;
        }

        Uri GetOutputMediaFileUri()
        {
            // The authority, the package name plus ".fileprovider", must match a FileProvider
            // declared for the app. On API 24 and later, a content URI from the FileProvider is
            // needed because a file URI cannot be handed to the camera app.
            return FileProvider.GetUriForFile(this, Application.Context.PackageName + ".fileprovider", GetOutputMediaFile());
        }

        Java.IO.File GetOutputMediaFile()
        {
            // For example, the result is the public Pictures directory plus /Feed_Photos; the
            // folder is created if it is absent.
            var directory = $"{Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures)}{Java.IO.File.Separator}{CONST_TAKE_PHOTO_FOLDER_NAME}";

            if (!System.IO.Directory.Exists(directory))
                System.IO.Directory.CreateDirectory(directory);

            // The timestamp has second precision, so two captures in the same second would get the
            // same IMG_ name.
            string timestamp = new SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Java.Util.Date());
            CapturedImagePath = directory + Java.IO.File.Separator + "IMG_" + timestamp + ".jpg";
            return CapturedImageFile = new Java.IO.File(CapturedImagePath);
        }

        #region Fix handling Orientation
        /// <summary>
        /// Decodes the full image and rotates it according to its EXIF orientation tag. RotateImage
        /// handles 90, 180 and 270 degrees.
        /// </summary>
        public static Bitmap RectifyImage(Context context, Java.IO.File imageFile)
        {
            Bitmap bitmap = BitmapFactory.DecodeFile(imageFile.AbsolutePath);

            try
            {
                Uri uri = Uri.FromFile(imageFile);
                Stream input = context.ContentResolver.OpenInputStream(uri);
                ExifInterface ei;

                // Above M, meaning API 24 and later, the EXIF data is read from a stream; on older
                // versions it is read from the file path.
                if (Build.VERSION.SdkInt > BuildVersionCodes.M)
                    ei = new ExifInterface(input);
                else
                    ei = new ExifInterface(uri.Path);

                // A missing tag reads as Normal and falls to the default branch.
                int orientation = ei.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);
                switch (orientation)
                {
                    case (int)Android.Media.Orientation.Rotate90:
                        return RotateImage(bitmap, 90);

                    case (int)Android.Media.Orientation.Rotate180:
                        return RotateImage(bitmap, 180);

                    case (int)Android.Media.Orientation.Rotate270:
                        return RotateImage(bitmap, 270);
                    // Normal, flipped and transverse values all return the bitmap exactly as
                    // decoded.
                    default:
                        return bitmap;
                }
            }
            catch (Exception)
            {
                // Any failure while reading the EXIF data still returns the decoded bitmap, just
                // without rotation.
                return bitmap;
            }
        }

        public static Bitmap RotateImage(Bitmap source, float angle)
        {
            Matrix matrix = new Matrix();
            matrix.PostRotate(angle);
            // Rotates around the origin with filtering, and CreateBitmap sizes the result to the
            // rotated bounds. For example, a 4000x3000 source rotated by 90 becomes 3000x4000.
            return Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);
        }


        #endregion

        /// <summary>
        /// Wraps the base context with LocaleHelper.onAttach before OnCreate runs, so resources
        /// load through the returned context.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            Android.Content.Context contextWrap = EventApp.HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(contextWrap);
        }
    }
}
