/*
 * Feeds a ViewPager2 with one GroupSelectionFragment per GroupSelections entry. The page count is
 * the list size, and each page is built from the entry at its position.
 */
using System.Collections.Generic;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using EventApp.DialogueViews;
using RenleDex.Standard.Model;

namespace EventApp.Adapter
{
    public class GroupSelectionPagerAdapter : FragmentStateAdapter
    {
        private readonly List<GroupSelections> _mList = new List<GroupSelections>();

        public GroupSelectionPagerAdapter(FragmentActivity fragmentActivity, List<GroupSelections> groupSelectionQuestions) : base(fragmentActivity)
        {
            // Holds the caller's list reference rather than a copy, so later changes to that list
            // change the page count and the pages.
            _mList = groupSelectionQuestions;
        }

        public override int ItemCount => _mList.Count;

        public override Fragment CreateFragment(int position)
        {
            return new GroupSelectionFragment(_mList[position]);
        }
    }
}
