/*
 * Adapts DrawerLayout's listener interface to four optional delegates, so a screen can react to
 * the drawer with lambdas. A null delegate turns its event into a no-op.
 */
using System;
using Android.Views;
using AndroidX.DrawerLayout.Widget;

namespace EventApp
{
    /// <summary>
    /// Passes the drawer's open, close, slide and state events to the given callbacks.
    /// </summary>
    public class DrawerListener : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        readonly Action<View> onDrawerOpened;
        readonly Action<View> onDrawerClosed;
        readonly Action<View, float> onDrawerSlide;
        readonly Action<int> onDrawerStateChanged;

        public DrawerListener(Action<View> onDrawerOpened, Action<View> onDrawerClosed, Action<View, float> onDrawerSlide, Action<int> onDrawerStateChanged)
        {
            this.onDrawerOpened = onDrawerOpened;
            this.onDrawerClosed = onDrawerClosed;
            this.onDrawerSlide = onDrawerSlide;
            this.onDrawerStateChanged = onDrawerStateChanged;
        }

        public void OnDrawerOpened(View drawerView) => onDrawerOpened?.Invoke(drawerView);

        public void OnDrawerClosed(View drawerView) => onDrawerClosed?.Invoke(drawerView);

        /// <summary>
        /// slideOffset runs from 0, fully closed, to 1, fully open, while the drawer is dragged.
        /// </summary>
        public void OnDrawerSlide(View drawerView, float slideOffset) => onDrawerSlide?.Invoke(drawerView, slideOffset);

        public void OnDrawerStateChanged(int newState) => onDrawerStateChanged?.Invoke(newState);
    }
}
