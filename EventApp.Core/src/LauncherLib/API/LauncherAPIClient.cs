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
            return ApplicationAPI.GetInstance(Params()).GetAppByEncodedName(encodedName);
        }

        /// <summary>
        /// The id of the app with this code, or null when no published app has it.
        /// </summary>
        public static async Task<string> GetContainerAppByCode(string appCode)
        {
            var response = await ApplicationAPI.GetInstance(Params()).GetContainerAppByCode(appCode);
            return response != null && response.Success ? response.ApplicationId : null;
        }

        public static Task<ApplicationInformation> GetContainerAppInfo(string encryptedAppId)
        {
            var dbParams = Params();
            return ApplicationAPI.GetInstance(dbParams).GetContainerAppInfo(dbParams.AppCode, encryptedAppId);
        }

        /// <summary>
        /// The current app's parameters. The application calls keep what they fetch in its
        /// database, so it is made first: before any app is open, the launcher's calls use one of
        /// their own.
        /// </summary>
        private static RenleDex.Standard.DB.DBManagerParams Params()
        {
            DBFactory.Database();
            return DBFactory.DBManagerParams;
        }
    }
}
