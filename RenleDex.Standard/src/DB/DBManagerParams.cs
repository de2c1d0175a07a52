/*
 * Carries the settings a DB client needs: the app code, the JS runtime, the platform, service
 * URLs, the schema version and the operating system. Only the first constructor sets every
 * property. The integer-code constructor forwards to it with fixed values. The other two leave
 * `AppCode`, or `DBVersion` and the URLs, at their defaults.
 */
using RenleDex.Standard.Platforms;
using Microsoft.JSInterop;
using System;

namespace RenleDex.Standard.DB
{
    public class DBManagerParams
    {
        public string AppCode { get; set; }
        public IJSRuntime JSRuntime { get; set; }
        public Platform Platform { get; set; }
        public string BaseUrl { get; set; }
        public string EventHubBaseUrl { get; set; }
        public string DialogueIngestorBaseUrl { get; set; }
        public int DBVersion { get; set; }
        public string DialogueResponseUrl { get; set; }
        public MobilieOperationSystem operatingSystem { get; set; }

        public DBManagerParams(string appCode, IJSRuntime runTime, Platform platform, string url,int dbVersion,string eventHubbaseurl,string dialogueIngestorBaseUrl,string dialogueresponseurl, MobilieOperationSystem operatingSystem = MobilieOperationSystem.Unknown)
        {
            // Spaces and encoded spaces both become hyphens, so "My App" and "My%20App" each
            // become "My-App". A null `appCode` throws here.
            AppCode = appCode.Replace(" ", "-").Replace("%20", "-");
            JSRuntime = runTime;
            Platform = platform;
            BaseUrl = url;
            DBVersion = dbVersion;
            EventHubBaseUrl = eventHubbaseurl;
            DialogueIngestorBaseUrl = dialogueIngestorBaseUrl;
            DialogueResponseUrl = dialogueresponseurl;
            this.operatingSystem = operatingSystem;
        }
        /// <summary>
        /// `AppCode` stays null here, so DB clients built from these parameters skip their manager
        /// set-up.
        /// </summary>
        public DBManagerParams(IJSRuntime runTime, Platform platform, string url)
        {
            JSRuntime = runTime;
            Platform = platform;
            BaseUrl = url;
        }
        public DBManagerParams(string appCode, Platform platform, string url)
        {
            AppCode = appCode.Replace(" ", "-").Replace("%20", "-");
            Platform = platform;
            BaseUrl = url;
        }

        /// <summary>
        /// For example, 1234 becomes the code "1234", with no JS runtime, `Platform.XAMARIN`,
        /// schema version 56 and an empty dialogue response URL.
        /// </summary>
        public DBManagerParams(int appCode,
            string baseUrl,
            string eventHubBaseUrl,
            string dialogueIngestorBaseUrl,
            MobilieOperationSystem operatingSystem)
            : this(Convert.ToString(appCode),
                  runTime: null,
                  platform: Platform.XAMARIN,
                  url: baseUrl,
                  dbVersion: 56,
                  eventHubbaseurl: eventHubBaseUrl,
                  dialogueIngestorBaseUrl: dialogueIngestorBaseUrl,
                  dialogueresponseurl: string.Empty,
                  operatingSystem: operatingSystem)
        {
        }
    }
}
