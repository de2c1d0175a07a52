/*
 * Makes three POST calls for user deep links: it verifies a user hash to obtain an auth token,
 * creates a deep link for the signed-in user, and sends that link to an email address. Each call
 * catches exceptions, logs them to the console and returns a default response instead of throwing.
 */
using System;
using System.Collections.Generic;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Microsoft.JSInterop;
using RenleDex.Standard.HelperClasses;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text.Json;
using RenleDex.Standard.Platforms;
using System.Net.Http;
using RenleDex.Standard.Model.Participants;

namespace RenleDex.Standard.Api
{
    public class DeeplinkAPI : BaseAPIClient
    {
        static DeeplinkAPI Instance;
        /// <summary>
        /// Each call creates a new client and overwrites Instance.
        /// </summary>
        public static DeeplinkAPI GetInstance(DBManagerParams mParams)
        {
            Instance = new DeeplinkAPI(mParams);
            return Instance;
        }
        /// <summary>
        /// Sets only the runtime, base URL, database client and app code; this class does not set
        /// platform.
        /// </summary>
        DeeplinkAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            DBClient = (new DatabaseFactory(mParams)).RenleDexDbClient;
            AppCode = mParams.AppCode;
        }

        /// <summary>
        /// Verify the UserHash to ObtainAuth
        /// </summary>
        /// <param name="userHash"></param>
        /// <returns>Returns the Model with Success flag and AuthToken</returns>
        public async Task<VerifyUserHashResponse> VerifyUserHashAndObtainAuth(string userHash, string appEncodedName)
        {
            // Created up front so that a failed call returns an empty VerifyUserHashResponse
            // rather than null; callers should check its fields instead of testing for null.
            VerifyUserHashResponse respModel = new VerifyUserHashResponse();
            try
            {
                // No auth token is sent, because the user hash and the encoded app name are the
                // credentials for this call.
                Dictionary<string, string> postParams = new Dictionary<string, string>();
                postParams.Add("userHash", userHash);
                postParams.Add("appEncodedName", appEncodedName);

                respModel = await MakeRequest<VerifyUserHashResponse>(BaseUrl + "/Client/VerifyUserHashAndObtainAuth", "POST", postParams, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in DeeplinkAPI, VerifyUserHashAndObtainAuth: " + ex.Message);
            }
            return respModel;
        }

        /// <summary>
        /// Create DeepLink for current User
        /// </summary>
        /// <param name="authToken"></param>
        /// <returns>Returns Success flag</returns>
        public async Task<bool> CreateUserDeepLink(string authToken)
        {
            // If the request throws, the method returns the Success value of a freshly created
            // ResponseModel.
            ResponseModel respModel = new ResponseModel();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>();
                postParams.Add("auth", authToken);
                respModel = await MakeRequest<ResponseModel>(BaseUrl + "/DeepLink/CreateUserDeepLink", "POST", postParams, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in DeeplinkAPI, CreateUserDeepLink: " + ex.Message);
            }
            // Only the Success flag is passed back; any other content of the response is dropped.
            return respModel.Success;
        }

        /// <summary>
        /// Send the Link by Email
        /// </summary>
        /// <param name="authToken">Authtoken of the participant</param>
        /// <param name="email">email of the participant to deliver the deeplink for account migration</param>
        /// <returns>Returns Success flag</returns>
        public async Task<bool> SendLinkToEmail(string authToken, string email)
        {
            // The email is posted exactly as given, with no checks made here; the result is
            // reduced to Success, as in CreateUserDeepLink.
            ResponseModel respModel = new ResponseModel();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>();
                postParams.Add("auth", authToken);
                postParams.Add("email", email);
                respModel = await MakeRequest<ResponseModel>(BaseUrl + "/DeepLink/SendUserDeepLinkEmail", "POST", postParams, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in DeeplinkAPI, SendLinkToEmail: " + ex.Message);
            }
            return respModel.Success;
        }
    }
}
