/*
 * Loads Open Sans and Font Awesome typefaces from the app's assets on first request and caches
 * each in a static field. After the first load, every later call returns the cached instance
 * whatever Context is passed.
 */
using Android.Content;
using Android.Graphics;

namespace EventApp
{
    public static class FontFactory
    {
        static Typeface t1;

        static Typeface t2;

        static Typeface t3;

        static Typeface t4;

        static Typeface t5;

        static Typeface t6;

        static Typeface t7;
        static Typeface t8;

        static Typeface t9;

        /// <summary>
        /// The null check makes the asset load happen on the first call only; each getter owns
        /// exactly one field.
        /// </summary>
        public static Typeface GetFontMedium(Context c)
        {
            if (t1 == null)
                t1 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Medium.ttf");
            return t1;
        }

        public static Typeface GetFontSemiBold(Context c)
        {
            if (t2 == null)
                t2 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Semibold.ttf");
            return t2;
        }

        public static Typeface GetFontBold(Context c)
        {
            if (t3 == null)
                t3 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Bold.ttf");
            return t3;
        }

        public static Typeface GetFontRegular(Context c)
        {
            if (t4 == null)
                t4 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Regular.ttf");
            return t4;
        }

        public static Typeface GetFontLight(Context c)
        {
            if (t5 == null)
                t5 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Light.ttf");
            return t5;
        }

        /// <summary>
        /// Icon glyph strings such as the constants below render as icons only in a Font Awesome
        /// typeface like this one.
        /// </summary>
        public static Typeface GetFontAwesome(Context c)
        {
            if (t7 == null)
                t7 = Typeface.CreateFromAsset(c.Assets, "FontAwesome.otf");
            return t7;
        }
        public static Typeface GetFontAwesomeFive(Context c)
        {
            if (t8 == null)
                t8 = Typeface.CreateFromAsset(c.Assets, "FontAwesome5.otf");
            return t8;
        }

        /// <summary>
        /// Font Awesome's chevron-left glyph, for a back button in the Font Awesome typeface.
        /// </summary>
        public const string ChevronLeft = "\uf053";

        /// <summary>
        /// Font Awesome's search (magnifier) glyph.
        /// </summary>
        public const string SearchIcon = "\uf002";
    }
}
