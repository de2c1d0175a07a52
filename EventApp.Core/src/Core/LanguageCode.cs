/*
 * Two-letter language codes held as string constants: English, Danish and French.
 */
namespace EventApp.Core
{
    public struct LanguageCode
    {
        public const string English = "en";
        public const string Danish = "da";
        public const string French = "fr";
    }
}
