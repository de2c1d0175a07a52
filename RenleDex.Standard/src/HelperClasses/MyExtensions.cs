/*
 * Case-insensitive string-to-enum conversion that returns a default for unknown text.
 */
using System;
using System.Linq;

namespace RenleDex.Standard.HelperClasses
{
    public static class MyExtensions
    {
        /// <summary>
        /// This Extension method converts a string to a enum, returning the default value when the string does not name a member.
        /// </summary>
        /// <typeparam name="T">Enum</typeparam>
        /// <param name="value">string</param>
        /// <param name="defaultValue">defaultValue</param>
        public static T ToEnum<T>(this string value, T defaultValue)
        {
            if (string.IsNullOrEmpty(value)) return defaultValue;

            // Parse is reached only when some member name matches ignoring case, so "red" gives
            // Red while "Purple" or a numeric string like "1" gives defaultValue; T must be an
            // enum type or Enum.GetNames throws.
            return Enum.GetNames(typeof(T)).Any(x => x.ToLower() == value.ToLower())
                         ? (T)Enum.Parse(typeof(T), value, true)
                         : defaultValue;
        }
    }
}
