/*
 * Wraps account and device endpoints on the server: anonymous account creation, email account
 * creation and verification by code or by an external authentication service token, email and
 * username logins, and push-notification registration. Each method builds a form dictionary, posts
 * it through MakeRequest, and returns the deserialized response. On any exception it logs to the
 * console and returns a newly constructed response object, so callers receive default values
 * rather than an exception. Only Login changes shared state, setting AppThemeHelper.AuthToken on a
 * valid login.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Microsoft.JSInterop;
using Newtonsoft.Json;

namespace RenleDex.Standard.Api
{
    public class RegistrationAPI : BaseAPIClient
    {
        #region Singleton Initialization

        /// <summary>
        /// Overwritten by every GetInstance call and not read anywhere in this class.
        /// </summary>
        static RegistrationAPI Instance;

        /// <summary>
        /// Each call builds a new RegistrationAPI, with a new database client from a new
        /// DatabaseFactory, and stores it in Instance.
        /// </summary>
        public static RegistrationAPI GetInstance(DBManagerParams mParams)
        {
            Instance = new RegistrationAPI(mParams);
            return Instance;
        }

        /// <summary>
        /// Copies the runtime, base URL and app code. The database client is created here but not
        /// used by any method in this class.
        /// </summary>
        private RegistrationAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            this.BaseUrl = mParams.BaseUrl;
            this.DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
            this.AppCode = mParams.AppCode;
        }

        #endregion

        /// <summary>
        /// Creates an account from an app id and a first and last name only, with no username or
        /// password from the caller; the response type carries whatever the server generates.
        /// </summary>
        public async Task<AutoCreateUsernamePasswordResponse> RegisteringWithoutUandP(string AppId, string firstname, string lastname)
        {
            AutoCreateUsernamePasswordResponse responseModel = new AutoCreateUsernamePasswordResponse();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    { "appid", AppId},
                    { "FirstName", firstname},
                    { "LastName", lastname}
                };

                responseModel = await MakeRequest<AutoCreateUsernamePasswordResponse>(BaseUrl + "/Client/CreateAccountPhoneAutoUsernameAndPassword", "POST", postParams, false);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in RegistationAPI, RegisteringWithoutUandP: " + ex.Message);
            }
            return responseModel;
        }

        /// <summary>
        /// First and last name default to empty strings and are always sent, so omitting them posts
        /// empty values rather than leaving the keys out.
        /// </summary>
        public async Task<AutoCreateUsernamePasswordResponse> CreateAccountConfirmedEmail(string appId, string email, string phoneId, string firstName ="", string lastName="")
        {
            AutoCreateUsernamePasswordResponse responseModel = new AutoCreateUsernamePasswordResponse();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    { "appid", appId },
                    { "email", email} ,
                    { "phoneId", phoneId},
                    { "FirstName", firstName},
                    { "LastName", lastName}
                };

                responseModel = await MakeRequest<AutoCreateUsernamePasswordResponse>(BaseUrl + "/Client/CreateAccountConfirmedEmail", "POST", postParams, false);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in RegistationAPI, CreateAccountConfirmedEmail: " + ex.Message);
            }
            return responseModel;
        }

        /// <summary>
        /// Sends the same identity fields as CreateAccountConfirmedEmail plus the verification
        /// code. Names default to empty strings and are always posted.
        /// </summary>
        public async Task<VerifyAccountConfirmedEmailResponse> VerifyAccountConfirmedEmail(string appId, string email, string phoneId, string code, string firstName="", string lastName="")
        {
            VerifyAccountConfirmedEmailResponse responseModel = new VerifyAccountConfirmedEmailResponse();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    { "appid", appId },
                    { "email", email} ,
                    { "phoneId", phoneId},
                    { "code", code},
                    { "FirstName", firstName},
                    { "LastName", lastName}
                };

                responseModel = await MakeRequest<VerifyAccountConfirmedEmailResponse>(BaseUrl + "/Client/VerifyAccountConfirmedEmail", "POST", postParams, false);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in RegistationAPI, VerifyAccountConfirmedEmail: " + ex.Message);
            }
            return responseModel;
        }

        /// <summary>
        /// Verifies the email using a token from an external authentication service instead of a
        /// code. The token type defaults to "Bearer" and is posted as the authtokentype field.
        /// </summary>
        public async Task<VerifyAccountConfirmedEmailResponse> VerifyAccountConfirmedEmailByAuthService(string appId, string email, string phoneId, string authenticationservice, string authtoken, string authtokentype = "Bearer")
        {
            VerifyAccountConfirmedEmailResponse responseModel = new VerifyAccountConfirmedEmailResponse();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    { "appid", appId },
                    { "email", email} ,
                    { "phoneId", phoneId},
                    { "authenticationservice", authenticationservice},
                    { "authtoken", authtoken},
                    { "authtokentype", authtokentype}
                };

                responseModel = await MakeRequest<VerifyAccountConfirmedEmailResponse>(BaseUrl + "/Client/VerifyAccountConfirmedEmailByAuthService", "POST", postParams, false);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in RegistationAPI, VerifyAccountConfirmedEmail: " + ex.Message);
            }
            return responseModel;
        }

        /// <summary>
        /// Logs in with email, phone id and password. Unlike Login, it does not store any session
        /// token, so the caller must handle the returned response.
        /// </summary>
        public async Task<LogOnConfirmedEmailResponse> LogOnConfirmedEmail(string appId, string email, string phoneId, string password)
        {
            LogOnConfirmedEmailResponse responseModel = new LogOnConfirmedEmailResponse();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    { "appid", appId },
                    { "email", email} ,
                    { "phoneId", phoneId},
                    { "password", password}
                };

                responseModel = await MakeRequest<LogOnConfirmedEmailResponse>(BaseUrl + "/Client/LogOnConfirmedEmail", "POST", postParams, false);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in RegistationAPI, LogOnConfirmedEmail: " + ex.Message);
            }
            return responseModel;
        }
        /// <summary>
        /// Posts the app id, username and password to MobileAuth/Auth. When the response is Valid,
        /// its SessionIdentifier becomes the shared AppThemeHelper.AuthToken; an invalid or failed
        /// login leaves the previous token in place.
        /// </summary>
        public async Task<LoginResponseModel> Login(string AppId, string username, string password)
        {
            LoginResponseModel responseModel = new LoginResponseModel();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    { "appid", AppId},
                    { "Username", username},
                    { "Password", password}
                };

                responseModel = await MakeRequest<LoginResponseModel>(BaseUrl + "/MobileAuth/Auth", "POST", postParams, false);
                if (responseModel.Valid)
                {
                    AppThemeHelper.AuthToken = responseModel.SessionIdentifier;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in RegistationAPI, Login: " + ex.Message);
            }
            return responseModel;
        }
        /// <summary>
        /// Registers an Android push token: the device token is sent under the "uri" key along with
        /// the auth token.
        /// </summary>
        public async Task<CommonResponseModel> RegisterAndroidFCM(string AuthToken, string deviceToken)
        {
            CommonResponseModel responseModel = new CommonResponseModel();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    { "auth", AuthToken},
                    { "uri", deviceToken}
                };

                responseModel = await MakeRequest<CommonResponseModel>(BaseUrl + "/PushNotification/RegisterAndroidFCM", "POST", postParams, false);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in RegistationAPI, LogOnConfirmedEmail: " + ex.Message);
            }
            return responseModel;
        }
        /// <summary>
        /// Sends the same auth and "uri" payload as RegisterAndroidFCM, but to the RegisterIPhone
        /// endpoint.
        /// </summary>
        public async Task<CommonResponseModel> RegisterDevice(string AuthToken, string deviceToken)
        {
            CommonResponseModel responseModel = new CommonResponseModel();
            try
            {
                Dictionary<string, string> postParams = new Dictionary<string, string>()
                {
                    { "auth", AuthToken},
                    { "uri", deviceToken}
                };

                responseModel = await MakeRequest<CommonResponseModel>(BaseUrl + "/PushNotification/RegisterIPhone", "POST", postParams, false);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in RegistationAPI, LogOnConfirmedEmail: " + ex.Message);
            }
            return responseModel;
        }
    }
}
