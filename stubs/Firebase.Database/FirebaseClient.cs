// Stand-in for the FirebaseDatabase.net client (not served): the client, its options, the
// returned objects and the exception types, speaking Firebase Realtime Database's REST protocol.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Database.Query;

namespace Firebase.Database
{
    /// <summary>
    /// Entry point: every query starts at Child and is sent to {BaseUrl}/{path}.json.
    /// </summary>
    public class FirebaseClient
    {
        // Streams stay open, so the shared client has no timeout of its own; reads pass their own.
        internal static readonly HttpClient Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        public FirebaseClient(string baseUrl, FirebaseOptions options = null)
        {
            BaseUrl = baseUrl.TrimEnd('/');
            Options = options ?? new FirebaseOptions();
        }

        internal string BaseUrl { get; }
        internal FirebaseOptions Options { get; }

        public ChildQuery Child(string resourceName) => new ChildQuery(this, resourceName.Trim('/'));
    }

    public class FirebaseOptions
    {
        /// <summary>
        /// Asked before each request; the token is sent as ?auth=token.
        /// </summary>
        public Func<Task<string>> AuthTokenAsyncFactory { get; set; }
    }

    public class FirebaseObject<T>
    {
        public FirebaseObject(string key, T obj)
        {
            Key = key;
            Object = obj;
        }

        public string Key { get; }
        public T Object { get; }
    }

    /// <summary>
    /// RequestUrl is given without its auth token; StatusCode is 0 when no answer came.
    /// </summary>
    public class FirebaseException : Exception
    {
        public FirebaseException(string requestUrl, string responseData, HttpStatusCode statusCode, Exception innerException = null)
            : base($"Firebase request {requestUrl} failed ({(int)statusCode}): {responseData ?? innerException?.Message}", innerException)
        {
            RequestUrl = requestUrl;
            ResponseData = responseData;
            StatusCode = statusCode;
        }

        public string RequestUrl { get; }
        public string ResponseData { get; }
        public HttpStatusCode StatusCode { get; }
    }

    /// <summary>
    /// A handler sets IgnoreAndContinue to keep (true) or end (false) the stream after the error.
    /// </summary>
    public class ContinueExceptionEventArgs<T> : EventArgs where T : Exception
    {
        public ContinueExceptionEventArgs(T exception, bool ignoreAndContinue)
        {
            Exception = exception;
            IgnoreAndContinue = ignoreAndContinue;
        }

        public T Exception { get; }
        public bool IgnoreAndContinue { get; set; }
    }
}
