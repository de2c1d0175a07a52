/*
 * One-byte values that mix answer filters (all, answered, unanswered) with sort orders.
 */
namespace EventApp.Core.HelperClasses;

public enum FilterSort : byte
{
    All = 0x00,
    Answered = 0x01,
    Unanswered = 0x02,
    Default = 0x03,
    PublishedDate = 0x04,
}
