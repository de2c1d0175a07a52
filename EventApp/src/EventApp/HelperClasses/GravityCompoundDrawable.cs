/*
 * Wraps another drawable, reports its size and opacity, and draws it shifted upward so that a
 * child the host would center vertically lands at the top of the canvas.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace EventApp.HelperClasses
{
    class GravityCompoundDrawable : Drawable
    {

        private Drawable mDrawable;
        public GravityCompoundDrawable(Drawable drawable)
        {
            mDrawable = drawable;
        }
        public override int Opacity
        {
            get
            {
                return mDrawable.Opacity;
            }
        }

        public override void SetAlpha(int alpha)
        {

        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {

        }

        public override int IntrinsicWidth
        {
            get
            {
                return mDrawable.IntrinsicWidth;
            }
        }


        public override int IntrinsicHeight
        {
            get
            {
                 return mDrawable.IntrinsicHeight;
            }
        }

        public override void Draw(Canvas canvas)
        {
            // The shift is -(H/2 - h/2): a canvas height of 120 and a child height of 40 give a
            // translate of -40, the gap above a centered child 40 high.
            int height = canvas.Height / 2;
            int halfOfChildHeight = mDrawable.IntrinsicHeight / 2;
            // Save and Restore keep the translation from leaking into later drawing.
            canvas.Save();
            canvas.Translate(0, -height + halfOfChildHeight);
            mDrawable.Draw(canvas);
            canvas.Restore();
        }
    }
}
