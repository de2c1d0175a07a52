using System;
using System.Net.Http;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.Api
{
    /// <summary>
    /// Uploads queued usage data to the analytics endpoint of the event hub.
    /// </summary>
    public class UsageDataAPI : BaseAPIClient
    {
        static UsageDataAPI Instance;

        public static UsageDataAPI GetInstance(DBManagerParams dBManagerParams)
        {
            Instance = new UsageDataAPI(dBManagerParams);
            return Instance;
        }

        private UsageDataAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            AppCode = mParams.AppCode;
            EventHubBaseurl = mParams.EventHubBaseUrl;
            platform = mParams.Platform;
        }

        /// <summary>
        /// Posts one batch as a JSON list with a Basic authorization header. A failure status
        /// throws, so the caller keeps the batch queued.
        /// </summary>
        public async Task PostAnalyticsUsageData(UsageDataContainer container, string authToken)
        {
            await MakeRequestWithAuthToken<object>(EventHubBaseurl + "/analytics/reportUsageData", HttpMethod.Post.ToString(), System.Web.HttpUtility.UrlDecode(authToken), container.UsageData);
        }
    }
}
