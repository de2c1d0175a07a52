/*
 * Response to a user-hash check: a success flag plus the user's id, session identifier and whether
 * the hash was valid.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model.Participants
{
    public class VerifyUserHashResponse
    {
        public bool Success { get; set; }
        public UserDetails UserDetails { get; set; }
    }
    public class UserDetails
    {

        public string UserId { get; set; }
        public string SessionIdentifier { get; set; }
        public bool IsValidHash { get; set; }

    }
}
