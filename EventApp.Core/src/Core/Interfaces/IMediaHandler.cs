/*
 * Starts a media activity of a given type and returns a string. Also reads a file's bytes by path.
 */
namespace EventApp.Core.Interfaces
{
    public interface IMediaHandler
    {
        Task<string> StartMediaActivity(string type);
        Task<byte[]> GetFileBytes(string path);
    }
}
