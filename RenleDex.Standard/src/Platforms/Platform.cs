/*
 * Host platforms numbered from 1, so a default 0 matches neither member.
 */
namespace RenleDex.Standard.Platforms
{
    public enum Platform
    {
        XAMARIN = 1,
        BLAZOR = 2
    }
}
