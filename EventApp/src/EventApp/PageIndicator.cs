/*
 * Contract for an indicator bound to a ViewPager, optionally at an initial position. By extending
 * IOnPageChangeListener, it also receives page-change callbacks directly.
 */
using Android.Database;
using AndroidX.ViewPager.Widget;
using Object = Java.Lang.Object;

namespace EventApp;

public interface PageIndicator : ViewPager.IOnPageChangeListener
{
    void SetViewPager(ViewPager view);
    void SetViewPager(ViewPager view, int initialPosition);
    void SetCurrentItem(int item);
    void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);
    void NotifyDataSetChanged();
}
