/*
 * Chooses the storage client for the platform in the parameters once, at construction, and also
 * offers a browser confirm prompt.
 */
using Microsoft.JSInterop;

namespace RenleDex.Standard.DB
{
    /// <summary>
    /// Picks the storage back end by platform. Any other platform leaves RenleDexDbClient null.
    /// </summary>
    public class DatabaseFactory
    {
        public IRenleDexDBRepo RenleDexDbClient { get; set; }

        public DatabaseFactory(DBManagerParams mParams)
        {
                switch (mParams.Platform)
                {
                    case Platforms.Platform.XAMARIN:
                    RenleDexDbClient = RenleDexSQLClient.GetInstance(mParams);
                    break;
                    case Platforms.Platform.BLAZOR:
                    RenleDexDbClient = new ProgramDBClient(mParams);
                    break;
                }
        }
        
        public void ForceAlert(string message, IJSRuntime JsRuntime)
        {
            // The task from the confirm call is not awaited, so this returns at once and the
            // user's answer is dropped.
            JsRuntime.InvokeAsync<string>("confirm", new object[] { message });
        }

    }
}
