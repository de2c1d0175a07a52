/*
 * Looks up translated text by key and returns it as a string.
 */
namespace EventApp.Core.Interfaces
{
    public interface ITranslationManager
    {
        string GetText(string key);
    }
}
