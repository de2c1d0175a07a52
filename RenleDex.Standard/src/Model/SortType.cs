/*
 * Sort orders: Default, which is 0, or by published date.
 */
namespace RenleDex.Standard.Model
{
  public enum SortType
  {
    Default,
    PublishedDate
  }
}
