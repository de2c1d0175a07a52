namespace Ixvovik.Chat
{
    /// <summary>
    /// How a chat is opened; a profile's chat button opens a direct message as its sender.
    /// </summary>
    public class ChatEnum
    {
        public enum ChatType : sbyte
        {
            DMSender,
        }
    }
}
