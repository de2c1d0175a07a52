/*
 * String helpers for participant data: up to two upper-case initials, Base64 forms of ids, and web
 * links normalised to https.
 */
using System;
using System.Net.Http.Headers;
using System.Text;

namespace RenleDex.Standard.HelperClasses
{
    public class ParticipantsHelper
    {
        /// <summary>
        /// Helper method to get the name initials of a participant 
        /// </summary>
        /// <param name="FirstName">FirstName</param>
        /// <param name="LastName">LastName</param>
        /// <returns>string</returns>
        public static string GetNameInitialsForParticipant(string FirstName, string LastName)
        {
            string initials = "";
            if (!string.IsNullOrEmpty(FirstName))
            {
                string firstNameInitial = FirstName.Substring(0, 1);
                initials += firstNameInitial;
            }

            if (!string.IsNullOrEmpty(LastName))
            {
                string lastNameInitial = LastName.Substring(0, 1);
                initials += lastNameInitial;
            }

            // Each name adds its first character; example: "ada" and "lovelace" give "AL", a
            // missing last name gives just "A", and both missing give an empty string.
            return initials.ToUpper();
        }

        public static string GetSafeId(string id)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(id));
        }

        private static Uri GetUri(string s)
        {
            UriBuilder builder = new UriBuilder(s);
            return builder.Uri;
        }

        public static string GetWebLink(string link)
        {
            if (!link.StartsWith("http://") && !link.StartsWith("https://"))
            {
                link = "https://" + link;
            }

            return Uri.IsWellFormedUriString(link, UriKind.Absolute) ? Convert.ToString(GetUri(link)).Replace("http://", "https://") : link;
        }

        public static string GetSafeEventIdForActivityFeed(string eventId)
        {
            // Same UTF-8 Base64 encoding as GetSafeId, but the interpolation turns a null eventId
            // into an empty string, giving "" instead of an exception.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes($"{eventId}"));
        }

    }

}
