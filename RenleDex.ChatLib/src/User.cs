/*
 * Carries only a username string, with no other state or behavior.
 */
namespace RenleDex.ChatLib
{
    public class User
    {
        public string Username { get; set; }
    }
}
