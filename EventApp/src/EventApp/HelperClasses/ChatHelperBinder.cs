/*
 * Binder handed to bound clients that exposes the ChatHelperDroid service instance directly.
 */
using Android.OS;

namespace EventApp.HelperClasses
{
    class ChatHelperBinder : Binder
    {
        public ChatHelperDroid Service { get; private set; }

        public ChatHelperBinder(ChatHelperDroid service)
        {
            Service = service;
        }
    }
}
