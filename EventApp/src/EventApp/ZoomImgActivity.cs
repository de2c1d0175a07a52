/*
 * Shows one image, given by the ImageUrl extra, full screen in a zoomable view. With a network, a
 * loading dialog appears while a worker thread downloads the image only to record its width and
 * height. Then, on the UI thread, Glide loads the same URL into the view, the view becomes the
 * content and the orientation follows the image's shape. Without a network only a toast appears,
 * and any exception during setup is shown as a toast of its message.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using EventApp.CustomAndHud;
using System;
using System.Net;
using System.Threading.Tasks;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false)]
    public class ZoomImgActivity : Activity
    {
        TouchImageView img;
        string ImageUrl;
        /// <summary>
        /// ImgHeight and ImgWidth are written by GetDrawable on the worker thread and read in the
        /// UI callback. Both stay 0 when the download fails.
        /// </summary>
        int ImgHeight;
        int ImgWidth;
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            try
            {
                ImageUrl = Intent.GetStringExtra("ImageUrl");
                img = new TouchImageView(this);
                if (HelperClasses.Networking.IsNetworkAvailable(this))
                {
                    //Show loader
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading), -1, CustomAndHudDialog.MaskType.Black);
                    await Task.Run(() =>
                    {
                        // The returned drawable is not shown. The call is made for its side effect
                        // of setting the image size before the UI step reads it.
                        var drawable = GetDrawable(ImageUrl);
                        RunOnUiThread(() =>
                        {
                            System.GC.Collect();
                            // A null or empty URL shows the default image instead, and the earlier
                            // download then fails and returns null.
                            if (!string.IsNullOrEmpty(ImageUrl))
                            {
                                Glide.With(this).Load(ImageUrl).Placeholder(Resource.Drawable.Default_Speaker).Into(img);
                            }
                            else
                            {
                                img.SetImageResource(Resource.Drawable.Default_Speaker);
                            }
                            img.SetMaxZoom(4f);
                            img.VerticalScrollBarEnabled = true;
                            img.HorizontalScrollBarEnabled = true;
                            SetContentView(img);

                            // Example: a 1200x800 image turns to landscape. A square image, or a
                            // failed download with both sizes 0, stays portrait.
                            if (ImgWidth > ImgHeight)
                            {
                                RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
                            }
                            else
                            {
                                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                            }
                        });
                        //Dismiss loader
                        CustomAndHudDialog.Shared.Dismiss();
                    });
                }
                else
                {
                    Android.Widget.Toast.MakeText(this, Resources.GetString(Resource.String.lbl_message_nonetwork), Android.Widget.ToastLength.Short).Show();
                }


            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(this, ex.Message, Android.Widget.ToastLength.Short).Show();
            }
        }
        private Drawable GetDrawable(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)
                    WebRequest.Create(url);
                using (HttpWebResponse response
                    = (HttpWebResponse)request.GetResponse())
                {
                    using (System.IO.Stream s = response.GetResponseStream())
                    {
                        System.IO.MemoryStream ms = new System.IO.MemoryStream();
                        s.CopyTo(ms);
                        // The whole body is buffered before decoding. The length bounds the read
                        // because GetBuffer can return an array larger than the data.
                        var bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(ms.GetBuffer(), 0, (int)ms.Length);
                        ImgHeight = bitmap.Height;
                        ImgWidth = bitmap.Width;
                        return new BitmapDrawable(bitmap);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a body that does not decode so that bitmap is null, is
                // logged and returns null, leaving the sizes unchanged.
                Console.WriteLine("Error:" + ex.Message);
                return null;
            }

        }

        protected override void AttachBaseContext(Context @base)
        {
            // The base context is replaced by the one the locale helper returns before it is
            // attached, so all resource lookups go through it.
            Context newBase = HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(newBase);
        }
    }
}
