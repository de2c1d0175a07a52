/*
 * A success flag with a message.
 */
namespace EventApp.Core.Model
{
    public class UserResultModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }

    }
}
