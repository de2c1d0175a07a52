/*
 * Builds an API client from DBManagerParams by copying its JS runtime, base URL and app code and
 * creating a database client, and shows browser confirm dialogs through JS interop.
 */
using Microsoft.JSInterop;
using RenleDex.Standard.DB;
using System.Text.Json;

namespace RenleDex.Standard.Api
{
    public class RenleDexAPIClient : BaseAPIClient
    {

        private static RenleDexAPIClient Instance;
        /// <summary>
        /// Each call builds a new client from the given params and replaces the stored instance.
        /// </summary>
        public static RenleDexAPIClient GetInstance(DBManagerParams mParams)
        {
            Instance = new RenleDexAPIClient(mParams);
            return Instance;
        }

        private RenleDexAPIClient(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        public void ForceAlert(string message, IJSRuntime JsRuntime = null) {
            runtime.InvokeAsync<string>("confirm", message);
        }
    }
}
