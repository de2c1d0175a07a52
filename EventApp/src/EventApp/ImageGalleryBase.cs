/*
 * Holds a gallery image's thumbnail URL, full-size URL and title.
 */
namespace EventApp
{
    public class ImageGalleryBase
    {
        public string ThumbUrl { get; set; }
        public string OriginalUrl { get; set; }
        public string ImageTitle { get; set; }
    }
}
