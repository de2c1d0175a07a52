/*
 * Kinds of feed post: image, image with comment, or comment alone.
 */
namespace EventApp.Core.HelperClasses;

public enum FeedPostType
{
    Image = 0,
    ImageWithComment = 1,
    Comment = 2
}
