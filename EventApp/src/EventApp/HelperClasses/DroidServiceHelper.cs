/*
 * Starts the chat background work through ChatHelperDroid.EnqueueWork unless a running service
 * appears to be that service.
 */
using Android.App;
using EventApp.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace EventApp.HelperClasses
{
    class DroidServiceHelper : IServiceHelper
    {
        public void StartChatService()
        {
            var runningServices = GetRunningServices();
            // Only the first entry of the running-services list is checked: work is enqueued when
            // the list is empty or that entry's class name lacks ChatHelperDroid.
            if ((runningServices.ToList().Count() == 0 || !runningServices.ToList().ElementAt(0)))
            {
                var intent = new Android.Content.Intent(Android.App.Application.Context, typeof(ChatHelperDroid));
                ChatHelperDroid.EnqueueWork(Android.App.Application.Context, intent);
            }
        }

        IEnumerable<bool> GetRunningServices()
        {
            var manager = (ActivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ActivityService);
            // Yields one flag per running service.
            return from service in manager.GetRunningServices(int.MaxValue) select service.Service.ClassName.ToString().Contains("ChatHelperDroid");
        }
    }
}
