/*
 * Touch listener that passes each event to a GestureDetector using GestureListener, so a downward
 * fling on the view ends in onSwipeDown on the given ICustomTouchListener.
 */
using Android.App;
using Android.Views;
using Android.Widget;

namespace EventApp.HelperClasses
{
    public class OnSwipeTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private GestureDetector gestureDetector;
        private PictureInPictureParams.Builder pictureInPictureMode;
        private VideoView vv;
        private MediaController mediaController;
        private Activity youTubeFloatingActivity;
        private PictureInPictureParams.Builder pictureInPictureParamsBuilder;
        private ICustomTouchListener mConstraintRoot;

        public OnSwipeTouchListener(Activity youTubeFloatingActivity, PictureInPictureParams.Builder pictureInPictureParamsBuilder, ICustomTouchListener mConstraintRoot)
        {
            this.youTubeFloatingActivity = youTubeFloatingActivity;
            this.pictureInPictureParamsBuilder = pictureInPictureParamsBuilder;
            this.mConstraintRoot = mConstraintRoot;
            // One detector per listener keeps the down and up events of a fling together, which
            // OnFling needs to compare positions.
            gestureDetector = new GestureDetector(youTubeFloatingActivity, new GestureListener(youTubeFloatingActivity, pictureInPictureParamsBuilder, mConstraintRoot));
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Returns the detector's verdict; for the down event that verdict comes from
            // GestureListener.OnDown, which returns false.
            return gestureDetector.OnTouchEvent(e);
        }
    }
}
