/*
 * Two chat view holder kinds, Message and Date.
 */
namespace Ixvovik.Android.Adapter;

enum ChatViewHolderType
{
	Message,
	Date
}
