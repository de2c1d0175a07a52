/*
 * Turns touch gestures on a video screen into actions: a GestureDetector feeds it events, a
 * downward fling puts the given activity into picture-in-picture mode using the builder passed in,
 * and a single tap shows or hides the given text view. OnDown claims every touch so the detector
 * goes on to report flings and taps. The other three swipe directions are recognized but do
 * nothing.
 */
using Android.Views;
using Android.App;
using Java.Lang;
using Android.Widget;
using RenleDex.Standard.Api;

namespace EventApp.HelperClasses
{
    public class HLSGestureListener : GestureDetector.SimpleOnGestureListener
    {
        private Android.App.PictureInPictureParams.Builder pictureInPictureMode;

        Android.Widget.VideoView vv;

        Android.App.Activity context;

        Android.Widget.TextView mediaController;
        Android.App.Activity youTubeFloatingActivity;
        private ICustomTouchListener mTouchListener;

        public HLSGestureListener(Android.App.Activity youTubeFloatingActivity, Android.App.PictureInPictureParams.Builder pictureInPictureMode, Android.Widget.TextView mediaController, ICustomTouchListener mTouchListener)
        {

            // The activity is kept as context; it is the one sent into picture-in-picture by a
            // downward swipe.
            context = youTubeFloatingActivity;
            this.pictureInPictureMode = pictureInPictureMode;
            this.mTouchListener = mTouchListener;
            this.mediaController = mediaController;
        }
        /// <summary>
        /// Minimum travel in pixels along the dominant axis before a fling counts as a swipe.
        /// </summary>
        private static readonly int SWIPE_THRESHOLD = 100;
        /// <summary>
        /// Minimum fling speed in pixels per second along that same axis.
        /// </summary>
        private static readonly int SWIPE_VELOCITY_THRESHOLD = 100;
        public override bool OnDown(MotionEvent e)
        {
            // Returning true claims the gesture, which GestureDetector needs before it delivers
            // the later fling and tap callbacks for that touch.
            return true;
        }
        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            bool result = false;
            // Any exception during the comparison is swallowed, leaving result false.
            try
            {
                float diffY = e2.GetY() - e1.GetY();
                float diffX = e2.GetX() - e1.GetX();
                // The axis with more travel decides the direction; e.g. dx 150, dy -40 at 300 px/s
                // horizontally is a right swipe, while dx -80 falls short of the 100 threshold and
                // gives no swipe and false.
                if (System.Math.Abs(diffX) > System.Math.Abs(diffY))
                {
                    if (System.Math.Abs(diffX) > SWIPE_THRESHOLD && System.Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        if (diffX > 0)
                        {
                            onSwipeRight();
                        }
                        else
                        {
                            onSwipeLeft();
                        }
                        result = true;
                    }
                }
                else if (System.Math.Abs(diffY) > SWIPE_THRESHOLD && System.Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                {
                    if (diffY > 0)
                    {
                        onSwipeBottom();
                    }
                    else
                    {
                        onSwipeTop();
                    }
                    result = true;
                }
            }
            catch (System.Exception)
            {
            }
            return result;
        }
        public void onSwipeRight()
        {

        }
        public void onSwipeLeft()
        {

        }
        public void onSwipeTop()
        {
        }
        public void onSwipeBottom()
        {
            // Requests a 200:110 window, about 1.82 units wide per unit of height, before the
            // parameters are built and handed to EnterPictureInPictureMode.
            Android.Util.Rational aspectRatio = new Android.Util.Rational(200, 110);
            pictureInPictureMode.SetAspectRatio(aspectRatio).Build();
            context.EnterPictureInPictureMode(pictureInPictureMode.Build());
        }
        public override bool OnSingleTapUp(MotionEvent e)
        {

            // Toggles only between Gone and Visible; an Invisible or null view is left as it is,
            // and every path returns false.
            if (mediaController != null && mediaController.Visibility == ViewStates.Gone)
            {
                mediaController.Visibility = ViewStates.Visible;
                return false;
            }
            else if (mediaController != null && mediaController.Visibility == ViewStates.Visible)
            {
                mediaController.Visibility = ViewStates.Gone;
                return false;
            }
            else
            {
                return false;
            }

        }
    }
}
