// Stand-in for MAUI's MessagingCenter (Microsoft.Maui.Controls): the served package's net10.0 build
// throws NotImplementedInReferenceAssemblyException. Messages go to the callbacks subscribed for the
// sender type and message name, in the order of subscription.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Maui.Controls
{
    public static class MessagingCenter
    {
        private static readonly List<(object Subscriber, string Message, Type Sender, Action<object> Callback)> subscriptions = new List<(object, string, Type, Action<object>)>();

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            List<Action<object>> callbacks;
            lock (subscriptions)
            {
                callbacks = subscriptions.Where(s => s.Message == message && s.Sender == typeof(TSender)).Select(s => s.Callback).ToList();
            }
            foreach (var callback in callbacks)
            {
                callback(sender);
            }
        }

        /// <summary>
        /// Unlike MAUI, which throws ArgumentNullException for a null subscriber or callback and
        /// holds subscribers only weakly, this stub checks neither and keeps each subscriber
        /// strongly until Unsubscribe.
        /// </summary>
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            lock (subscriptions)
            {
                subscriptions.Add((subscriber, message, typeof(TSender), o =>
                {
                    if (source == null || ReferenceEquals(source, o))
                    {
                        callback((TSender)o);
                    }
                }));
            }
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == typeof(TSender));
            }
        }
    }
}
