/*
 * Holds Font Awesome glyph code points as strings for labels rendered with that icon font.
 */
namespace EventApp.HelperClasses
{
    public class FontAwesomeCodeHelper
    {
        public FontAwesomeCodeHelper()
        {
        }

        /// <summary>
        /// The fields are public static and not readonly, so any code can reassign them for the
        /// whole app.
        /// </summary>
        public static string ARROWDOWN = "\uF106";
        public static string ARROWUP = "\uF107";
        public static string CLOCK = "\uF017";
        public static string FAVOURITEFILLTAG = "\uF02E";
        public static string FAVOURITEHOLOTAG = "\uF097";
        public static string CALENDAR = "\uF073";
        public static string TICK_ICON = "\uF058";
        public static string SMILE_ICON = "\uF118";
        public static string INFORMATION = "\uF05A";
        public static string REDCROSSICON = "\uF057";
        public static string CROSSICON = "\uF00D";
        public static string REDCHECKICON = "\uF05D";
        public static string STARICON = "\uF006";
        public static string PLAYICON = "\uF144";

        public static string CircularCrossIcon = "\uF05C";
        public static string SolidCircle = "\uF111";
        public static string HollowCircle = "\uF10C";
        /// <summary>
        /// Same code point as TICK_ICON, so both render the same glyph.
        /// </summary>
        public static string CircledTickIcon = "\uF058";
    }
}
