namespace EventApp.Models
{
    /// <summary>
    /// A social-media feed as the social-media screen lists it: its name, kind (RSS, Facebook,
    /// Twitter ...) and source.
    /// </summary>
    public class SocialMediaBaseClass
    {
        public int FeedId { get; set; }
        public string SocialMediaTitle { get; set; }
        public string SocialMediaFeedType { get; set; }
        public string SocialMediaSource { get; set; }
    }
}
