/*
 * Three chat connection states: Initialized, Initializing and Failed.
 */
namespace Ixvovik.Android.ServiceLayers.Chat;

enum ChatConnectionStatus
{
	Initialized,
	Initializing,
	Failed
}
