using EventApp.Core.HelperClasses;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;

namespace RenleDex.LauncherLib.API
{
    /// <summary>
    /// The launcher's look-ups of container apps, through the back end's application calls.
    /// </summary>
    public static class LauncherAPIClient
    {
        /// <summary>
        /// Resolves an app's encoded name (the last segment of a deep link) to its id.
        /// </summary>
        public static Task<ContainerAppResponseModel> GetAppByEncodedName(string encodedName)
        {
            return ApplicationAPI.GetInstance(DBFactory.DBManagerParams).GetAppByEncodedName(encodedName);
        }

        /// <summary>
        /// The id of the app with this code, or null when no published app has it.
        /// </summary>
        public static async Task<string> GetContainerAppByCode(string appCode)
        {
            var response = await ApplicationAPI.GetInstance(DBFactory.DBManagerParams).GetContainerAppByCode(appCode);
            return response != null && response.Success ? response.ApplicationId : null;
        }

        public static Task<ApplicationInformation> GetContainerAppInfo(string encryptedAppId)
        {
            var dbParams = DBFactory.DBManagerParams;
            return ApplicationAPI.GetInstance(dbParams).GetContainerAppInfo(dbParams.AppCode, encryptedAppId);
        }
    }
}
