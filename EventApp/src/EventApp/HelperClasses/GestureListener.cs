/*
 * Gesture callback that classifies flings by their dominant axis and reports only downward swipes,
 * through onSwipeDown on the supplied ICustomTouchListener.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using System;
using Android.Graphics;
using Java.IO;
using Java.Net;
using System.Net.Http;

namespace EventApp.HelperClasses
{
    public class GestureListener : GestureDetector.SimpleOnGestureListener
    {
        private PictureInPictureParams.Builder pictureInPictureMode;
        private VideoView vv;
        private Activity context;
        private MediaController mediaController;
        private Activity youTubeFloatingActivity;


        /// <summary>
        /// The thresholds are in pixels and pixels per second, and a fling must exceed both along
        /// its dominant axis.
        /// </summary>
        private static readonly int SWIPE_THRESHOLD = 100;
        private static readonly int SWIPE_VELOCITY_THRESHOLD = 100;



        private ICustomTouchListener mConstraintRoot;
        public GestureListener(Activity youTubeFloatingActivity, PictureInPictureParams.Builder pictureInPictureMode, ICustomTouchListener mConstraintRoot)
        {
            context = youTubeFloatingActivity;
            this.pictureInPictureMode = pictureInPictureMode;
            this.mConstraintRoot = mConstraintRoot;
        }

        /// <summary>
        /// Returning false reports the down event to the detector as unhandled.
        /// </summary>
        public override bool OnDown(MotionEvent e)
        {
            return false;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            bool result = false;
            // Any exception while reading the events is swallowed, and the fling is reported
            // unhandled.
            try
            {
                float diffY = e2.GetY() - e1.GetY();
                float diffX = e2.GetX() - e1.GetX();
                // Example: start y 200, end y 450, x moves 30, velocityY 800; the vertical gap of
                // 250 dominates and passes both thresholds, so onSwipeDown runs.
                if (Math.Abs(diffX) > Math.Abs(diffY))
                {
                    if (Math.Abs(diffX) > SWIPE_THRESHOLD && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        // Horizontal flings are reported handled but trigger nothing.
                        result = true;
                    }
                }
                else if (Math.Abs(diffY) > SWIPE_THRESHOLD && Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                {

                    if (diffY > 0)
                    {
                        if (mConstraintRoot != null)
                        {
                            mConstraintRoot.onSwipeDown();
                        }
                    }
                    // Upward flings are also reported handled without any callback.
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        public override bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }
    }
}
