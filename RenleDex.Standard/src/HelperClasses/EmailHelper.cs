/*
 * Accepts an address only if the whole string matches: a dot-separated local part, @, then labels
 * that start and end with a letter or digit, case-insensitively.
 */
using System.Text.RegularExpressions;

namespace RenleDex.Standard.HelperClasses
{
    public class EmailHelper
    {
        public static bool IsEmailValid(string email)
        {
            return Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
        }
    }
}
