// Stand-in for the parts of the Android platform that the session question and evaluation screens
// use: the star rating bar (its rating set by the device's rate command, as a user's tap
// on a star would), the layer list of its progress drawable, the plain array adapter made from a
// string-array resource, a few EditText members and the activity manager's task switch.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Widget
{
    /// <summary>Stars to rate with; the device's rate command sets the rating as a user's tap on a star would.</summary>
    public partial class RatingBar : ProgressBar
    {
        float rating;

        public RatingBar(Context context) : base(context)
        {
            Indeterminate = false;
        }

        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Indeterminate = false;
        }

        public int NumStars { get; set; } = 5;
        public float StepSize { get; set; } = 0.5f;

        /// <summary>Background, secondary progress and progress, as the platform's rating bar draws them.</summary>
        public Drawable ProgressDrawable { get; set; } = new LayerDrawable(new Drawable[] { new Drawable(), new Drawable(), new Drawable() });

        public float Rating
        {
            get => rating;
            set => rating = System.Math.Max(0, System.Math.Min(NumStars, value));
        }

        public event System.EventHandler<RatingBarChangeEventArgs> RatingBarChange;

        /// <summary>A user's tap on the n-th star: the rating changes and the listeners hear it.</summary>
        public void Rate(float stars)
        {
            Rating = stars;
            RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(this, Rating, true));
        }

        public class RatingBarChangeEventArgs : System.EventArgs
        {
            public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser)
            {
                RatingBar = ratingBar;
                Rating = rating;
                FromUser = fromUser;
            }

            public RatingBar RatingBar { get; }
            public float Rating { get; }
            public bool FromUser { get; }
        }
    }

    /// <summary>The untyped array adapter; CreateFromResource fills it with a string-array resource's items.</summary>
    public partial class ArrayAdapter : ArrayAdapter<string>
    {
        public ArrayAdapter(Context context, int resource, System.Collections.Generic.IList<string> objects) : base(context, resource, objects)
        {
        }

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
        {
            var items = AndroidStub.ResourceTable.Value("Array", AndroidStub.ResourceTable.Name(textArrayResId)) as System.Collections.Generic.List<string>;
            return new ArrayAdapter(context, textViewResId, items ?? new System.Collections.Generic.List<string>());
        }
    }

    public partial class TextView
    {
        public bool ShowSoftInputOnFocus { get; set; } = true;
        /// <summary>The height asked for; layout is not computed here.</summary>
        public int RequestedHeight { get; private set; }
        public void SetHeight(int pixels) => RequestedHeight = pixels;
        public void SetHint(int resId) => Hint = Context.Resources.GetString(resId);
    }
}

namespace Android.Views
{
    public partial class View
    {
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>Drawables drawn one over the other; each layer keeps its own colour filter.</summary>
    public partial class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = layers;
        }

        public int NumberOfLayers => layers.Length;
        public Drawable GetDrawable(int index) => layers[index];
    }

    public partial class Drawable
    {
        public Android.Graphics.Color? FilterColor { get; private set; }
        public void SetColorFilter(Android.Graphics.Color color, Android.Graphics.PorterDuff.Mode mode) => FilterColor = color;
    }
}

namespace Android.App
{
    /// <summary>The activity manager: one app's tasks live on the device, so bringing one forward changes nothing shown.</summary>
    public partial class ActivityManager : Java.Lang.Object
    {
        public void MoveTaskToFront(int taskId, int flags)
        {
        }
    }
}
