/*
 * Reports advertisement clicks to the backend's analytics endpoint through the inherited form-post
 * helper. GetInstance builds a new client on every call and copies the base URL, runtime, database
 * client and app code from the parameters.
 */
namespace RenleDex.Standard.Api
{
    using RenleDex.Standard.DB;
    using RenleDex.Standard.Model;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class AnalyticalAdvertisementClient : BaseAPIClient
    {
        private static AnalyticalAdvertisementClient Instance = null;
        public static AnalyticalAdvertisementClient GetInstance(DBManagerParams mParams)
        {
            Instance = new AnalyticalAdvertisementClient(mParams);
            return Instance;
        }

        private AnalyticalAdvertisementClient(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }
        /// <summary>
        /// Sends auth and the ad id as form fields. On failure it logs only the exception message
        /// and returns the empty ResponseModel created first, not null.
        /// </summary>
        public async Task<ResponseModel> ReportAdvertisementClick(string authToken, string AdvtId)
        {
            ResponseModel respModel = new ResponseModel();
            try
            {
                var postParams = new Dictionary<string, string> { { "auth", authToken }, { "id", AdvtId } };

                respModel = await MakeRequest<ResponseModel>(BaseUrl + $"/Analytics/ReportAdvertisementClick", "POST", postParams);
            }
            catch(Exception exp)
            {
                Console.WriteLine("Exception in AnalyticalAdvertisementClient API, ReportAdvertisementClick: "+ exp.Message);
            }
            return respModel;
        }
    }
}
