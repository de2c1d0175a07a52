using Android.Content;
using Android.Util;
using Android.Widget;

namespace EventApp
{
    /// <summary>
    /// An image the user can pinch to zoom in, up to the largest zoom set.
    /// </summary>
    public class TouchImageView : ImageView
    {
        public TouchImageView(Context context) : base(context)
        {
        }

        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public float MaxZoom { get; private set; } = 1f;

        public void SetMaxZoom(float max)
        {
            MaxZoom = max;
        }
    }
}
