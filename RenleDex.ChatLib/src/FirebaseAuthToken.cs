/*
 * Holds a token and refresh token, stamped with local time when constructed, and judges expiry
 * from that stamp.
 */
using System;

namespace RenleDex.ChatLib
{
    class FirebaseAuthToken
    {
        public FirebaseAuthToken()
        {
            this.Created = DateTime.Now;
        }

        internal string Token { get; set; }
        internal string RefreshToken { get; set; }
        internal DateTime Created { get; set; }
        internal int ExpiresIn { get; set; }
        internal bool IsExpired()
        {
            // Reports expiry 10 seconds early: ExpiresIn 3600 counts as expired after 3590
            // seconds.
            return DateTime.Now > this.Created.AddSeconds(this.ExpiresIn - 10);
        }

    }
}
