/*
 * Touch listener that feeds every event to a GestureDetector driven by HLSGestureListener, which
 * receives the activity, picture-in-picture builder, text view and touch callback.
 */
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace EventApp.HelperClasses
{
    public class HlsSwipeListener : Java.Lang.Object, View.IOnTouchListener
    {
        private GestureDetector gestureDetector;
        private PictureInPictureParams.Builder pictureInPictureMode;
        private VideoView vv;
        private TextView mediaController;
        private Activity youTubeFloatingActivity;
        private PictureInPictureParams.Builder pictureInPictureParamsBuilder;
        private ICustomTouchListener mTouchListener;

        public HlsSwipeListener(Activity youTubeFloatingActivity, PictureInPictureParams.Builder pictureInPictureParamsBuilder, TextView mediaController, ICustomTouchListener mTouchListener)
        {
            this.youTubeFloatingActivity = youTubeFloatingActivity;
            this.pictureInPictureParamsBuilder = pictureInPictureParamsBuilder;
            this.mTouchListener = mTouchListener;
            // The detector is built once per listener, so gesture state carries across the events
            // of one gesture.
            gestureDetector = new GestureDetector(youTubeFloatingActivity, new HLSGestureListener(youTubeFloatingActivity, pictureInPictureParamsBuilder, mediaController, mTouchListener));
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Returns whether the detector handled the event, which tells the view whether the
            // touch was consumed.
            return gestureDetector.OnTouchEvent(e);
        }
    }
}
