// Stand-in for the FirebaseDatabase.net client (not served): the streamed events, read over
// Firebase's REST event stream (Accept: text/event-stream; put, patch, keep-alive, cancel,
// auth_revoked).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Database.Query;
using Newtonsoft.Json.Linq;

namespace Firebase.Database.Streaming
{
    public class FirebaseEvent<T> : FirebaseObject<T>
    {
        /// <summary>
        /// Unlike FirebaseDatabase.net, whose FirebaseEvent also carries an EventType
        /// (InsertOrUpdate or Delete) and an EventSource, an event in this stub holds only the key
        /// and the object, so a consumer cannot tell what kind of change it was or where it came
        /// from.
        /// </summary>
        public FirebaseEvent(string key, T obj) : base(key, obj) { }
    }

    /// <summary>
    /// Each subscription opens its own stream on a background task and keeps a copy of the node,
    /// raising a child when it is new or changed (removals are not raised). After auth_revoked, a
    /// closed connection or a network error it reconnects with a fresh token; an HTTP error or
    /// cancel ends it unless the exception handler says to continue. Disposing stops it.
    /// </summary>
    internal sealed class FirebaseObservable<T> : IObservable<FirebaseEvent<T>>
    {
        readonly FirebaseQuery query;
        readonly EventHandler<ContinueExceptionEventArgs<FirebaseException>> exceptionHandler;

        public FirebaseObservable(FirebaseQuery query, EventHandler<ContinueExceptionEventArgs<FirebaseException>> exceptionHandler)
        {
            this.query = query;
            this.exceptionHandler = exceptionHandler;
        }

        public IDisposable Subscribe(IObserver<FirebaseEvent<T>> observer)
        {
            var subscription = new Subscription();
            Task.Run(() => RunAsync(observer, subscription.Cancellation.Token));
            return subscription;
        }

        async Task RunAsync(IObserver<FirebaseEvent<T>> observer, CancellationToken cancel)
        {
            var cache = new JObject();
            while (!cancel.IsCancellationRequested)
            {
                try
                {
                    await ReadStreamAsync(observer, cache, cancel).ConfigureAwait(false);
                    await Task.Delay(TimeSpan.FromSeconds(1), cancel).ConfigureAwait(false);
                }
                catch (Exception) when (cancel.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception ex)
                {
                    var error = ex as FirebaseException ?? new FirebaseException(await query.BuildUrlAsync(false).ConfigureAwait(false), null, 0, ex);
                    var args = new ContinueExceptionEventArgs<FirebaseException>(error, error.StatusCode == 0);
                    exceptionHandler?.Invoke(this, args);
                    if (!args.IgnoreAndContinue)
                    {
                        try { observer.OnError(error); } catch (Exception) { }
                        return;
                    }
                    await Task.Delay(TimeSpan.FromSeconds(2)).ConfigureAwait(false);
                }
            }
        }

        async Task ReadStreamAsync(IObserver<FirebaseEvent<T>> observer, JObject cache, CancellationToken cancel)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, await query.BuildUrlAsync(true).ConfigureAwait(false));
            request.Headers.Accept.ParseAdd("text/event-stream");
            using (var response = await FirebaseClient.Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new FirebaseException(await query.BuildUrlAsync(false).ConfigureAwait(false), await response.Content.ReadAsStringAsync().ConfigureAwait(false), response.StatusCode);
                }
                using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync(cancel).ConfigureAwait(false)))
                {
                    string eventName = null, line;
                    var data = new StringBuilder();
                    while ((line = await reader.ReadLineAsync(cancel).ConfigureAwait(false)) != null)
                    {
                        if (line.StartsWith("event:"))
                        {
                            eventName = line.Substring(6).Trim();
                        }
                        else if (line.StartsWith("data:"))
                        {
                            data.Append(data.Length == 0 ? "" : "\n").Append(line.Substring(5).TrimStart());
                        }
                        else if (line.Length == 0 && eventName != null)
                        {
                            if (eventName == "put" || eventName == "patch")
                            {
                                Apply(observer, cache, eventName == "patch", (JObject)FirebaseQuery.Parse(data.ToString()));
                            }
                            else if (eventName == "cancel")
                            {
                                throw new FirebaseException(await query.BuildUrlAsync(false).ConfigureAwait(false), data.ToString(), HttpStatusCode.Forbidden);
                            }
                            else if (eventName == "auth_revoked")
                            {
                                return;
                            }
                            eventName = null;
                            data.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes {"path", "data"} into the cached node and raises the top-level children it changed.
        /// </summary>
        void Apply(IObserver<FirebaseEvent<T>> observer, JObject cache, bool patch, JObject message)
        {
            var path = ((string)message["path"] ?? "/").Split('/', StringSplitOptions.RemoveEmptyEntries);
            var data = message["data"];
            var writes = patch && data is JObject fields
                ? fields.Properties().Select(p => new KeyValuePair<string[], JToken>(path.Concat(p.Name.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray(), p.Value)).ToList()
                : path.Length == 0
                    ? FirebaseQuery.Children(data).Select(c => new KeyValuePair<string[], JToken>(new[] { c.Key }, c.Value)).ToList()
                    : new List<KeyValuePair<string[], JToken>> { new KeyValuePair<string[], JToken>(path, data) };
            var before = writes.Select(w => w.Key[0]).Distinct().ToDictionary(k => k, k => cache[k]?.DeepClone());
            if (!patch && path.Length == 0)
            {
                cache.RemoveAll();
            }
            foreach (var write in writes)
            {
                var node = cache;
                foreach (var name in write.Key.Take(write.Key.Length - 1))
                {
                    node = node[name] as JObject ?? (JObject)(node[name] = new JObject());
                }
                if (write.Value == null || write.Value.Type == JTokenType.Null)
                {
                    node.Remove(write.Key.Last());
                }
                else
                {
                    node[write.Key.Last()] = write.Value;
                }
            }
            var changed = before.Keys.Where(k => cache[k] != null && !JToken.DeepEquals(before[k], cache[k]));
            foreach (var child in query.Arrange(changed.Select(k => new KeyValuePair<string, JToken>(k, cache[k]))))
            {
                observer.OnNext(new FirebaseEvent<T>(child.Key, child.Value.ToObject<T>()));
            }
        }

        sealed class Subscription : IDisposable
        {
            public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();

            public void Dispose() => Cancellation.Cancel();
        }
    }
}
