/*
 * Detects whether the device uses an on-screen navigation bar and measures it by comparing the
 * full physical display with the area left to the app after system decorations. HasSoftKeys and
 * CalculateNavigationBarHeight work on the current MAUI activity. The static helpers take any
 * Context, and getNavigationBarSize combines getAppUsableScreenSize and getRealScreenSize to find
 * the bar's side and thickness. Sizes are in pixels, except CalculateNavigationBarHeight, which
 * converts to density-independent units.
 */
using EventApp.Core.Interfaces;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Microsoft.Maui.ApplicationModel;
using Android.OS;

namespace EventApp.HelperClasses
{
    public class CheckSoftKeys :ICheckSoftKeys
    {  
        public bool HasSoftKeys()
        {
            bool hasSoftwareKeys = true;

            var activity = Platform.CurrentActivity;

            // From API 17 the real metrics include areas covered by system bars, so a real size
            // larger than the display size means a bar takes space. Example: real 1080x2340
            // against display 1080x2214 gives a height gap of 126, so the result is true.
            if ((int)Build.VERSION.SdkInt >= 17)
            {
                Display d = activity.WindowManager.DefaultDisplay;

                DisplayMetrics realDisplayMetrics = new DisplayMetrics();
                d.GetRealMetrics(realDisplayMetrics);

                int realHeight = realDisplayMetrics.HeightPixels;
                int realWidth = realDisplayMetrics.WidthPixels;

                DisplayMetrics displayMetrics = new DisplayMetrics();
                d.GetMetrics(displayMetrics);

                int displayHeight = displayMetrics.HeightPixels;
                int displayWidth = displayMetrics.WidthPixels;

                hasSoftwareKeys = (realWidth - displayWidth) > 0 ||
                                  (realHeight - displayHeight) > 0;
            }
            else
            {
                bool hasMenuKey = ViewConfiguration.Get(activity).HasPermanentMenuKey;
                bool hasBackKey = KeyCharacterMap.DeviceHasKey(Keycode.Back);

                // On older devices, soft keys are assumed only when neither a permanent menu key
                // nor a hardware back key is reported.
                hasSoftwareKeys = !hasMenuKey && !hasBackKey;
            }

            return hasSoftwareKeys;
        }

        public float CalculateNavigationBarHeight()
        {
            Resources resources = Platform.CurrentActivity.Resources;

            // The id is 0 when the platform defines no such dimension, which yields 0; otherwise
            // the result is the resource value, whether or not a bar is currently shown.
            var res = resources.GetIdentifier("navigation_bar_height", "dimen", "android");
            if (res > 0)
            {
                // Pixels are divided by the system density and truncated, e.g. 126 px at density
                // 2.625 gives 48.
                return (int)(resources.GetDimensionPixelSize(res) / global::Android.Content.Res.Resources.System.DisplayMetrics.Density);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Width is checked before height, so a side bar wins when both differ; if the real size
        /// came back as (0,0), neither test holds and an empty point is returned.
        /// </summary>
        public static Android.Graphics.Point getNavigationBarSize(Context context)
        {
            var appUsableSize = getAppUsableScreenSize(context);
            var realScreenSize = getRealScreenSize(context);

            // navigation bar on the right
            if (appUsableSize.X < realScreenSize.X)
            {
                return new Android.Graphics.Point(realScreenSize.X - appUsableSize.X, appUsableSize.Y);
            }

            // navigation bar at the bottom
            if (appUsableSize.Y < realScreenSize.Y)
            {
                return new Android.Graphics.Point(appUsableSize.X, realScreenSize.Y - appUsableSize.Y);
            }

            // navigation bar is not present
            return new Android.Graphics.Point();
        }

        public static Android.Graphics.Point getAppUsableScreenSize(Context context)
        {
            IWindowManager windowManager = context.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
            Display display = windowManager.DefaultDisplay;
            Android.Graphics.Point size = new Android.Graphics.Point();
            display.GetSize(size);
            return size;
        }

        public static Android.Graphics.Point getRealScreenSize(Context context)
        {
            IWindowManager windowManager = context.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
            Display display = windowManager.DefaultDisplay;
            Android.Graphics.Point size = new Android.Graphics.Point();

            if ((int)Build.VERSION.SdkInt >= 17)
            {
                display.GetRealSize(size);
            }
            else if ((int)Build.VERSION.SdkInt >= 14)
            {
                // Any reflection failure is swallowed and leaves the point at (0,0); below API 14
                // the point is also returned as (0,0).
                try
                {
                    size.X = (int)typeof(Display).GetMethod("getRawWidth").Invoke(display, null);
                    size.Y = (int)typeof(Display).GetMethod("getRawHeight").Invoke(display, null);
                }
                catch (System.Exception)
                {
                }
            }
            return size;
        }
    }
}
