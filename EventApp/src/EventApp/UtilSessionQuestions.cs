using Android.App;
using Android.Util;

namespace EventApp
{
    public static partial class Util
    {
        /// <summary>
        /// Density-independent pixels to whole screen pixels, by the screen's density.
        /// </summary>
        public static int ConvertDpToPixel(int dp)
        {
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Application.Context.Resources.DisplayMetrics);
        }
    }
}
