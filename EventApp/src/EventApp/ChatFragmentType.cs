/*
 * Two chat fragment kinds: a participant list and a chat list.
 */
using Android.Graphics;

namespace EventApp;

internal enum ChatFragmentType
{
    ParticipantList,
    ChatList,
}
