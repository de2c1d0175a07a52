/*
 * Fetches application-level data from the backend: privacy policy records and acceptance,
 * container app lookup by code or by encoded name, push registration for the web app, and full
 * application information. The two application-information methods also store what they fetch.
 * SyncAppInfoToDB sets the global authentication mode, applies the color profile on Xamarin, and
 * then updates or adds the record in the application store. Methods signal failure in different
 * ways: some return null, some an empty model, and the string-returning ones the text retry. Each
 * catches its own exceptions.
 */
namespace RenleDex.Standard.Api
{
	using RenleDex.Standard.DB;
	using RenleDex.Standard.HelperClasses;
	using RenleDex.Standard.Model;
	using RenleDex.Standard.Platforms;
	using RenleDex.Standard.ViewModels;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Net.Http;
	using System.Net.Http.Headers;
	using System.Threading.Tasks;

	/// <summary>
	/// API calls made for Application Level, from actitvating the app to all other pages and we call this API call to get info about color profile code
	/// </summary>
	public class ApplicationAPI : BaseAPIClient
	{
		private static ApplicationAPI Instance = null;
		/// <summary>
		/// Each call replaces the static Instance with a new client. Unlike the activity feed and
		/// advertisement clients, this one also records the platform, which SyncAppInfoToDB
		/// branches on.
		/// </summary>
		public static ApplicationAPI GetInstance(DBManagerParams mParams)
		{
			Instance = new ApplicationAPI(mParams);
			return Instance;
		}

		private ApplicationAPI(DBManagerParams mParams)
		{
			runtime = mParams.JSRuntime;
			BaseUrl = mParams.BaseUrl;
			DBClient = new DatabaseFactory(mParams).RenleDexDbClient;
			AppCode = mParams.AppCode;
			platform = mParams.Platform;
		}
		/// <summary>
		/// Looks up the current policy by app id; the overload below asks by auth token instead.
		/// Both return null on any failure.
		/// </summary>
		public async Task<CurrentPolicy> GetCurrentPolicy(int appId)
		{
            CurrentPolicy currentPolicy = new CurrentPolicy();
			try
			{
				var postparams = new Dictionary<string, string> { { "appid", appId.ToString() } };
				currentPolicy = await MakeRequest<CurrentPolicy>(BaseUrl + $"/PrivacyPolicy/GetCurrentPolicy", "POST", postparams);

			}
			catch(Exception exp)
			{
                currentPolicy = null;
				Console.WriteLine("Exception in Application API, GetCurrentPolicy: " + exp.Message);
			}
			return currentPolicy;
		}
        public async Task<CurrentPolicy> GetCurrentPolicy(string auth)
        {
            CurrentPolicy currentPolicy = new CurrentPolicy();
            try
            {
                var postparams = new Dictionary<string, string> { { "auth", auth } };
                currentPolicy =  await MakeRequest<CurrentPolicy>(BaseUrl + $"/PrivacyPolicy/GetCurrentPolicy", "POST", postparams);

            }
            catch (Exception exp)
            {
                currentPolicy = null;
                Console.WriteLine("Exception in Application API, GetCurrentPolicy: " + exp.Message);
            }
            return currentPolicy;
        }
        /// <summary>
        /// Returns null on failure, so callers must check the result before using it.
        /// </summary>
        public async Task<PrivatePolicyInformation> GetPrivacyPolicyInformationCombined(string auth)
        {
            PrivatePolicyInformation privatePolicyInformation;
            try
            {
                var postparams = new Dictionary<string, string> { { "auth", auth} };
                privatePolicyInformation = await MakeRequest<PrivatePolicyInformation>(BaseUrl + $"/PrivacyPolicy/GetPrivacyPolicyInformationCombined", "POST", postparams);

            }
            catch (Exception exp)
            {
                privatePolicyInformation = null;
                Console.WriteLine("Exception in Application API, GetPrivacyPolicyInformationCombined: " + exp.Message);
            }
            return privatePolicyInformation;
        }
        /// <summary>
        /// The reply is deserialized as object only to detect failure. A failed request or an empty
        /// body gives retry; otherwise Success is returned, whatever the body holds.
        /// </summary>
        public async Task<string> PostAcceptPolicy(string auth, int id)
        {
            string result;
            try
            {
                var postparams = new Dictionary<string, string> { { "auth", auth}, { "policyId", id.ToString()} };
                await MakeRequest<object>(BaseUrl + $"/PrivacyPolicy/AcceptPolicy", "POST", postparams);
                result = "Success";

            }
            catch (Exception exp)
            {
                result = "retry";
                Console.WriteLine("Exception in Application API, PostAcceptPolicy: " + exp.Message);
            }
            return result;
        }
        /// <summary>
        /// On failure the empty ContainerAppResponseModel is returned, not null.
        /// GetAppByEncodedName below behaves the same way but calls a different endpoint with the
        /// same code field.
        /// </summary>
        public async Task<ContainerAppResponseModel> GetContainerAppByCode(string appCode)
        {
            ContainerAppResponseModel respModel = new ContainerAppResponseModel();
            try
            {
                var postParams = new Dictionary<string, string> { { "code", appCode } };
                respModel = await MakeRequest<ContainerAppResponseModel>(BaseUrl + $"/Client/GetContainerAppByCode", "POST", postParams);
            }
            catch (Exception exp)
            {
                Console.WriteLine("Exception in Application API, GetContainerAppByCode: " + exp.Message);
            }
            return respModel;
        }

        public async Task<ContainerAppResponseModel> GetAppByEncodedName(string appCode)
        {
            ContainerAppResponseModel respModel = new ContainerAppResponseModel();
            try
            {
                var postParams = new Dictionary<string, string> { { "code", appCode } };
                respModel = await MakeRequest<ContainerAppResponseModel>(BaseUrl + $"/Client/GetAppByEncodedName", "POST", postParams);
            }
            catch (Exception exp)
            {
                Console.WriteLine("Exception in Application API, GetAppByEncodedName: " + exp.Message);
            }
            return respModel;
        }
		/// <summary>
		/// Registers the web app's device token for push notifications
		/// </summary>
		/// <param name="AuthToken"></param>
		/// <param name="deviceToken"></param>
		/// <returns></returns>
		public async Task<string> RegisterWebAppForPushDevice(string AuthToken, string deviceToken)
        {
			// The device token goes in the uri field. The reply is deserialized as a string, so it
			// must be a JSON string; any failure yields retry.
			string responseString = string.Empty;
			try
			{
                var postParams = new Dictionary<string, string> { { "auth", AuthToken }, { "uri", deviceToken } };
                responseString =  await MakeRequest<string>(BaseUrl + $"/PushNotification/RegisterWeb", "POST", postParams);
             }
			catch(Exception exp)
			{
                responseString = "retry";
				Console.WriteLine("Exception in Application API, RegisterWebAppForPushDevice: " + exp.Message);
			}
			return responseString;
		}

		/// <summary>
		/// AppCode here is the parameter, which hides the inherited AppCode field, so the caller's
		/// value is what gets stored on the result. Only the encrypted id is sent; the code is
		/// attached after the reply arrives.
		/// </summary>
		public async Task<ApplicationInformation> GetContainerAppInfo(string AppCode, string encryptedAppId)
		{
            ApplicationInformation applicationInfo;
			try
			{
				var postParams = new Dictionary<string, string> { {"appIdEncrypted", encryptedAppId } };
				applicationInfo = await MakeRequest<ApplicationInformation>(BaseUrl + "/Client/GetContainerAppInfo", "POST", postParams);
                // Setting Code on a null reply throws, and so does a failed database sync. In both
                // cases null is returned, even when the fetch itself succeeded.
                applicationInfo.Code = AppCode;
				await SyncAppInfoToDB(applicationInfo,ConstantsHelper.ApplicationStoreName);
			}
			catch (Exception Ex)
			{
                applicationInfo = null;
				Console.WriteLine("Exception in Application API, GetContainerAppInfo: "+ Ex.Message);
			}
			return applicationInfo;
		}

		/// <summary>
		/// Method with appId is used to get container app info for given app id
		/// </summary>
		/// <returns>ApplicationInformation</returns>
		/// <param name="AppId"></param>
		public async Task<ApplicationInformation> GetApplicationInfo(int AppId)
		{
            ApplicationInformation applicationInfo;
			try
			{
				var postParams = new Dictionary<string, string> { { "appId", Convert.ToString(AppId)} };
				applicationInfo =  await MakeRequest<ApplicationInformation>(BaseUrl + "/Client/GetApplicationInfo", "POST", postParams);
				// appid is overwritten with the requested id before syncing, because
				// SyncAppInfoToDB looks up the existing record by appid.
				applicationInfo.appid = Convert.ToInt32(AppId);
				await SyncAppInfoToDB(applicationInfo, ConstantsHelper.ApplicationStoreName);

			}
			catch (Exception Ex)
			{
                applicationInfo = null;
				Console.WriteLine("Exception in Application API, GetApplicationInfo: " + Ex.Message);
			}
			return applicationInfo;
		}

		// handles update to the DB
		private async Task SyncAppInfoToDB(ApplicationInformation appInfo, String storename = "")
		{
			// app settings options
			AppThemeHelper.authenticationMode = appInfo.authenticationMode;
			// Note: Applying XF Color directly for XAML 
			if (platform == Platform.XAMARIN)
			{
				// On Xamarin the color profile is applied and the returned object replaces
				// appInfo, so that object is the one written below.
				appInfo = new CustomTheme().UpdateColorProfile(appInfo);
			}

			// Whether a record with the same appid already exists in the application store decides
			// between update and add. Xamarin uses insert-or-replace with children; other
			// platforms use a plain update.
			if (await DBClient.GetRecordById<ApplicationInformation>(appInfo.appid, ConstantsHelper.ApplicationStoreName) != null)
			{
                if (platform == Platform.XAMARIN)
				{
					DBClient.InsertOrReplaceRecordWithChildren<ApplicationInformation>(appInfo, ConstantsHelper.ApplicationStoreName);
				}
				else
				{
					DBClient.UpdateRecord<ApplicationInformation>(appInfo, ConstantsHelper.ApplicationStoreName);

				}
			}
			else
			{
				// No stored record exists for this appid yet, so a new one is added.
				DBClient.AddRecord<ApplicationInformation>(appInfo, ConstantsHelper.ApplicationStoreName);
			}
		}
	}
}
