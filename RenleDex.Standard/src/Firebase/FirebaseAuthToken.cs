/*
 * Keeps a Firebase token and refresh token with a lifetime in seconds, timed from when the object
 * is made.
 */
using System;

namespace RenleDex.Standard.Firebase
{
    public class FirebaseAuthToken
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public DateTime Created { get; set; }
        public int ExpiresIn { get; set; }
        public FirebaseAuthToken()
        {
            Created = DateTime.Now;
        }
        
        public bool IsExpired()
        {
            // Counts the token as expired ten seconds early: with ExpiresIn 3600 it turns true
            // 3590 seconds after Created.
            return DateTime.Now > Created.AddSeconds(ExpiresIn - 10);
        }

    }
}
