using Android.App;
using Android.Graphics;
using Android.Views;
using Java.Lang;

namespace EventApp;
/// <summary>
/// Applies bottom padding to the view it is attached to based on the navigation bar inset; top
/// padding matches the status bar inset when required and is zero otherwise; left and right
/// padding are always reset to zero.
/// </summary>
public class WindowInsetsListener : Java.Lang.Object, View.IOnApplyWindowInsetsListener
{
    private readonly bool _statusBarPaddingRequired;
    private readonly Activity context;

    public WindowInsetsListener (bool statusBarPaddingRequired, Activity ctx)
    {
        _statusBarPaddingRequired = statusBarPaddingRequired;
        context = ctx;
    }

    public WindowInsets OnApplyWindowInsets (View v, WindowInsets insets)
    {
        Insets statusBarInsets = insets.GetInsets (WindowInsets.Type.StatusBars ());
        Insets navigationBarInsets = insets.GetInsets (WindowInsets.Type.NavigationBars ());

        if (!_statusBarPaddingRequired) {
            if (IsGestureNavigationEnabled ()) {
                // Gesture navigation yields a negative bottom padding equal to the navigation bar
                // height, pulling content down under the bar.
                v.SetPadding (0, 0, 0, -navigationBarInsets.Bottom);
            } else {
                v.SetPadding (0, 0, 0, navigationBarInsets.Bottom);
            }
        } else {
            if (IsGestureNavigationEnabled ()) {
                v.SetPadding (0, statusBarInsets.Top, 0, -navigationBarInsets.Bottom);
            } else {
                // With status bar padding required and button navigation, only the status bar
                // height is reserved instead of the navigation bar height.
                v.SetPadding (0, statusBarInsets.Top, 0, 0);
            }
        }

        return insets;
    }

    /// <summary>
    /// Treats gesture navigation as on when the system gesture insets have width at the left or
    /// right edge; below API 29 or without attached root insets it reports false.
    /// </summary>
    private bool IsGestureNavigationEnabled ()
    {
        if ((int)Android.OS.Build.VERSION.SdkInt >= 29) {
            WindowInsets rootWindowInsets = context.Window?.DecorView?.RootWindowInsets;
            if (rootWindowInsets != null) {
                Insets insets = rootWindowInsets.GetInsets (WindowInsets.Type.SystemGestures ());
                return insets.Left > 0 || insets.Right > 0;
            }
        }

        return false;
    }
}
