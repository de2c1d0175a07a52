// Stand-in for MAUI's embedding (Microsoft.Maui.IMauiContext, MauiContext, Controls.WebView,
// EmbeddedExtensions.ToPlatformEmbedded) and the third-party hybrid web view (HybridWebView.HybridWebView,
// NuGet EJL.MauiHybridWebView). The page it hosts (the chat's web front end) is not in the tree: the native view
// shows which page it hosts and the calls the app made into the page; the device plays the page by calling the
// .NET methods of the JS-invoke target as the page's script would (CallFromPage), printing what they return.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Newtonsoft.Json;

namespace Microsoft.Maui
{
    public interface IMauiContext
    {
        Context Context { get; }
    }

    public class MauiContext : IMauiContext
    {
        public MauiContext(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
    }
}

namespace Microsoft.Maui.Controls
{
    public class Element
    {
    }

    public class View : Element
    {
    }

    public class WebView : View
    {
    }

    public static class EmbeddedExtensions
    {
        /// <summary>The native view of a MAUI view (only the hybrid web view is embedded here).</summary>
        public static Android.Views.View ToPlatformEmbedded(this Element view, IMauiContext context)
            => new global::HybridWebView.HybridPlatformView(context.Context, (global::HybridWebView.HybridWebView)view);
    }
}

namespace HybridWebView
{
    public class HybridWebView : Microsoft.Maui.Controls.WebView
    {
        public string HybridAssetRoot { get; set; }
        public string MainFile { get; set; }
        public object JSInvokeTarget { get; set; }

        /// <summary>The calls the app made into the page's script, newest last.</summary>
        public List<string> JsCalls { get; } = new List<string>();

        internal HybridPlatformView Platform;

        /// <summary>Calls a function of the page's script; the page is not here, so the call is shown and answers nothing.</summary>
        public Task<string> InvokeJsMethodAsync(string methodName, params object[] paramValues)
        {
            JsCalls.Add(methodName + "(" + string.Join(", ", paramValues.Select(JsonConvert.SerializeObject)) + ")");
            Platform?.Refresh();
            return Task.FromResult<string>(null);
        }

        /// <summary>
        /// What the page's script does through the bridge: calls a public method of the JS-invoke target with
        /// arguments given as JSON, and returns its result as the bridge hands it to the page (JSON).
        /// </summary>
        public string CallFromPage(string methodName, string[] jsonArgs)
        {
            var target = JSInvokeTarget ?? throw new InvalidOperationException("the page has no JS-invoke target");
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == jsonArgs.Length)
                ?? throw new InvalidOperationException($"the app has no method {methodName} with {jsonArgs.Length} arguments for the page");
            var args = method.GetParameters().Select((p, i) => JsonConvert.DeserializeObject(jsonArgs[i], p.ParameterType)).ToArray();
            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            if (result is Task task)
            {
                task.GetAwaiter().GetResult();
                result = task.GetType().GetProperty("Result")?.GetValue(task);
            }
            return method.ReturnType == typeof(void) ? "(done)" : result is string s ? s ?? "null" : JsonConvert.SerializeObject(result);
        }
    }

    /// <summary>The native view of a hybrid web view: a web view that shows the page it hosts and the app's calls into it.</summary>
    public class HybridPlatformView : Android.Webkit.WebView
    {
        public HybridPlatformView(Context context, HybridWebView view) : base(context)
        {
            View = view;
            view.Platform = this;
            Refresh();
        }

        public HybridWebView View { get; }

        internal void Refresh()
        {
            string page = View.HybridAssetRoot + "/" + View.MainFile;
            string calls = View.JsCalls.Count == 0 ? "" : " | the app called the page: " + string.Join(", ", View.JsCalls);
            LoadDataWithBaseURL("app://" + page, "the chat's web page " + page + " (its script is not in the tree)" + calls, "text/plain", "utf-8", null);
        }
    }
}
