// Stand-in for the phone's camera, gallery and picture-crop apps and its browser: when the app starts one of them for a
// result, the device answers it from a typed command (photo [name], cancel); a sign-in page, in the browser or in one of
// the app's web views, is signed in with the account typed (signin <account>).
using Android.App;
using Android.Content;
using AndroidStub;

namespace Device
{
    public sealed partial class Phone
    {
        /// <summary>A small JPEG: what the camera takes and what the gallery holds.</summary>
        static readonly byte[] Picture = Convert.FromBase64String("/9j/4AAQSkZJRgABAQEASABIAAD/2wBDAP//////////////////////////////////////////////////////////////////////////////////////wgALCAABAAEBAREA/8QAFBABAAAAAAAAAAAAAAAAAAAAAP/aAAgBAQABPxA=");

        /// <summary>
        /// The camera takes a picture into the file the app named; the gallery hands over its picture of that name (made
        /// on first use in the phone's Pictures folder); the crop app crops the picture it was given into the app's file.
        /// </summary>
        string Photo(string name)
        {
            var pending = Host.Pending;
            if (pending == null)
            {
                return "no camera, gallery or crop app is open";
            }
            var intent = pending.Intent;
            var output = intent.GetUriExtra(Android.Provider.MediaStore.ExtraOutput);
            switch (intent.Action)
            {
                case Android.Provider.MediaStore.ActionImageCapture when output != null:
                    File.WriteAllBytes(output.Path, Picture);
                    Host.Answer(Result.Ok, null);
                    return null;
                case Intent.ActionPick or Intent.ActionGetContent when name.Length > 0:
                    var dir = Path.Combine(Host.DataDir, "sdcard", Android.OS.Environment.DirectoryPictures);
                    Directory.CreateDirectory(dir);
                    var file = Path.Combine(dir, name + ".jpg");
                    if (!File.Exists(file))
                    {
                        File.WriteAllBytes(file, Picture);
                    }
                    Host.Answer(Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(file)) });
                    return null;
                case Intent.ActionPick or Intent.ActionGetContent:
                    return "name the picture: photo <name>";
                case "com.android.camera.action.CROP" when output != null && intent.Data != null:
                    File.Copy(intent.Data.Path, output.Path, true);
                    Host.Answer(Result.Ok, null);
                    return null;
                default:
                    return "the open app (" + intent.Action + ") takes no photo; cancel closes it";
            }
        }

        /// <summary>The other app, or the browser, is closed without a result.</summary>
        string Cancel()
        {
            if (Host.SignIn != null)
            {
                Host.SignIn.Complete(null);
                return null;
            }
            if (Host.Pending == null)
            {
                return "no other app is open";
            }
            Host.Answer(Result.Canceled, null);
            return null;
        }

        /// <summary>
        /// Signs in at the sign-in page shown (the browser's, else a web view's of the app) as the account typed: the page
        /// is asked with that account, and the address the service then sends the browser to goes back to the page's owner.
        /// </summary>
        string SignIn(string account)
        {
            var signIn = Host.SignIn;
            var web = signIn == null ? ui.Invoke(() => Host.Top == null ? null : All(Host.Top.Window.DecorView).OfType<Android.Webkit.WebView>().FirstOrDefault(w => w.IsShown && w.Url != null)) : null;
            var page = signIn?.Url ?? web?.Url;
            if (page == null)
            {
                return "no sign-in page is open";
            }
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var response = http.GetAsync(page + (page.Contains('?') ? "&" : "?") + "account=" + Uri.EscapeDataString(account)).Result;
            var next = response.Headers.Location?.ToString();
            if (next == null)
            {
                return response.Content.ReadAsStringAsync().Result;
            }
            ui.Invoke(() =>
            {
                if (signIn != null)
                {
                    signIn.Complete(next);
                }
                else
                {
                    web.Navigate(next);
                }
            });
            return null;
        }
    }
}
