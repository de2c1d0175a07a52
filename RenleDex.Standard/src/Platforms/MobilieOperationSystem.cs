/*
 * Mobile operating systems, with an Unknown member as the third choice.
 */
namespace RenleDex.Standard.Platforms
{
  public enum MobilieOperationSystem
  {
    Android,
    iOS,
    Unknown
  }
}
