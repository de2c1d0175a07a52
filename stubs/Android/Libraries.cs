// Plain stand-in of the Android-only libraries on the start path: Glide (sets the image's source), Branch (link data from the opening link), Firebase Dynamic Links and Play services tasks.
using Android.Content;
using Android.Widget;
using AndroidStub;

namespace Bumptech.Glide
{
    public static partial class Glide
    {
        public static RequestManager With(Context context) => new RequestManager();
        public static RequestManager With(Android.Views.View view) => new RequestManager();
        public static RequestManager With(AndroidX.Fragment.App.Fragment fragment) => new RequestManager();
    }

    public partial class RequestManager : Java.Lang.Object
    {
        public RequestBuilder AsBitmap() => new RequestBuilder();
        public RequestBuilder Load(string url) => new RequestBuilder().Load(url);
        public RequestBuilder Load(Android.Net.Uri uri) => new RequestBuilder().Load(uri);
        public RequestBuilder Load(int resourceId) => new RequestBuilder().Load(resourceId);
    }

    /// <summary>Loading is not done here: the image view is told what it shows (the model, else the placeholder).</summary>
    public partial class RequestBuilder : Java.Lang.Object
    {
        string model;
        string placeholder;
        string error;

        public RequestBuilder Load(string url)
        {
            model = url;
            return this;
        }

        public RequestBuilder Load(Android.Net.Uri uri) => Load(uri?.ToString());
        public RequestBuilder Load(int resourceId) => Load(Drawable(resourceId));

        public RequestBuilder Placeholder(int resourceId)
        {
            placeholder = Drawable(resourceId);
            return this;
        }

        public RequestBuilder Error(int resourceId)
        {
            error = Drawable(resourceId);
            return this;
        }

        public RequestBuilder CenterCrop() => this;
        public RequestBuilder CircleCrop() => this;
        public RequestBuilder Override(int width, int height) => this;

        public void Into(ImageView view) => Host.RunOnUi(() => view.ImageSource = !string.IsNullOrEmpty(model) ? model : error ?? placeholder);

        static string Drawable(int id) => "@drawable/" + ResourceTable.Name(id);
    }
}

namespace BranchSDK
{
    public interface IBranchSessionInterface
    {
        void InitSessionComplete(Dictionary<string, object> data);
        void SessionRequestError(BranchError error);
    }

    public partial class BranchError : Java.Lang.Object
    {
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// No Branch service here: the session's link data are the query parameters of the link that opened the
    /// activity ("+clicked_branch_link" true when it carries any); a start without a link reports no click.
    /// </summary>
    public static partial class BranchAndroid
    {
        public static void Init(Android.App.Activity activity, string branchKey, IBranchSessionInterface callback)
        {
            var link = activity.Intent?.Data;
            var data = new Dictionary<string, object>();
            foreach (var name in link?.QueryParameterNames ?? new List<string>())
            {
                data[name] = link.GetQueryParameter(name);
            }
            data["+clicked_branch_link"] = data.Count > 0;
            if (link != null)
            {
                data["~referring_link"] = link.ToString();
            }
            Host.Post(() => callback.InitSessionComplete(data));
        }
    }
}

namespace Firebase.DynamicLinks
{
    public partial class PendingDynamicLinkData : Java.Lang.Object
    {
        public Android.Net.Uri Link { get; set; }
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener
    {
        void OnFailure(Java.Lang.Exception e);
    }
}
