/// <summary>
/// Two chat message view blocking states: block and unblock.
/// </summary>
enum ChatMessageViewBlockStatus
{
  block,
  unblock
}
