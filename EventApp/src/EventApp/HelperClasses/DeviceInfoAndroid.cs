/*
 * Android implementation of device queries: screen and keyboard sizes in density-independent
 * units, a short toast, and opening app settings. Its properties read and write shared static
 * flags in Core.Utils, so every instance sees the same values. Members with no Android meaning
 * return fixed defaults.
 */
using EventApp.Core.Interfaces;
using EventApp.Core;
using Microsoft.Maui.Controls;


namespace EventApp.HelperClasses
{
    class DeviceInfoAndroid : IDeviceInfo
    {
        public bool ActivityFeedPostingStatus
        {
            get
            {
                return Core.Utils.isActivityFeedPosting;
            }
            set
            {
                Core.Utils.isActivityFeedPosting = value;
            }
        }

        public bool ChatPageOpenStatus
        {
            get
            {
                return Core.Utils.isChatPageOpen;
            }
            set
            {
                Core.Utils.isChatPageOpen = value;
            }
        }

        /// <summary>
        /// Pixels are divided by density and truncated, e.g. 1920 px at density 3 gives 640.
        /// </summary>
        public int GetHeight()
        {
            return (int)(global::Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels /
                      global::Android.Content.Res.Resources.System.DisplayMetrics.Density);
        }

        public int GetWidth()
        {
            return (int)(global::Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels /
                      global::Android.Content.Res.Resources.System.DisplayMetrics.Density);
        }

        public bool isSmallDevice()
        {
            return false;
        }

        /// <summary>
        /// Blocks the calling thread while polling. Each round sends the KeyboardHeight message,
        /// reads the height published by FormsEntryActivity and waits 30 ms, stopping at the first
        /// nonzero value or after 10 rounds, about 300 ms.
        /// </summary>
        public int GetKeyboardHeight()
        {
            var keyBoardSize = 0;
            var i = 0;
            do
            {
                MessagingCenter.Send(new global::RenleDex.Standard.Model.ChatStartMessage(), "KeyboardHeight");
                keyBoardSize = FormsEntryActivity.KeyboardHeight;
                System.Threading.Tasks.Task.Delay(30).Wait();
                i++;
            } while (keyBoardSize == 0 && i < 10);
            // A height still at zero returns 0; e.g. 840 px at density 2.625 gives 320.
            return (int)(keyBoardSize / global::Android.Content.Res.Resources.System.DisplayMetrics.Density);
        }

        public System.Threading.Tasks.Task ShowMessage(string message)
        {
            global::Android.Widget.Toast.MakeText(global::Android.App.Application.Context, message, global::Android.Widget.ToastLength.Short).Show();
            // The returned task only waits 5 ms; it does not track the toast.
            return System.Threading.Tasks.Task.Delay(5);
        }

        public bool AreParticipantsLoaded() => Core.Utils.participantListLoaded;

        public void OpenAppSettings(string message)
        {
            SettingHelper.GotoSetting(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, message);
        }

        public uint GetPostImageHeight(string url)
        {
            return 0;
        }

        public int iOSVersion() => 0;
    }
}
