namespace EventApp
{
    /// <summary>
    /// Font Awesome glyphs the option rows draw with the Font Awesome typeface.
    /// </summary>
    public static class FontAwsomeIcons
    {
        /// <summary>
        /// A filled circle: the mark of the picked single-choice option.
        /// </summary>
        public const string fa_circle = "\uf111";

        /// <summary>
        /// A check mark: the mark of a picked multiple-choice option.
        /// </summary>
        public const string fa_check = "\uf00c";
    }
}
