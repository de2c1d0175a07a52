namespace RenleDex.Standard.HelperClasses
{
    public struct FontAwesomeHelper
    {
        public const string bar_chart = "\uF080";
        public const string info = "\uF129";
        public const string comments_o = "\uF0E6";
        public const string list_ol = "\uF0CB";
        public const string check = "\uF00C";
        public const string sort_amount_desc = "\uF161";
        public const string sliders = "\uF1DE";
        public const string folder_open = "\uF07C";
        public const string check_circle_o = "\uF05D";
        public const string check_circle = "\uF058";
        public const string times_circle_o = "\uF05C";
        public const string angle_right = "\uF105";
        public const string angle_left = "\uF104";
        public const string bars = "\uF0C9";
        public const string dot_circle_o = "\uF192";
        public const string circle_o = "\uF10C";
        public const string square_o = "\uF096";
        public const string check_square = "\uF14A";
        public const string times = "\uF00D";
        public const string times_circle = "\uF057";
        /// <summary>
        /// The leading underscore is needed because lock is a C# keyword and cannot be a plain
        /// identifier.
        /// </summary>
        public const string _lock = "\uF023";
        public const string angle_down = "\uF107";
        public const string user_circle = "\uF2BD";
        public const string bell = "\uF0F3";
        public const string fa_sign_out = "\uF08B";
        /// <summary>
        /// The same character as angle_right above, so the two constants are interchangeable.
        /// </summary>
        public const string fa_angle_right = "\uF105";
        public const string ban = "\uF05E";
        public const string unlock_alt = "\uF13E";
        public const string calendar = "\uF073";
        public const string info_circle = "\uF05A";
        public const string share_square_o = "\uF045";
        public const string play_circle = "\uF144";
        public const string clock_o = "\uF017";
        public const string filter = "\uF0B0";
        public const string globe = "\uF0AC";
        public const string chevron_down = "\uF078";
        public const string angle_up = "\uF106";
        public const string bookmark = "\uF02E";
        public const string bookmark_o = "\uF097";
        public const string star_icon = "\uF006";
        public const string addcalendaricon = "\uF271";
        public const string comments = "\uF086";
        public const string circle = "\uF111";
        public const string desktop = "\uF108";
        public const string pause= "\uF04C";
        public const string smile_o = "\uF118";
        public const string star = "\uF005";
        public const string pencil_square_o = "\uF044";
        public const string plus = "\uF067";
        public const string linkedin_square = "\uF08C";
        public const string Attach = "\uF03E";
        public const string Post = "\uF040";
        public const string comment = "\uF075";
        public const string ellipsis = "\uF141";
        public const string like = "\uF164";
        public const string unlike = "\uF087";
        public const string paper_plane = "\uF1D8";
        public const string rotate_right = "\uF01E";
    }
}
