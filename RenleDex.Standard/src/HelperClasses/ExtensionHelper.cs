/*
 * Small extension methods; IsValidString is true only for strings holding some non-whitespace
 * character, so null, "" and "  " all give false.
 */
using System;

namespace RenleDex.Standard.HelperClasses
{
    public static class ExtensionHelper
    {
        public static void PrintWithDetails(this Exception ex)
        {

        }

        public static void Print(this Exception ex, bool innerException = false)
        {
        }

        /// <summary>
        /// Returns true if the string is not null or empty or has whitespaces
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsValidString(this string str)
        {
            return !string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// This Extension method will toggle the boolean variable
        /// </summary>
        /// <param name="value"></param>
        public static void Toggle(this ref bool value)
        {
            // The receiver is passed by ref, so the caller's own variable flips: after
            // flag.Toggle(), a flag that was true is false.
            value = !value;
        }
    }
}
