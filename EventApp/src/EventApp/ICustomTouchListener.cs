/*
 * Listener contract with a single swipe-down callback, onSwipeDown.
 */
using Android.Views;
using SlidingMenuSharp;

namespace EventApp;

public interface ICustomTouchListener
{
    void onSwipeDown();
}
