// Stand-in for the FirebaseDatabase.net client (not served): the query chain, its REST url and
// the one-off read. The REST api returns an unordered object, so order and limits are applied here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Database.Streaming;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database.Query
{
    /// <summary>
    /// Builds each query as a path plus parameters in chain order, turns them into a REST url, and
    /// reads the node with one GET. The FirebaseDatabase.net client hands back the children in the
    /// order the answer's JSON lists them. OnceAsync here instead sorts them by the orderBy
    /// parameter: by key, by value or by a child value, with ties broken by key. It then cuts them
    /// with limitToFirst and limitToLast. startAt and endAt are only sent in the url and never
    /// applied to the answer here.
    /// </summary>
    public abstract class FirebaseQuery
    {
        protected FirebaseQuery(FirebaseClient client, string path, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            Client = client;
            Path = path;
            Parameters = parameters.ToList();
        }

        public FirebaseClient Client { get; }
        internal string Path { get; }
        // In chain order, values already in Firebase's JSON form.
        internal IReadOnlyList<KeyValuePair<string, string>> Parameters { get; }

        /// <summary>
        /// GETs the node and returns its children, ordered as the query asks.
        /// </summary>
        public async Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>(TimeSpan? timeout = null)
        {
            using (var cts = new CancellationTokenSource(timeout ?? TimeSpan.FromSeconds(100)))
            using (var response = await FirebaseClient.Http.GetAsync(await BuildUrlAsync(true).ConfigureAwait(false), cts.Token).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new FirebaseException(await BuildUrlAsync(false).ConfigureAwait(false), body, response.StatusCode);
                }
                return Arrange(Children(Parse(body))).Select(c => new FirebaseObject<T>(c.Key, c.Value.ToObject<T>())).ToList();
            }
        }

        /// <summary>
        /// Streams the node (see FirebaseObservable). elementRoot is not used.
        /// </summary>
        public IObservable<FirebaseEvent<T>> AsObservable<T>(EventHandler<ContinueExceptionEventArgs<FirebaseException>> exceptionHandler = null, string elementRoot = "")
            => new FirebaseObservable<T>(this, exceptionHandler);

        internal async Task<string> BuildUrlAsync(bool withAuth)
        {
            var url = Client.BaseUrl + "/" + string.Join("/", Path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.EscapeDataString)) + ".json";
            var parameters = Parameters.ToList();
            if (withAuth && Client.Options.AuthTokenAsyncFactory != null)
            {
                // Run off the caller's context: callers block on .Result, and the factory may await.
                parameters.Add(new KeyValuePair<string, string>("auth", await Task.Run(Client.Options.AuthTokenAsyncFactory).ConfigureAwait(false)));
            }
            return parameters.Count == 0 ? url : url + "?" + string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }

        internal static JToken Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            // Dates stay strings, as Firebase stores and compares them.
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        /// <summary>
        /// An object's properties, or an array's non-null items keyed by index; nothing otherwise.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, JToken>> Children(JToken node)
        {
            if (node is JArray array)
            {
                return array.Select((v, i) => new KeyValuePair<string, JToken>(i.ToString(CultureInfo.InvariantCulture), v)).Where(c => c.Value.Type != JTokenType.Null);
            }
            return (node as JObject)?.Properties().Select(p => new KeyValuePair<string, JToken>(p.Name, p.Value)) ?? Enumerable.Empty<KeyValuePair<string, JToken>>();
        }

        /// <summary>
        /// Orders children by key, value or a child value as Firebase does, then applies the limits.
        /// </summary>
        internal List<KeyValuePair<string, JToken>> Arrange(IEnumerable<KeyValuePair<string, JToken>> children)
        {
            var orderBy = (string)Parse(Value("orderBy")) ?? "$key";
            var list = children.ToList();
            list.Sort((a, b) =>
            {
                var byValue = orderBy == "$key" ? 0 : CompareValues(Sortable(a.Value, orderBy), Sortable(b.Value, orderBy));
                return byValue != 0 ? byValue : CompareKeys(a.Key, b.Key);
            });
            if (Value("limitToFirst") is string first)
            {
                list = list.Take(int.Parse(first, CultureInfo.InvariantCulture)).ToList();
            }
            if (Value("limitToLast") is string last)
            {
                list = list.Skip(Math.Max(0, list.Count - int.Parse(last, CultureInfo.InvariantCulture))).ToList();
            }
            return list;
        }

        string Value(string name) => Parameters.Where(p => p.Key == name).Select(p => p.Value).LastOrDefault();

        static JToken Sortable(JToken value, string orderBy)
            => orderBy == "$value" ? value : (value as JObject)?.SelectToken(string.Join(".", orderBy.Split('/')));

        // Firebase's order of values: null, false, true, numbers, strings, objects.
        static int Rank(JToken v) => v == null || v.Type == JTokenType.Null ? 0 : v.Type == JTokenType.Boolean ? ((bool)v ? 2 : 1)
            : v.Type == JTokenType.Integer || v.Type == JTokenType.Float ? 3 : v.Type == JTokenType.String ? 4 : 5;

        static int CompareValues(JToken a, JToken b)
        {
            var rank = Rank(a).CompareTo(Rank(b));
            return rank != 0 ? rank : Rank(a) == 3 ? ((double)a).CompareTo((double)b) : Rank(a) == 4 ? string.CompareOrdinal((string)a, (string)b) : 0;
        }

        // Keys that parse as 32-bit integers come first, numerically; then the rest as strings.
        static int CompareKeys(string a, string b)
        {
            var aIsInt = int.TryParse(a, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var x);
            var bIsInt = int.TryParse(b, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var y);
            return aIsInt && bIsInt ? x.CompareTo(y) : aIsInt != bIsInt ? (aIsInt ? -1 : 1) : string.CompareOrdinal(a, b);
        }
    }

    public class ChildQuery : FirebaseQuery
    {
        internal ChildQuery(FirebaseClient client, string path) : base(client, path, new KeyValuePair<string, string>[0]) { }
    }

    public abstract class ParameterQuery : FirebaseQuery
    {
        protected ParameterQuery(FirebaseQuery parent, string name, string value)
            : base(parent.Client, parent.Path, parent.Parameters.Append(new KeyValuePair<string, string>(name, value))) { }
    }

    public class OrderQuery : ParameterQuery
    {
        internal OrderQuery(ChildQuery parent, string orderBy) : base(parent, "orderBy", JsonConvert.ToString(orderBy)) { }
    }

    public class FilterQuery : ParameterQuery
    {
        internal FilterQuery(ParameterQuery parent, string name, string value) : base(parent, name, value) { }
    }

    public static class QueryExtensions
    {
        public static ChildQuery Child(this ChildQuery node, string path) => new ChildQuery(node.Client, node.Path + "/" + path.Trim('/'));
        public static OrderQuery OrderByKey(this ChildQuery child) => new OrderQuery(child, "$key");
        public static OrderQuery OrderBy(this ChildQuery child, string propertyName) => new OrderQuery(child, propertyName);
        public static FilterQuery StartAt(this ParameterQuery child, string value) => new FilterQuery(child, "startAt", JsonConvert.ToString(value));
        public static FilterQuery EndAt(this ParameterQuery child, string value) => new FilterQuery(child, "endAt", JsonConvert.ToString(value));
        public static FilterQuery LimitToFirst(this ParameterQuery child, int count) => new FilterQuery(child, "limitToFirst", count.ToString(CultureInfo.InvariantCulture));
        public static FilterQuery LimitToLast(this ParameterQuery child, int count) => new FilterQuery(child, "limitToLast", count.ToString(CultureInfo.InvariantCulture));
    }
}
