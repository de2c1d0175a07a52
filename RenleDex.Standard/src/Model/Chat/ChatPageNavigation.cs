/*
 * Describes where a chat should open, a channel listing or a channel, with the entity, channel
 * hash and push message ids.
 */
namespace RenleDex.Standard.Model.Chat
{
    public struct ChatPageNavigation
    {
        public ChatPageType ChatPageType;
        /// <summary>
        /// Resolves to the ModuleType declared in this namespace, not the HelperClasses one,
        /// because the enclosing namespace is searched first.
        /// </summary>
        public ModuleType EntityType;
        public string EntityId;
        public string ChannelHashId;
        public string PushMessageId;
    }

    public enum ChatPageType
    {
        ChannelListing,
        ChannelDetail,
        // The names the web chat (ChatWebActivity) sends.
        List = ChannelListing,
        Chat = ChannelDetail
    }

    public enum ModuleType
    {
        Participant,
        Push,
        Program,
        Watchlive,
        Topic,
        Chat,
        GroupChat
    }
}
