namespace EventApp.HelperClasses
{
    /// <summary>
    /// Font Awesome glyphs by their icon names; the code points are those of FontAwesomeCodeHelper.
    /// </summary>
    public static class FontAwesomeIcons
    {
        public static string CircleXMark => FontAwesomeCodeHelper.REDCROSSICON;
        public static string Xmark => FontAwesomeCodeHelper.CROSSICON;
        public static string AngleLeft => "\uF104";
    }
}
