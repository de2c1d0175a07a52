/*
 * Trailing label for cut-off text: show more, show less, or none, stored in one byte.
 */
namespace EventApp.Core.HelperClasses
{
    public enum TrailingContent : byte
    {
        ShowMore = 0x00,
        ShowLess = 0x01,
        None = 0x02
    }
}
