/*
 * Supplies a ViewPager2 with one page per dialogue item; each page's fragment is built by
 * DialogueFactory from the item at that position, and the page count is the list's size.
 */
using System.Collections.Generic;
using AndroidX.Fragment.App;
using EventApp.HelperClasses;
using EventApp.Models;
using AndroidX.ViewPager2.Adapter;

namespace EventApp.Adapter
{
    public class DialoguesPagerAdapter : FragmentStateAdapter
    {
        List<DialogueItemModel> mList;

        public DialoguesPagerAdapter(Fragment fm, List<DialogueItemModel> mList) : base(fm)
        {
            this.mList = mList;
        }

        public override int ItemCount => mList.Count;

        public override Fragment CreateFragment(int position)
        {
            return new DialogueFactory().GetDialogFragment(mList[position]);
        }
    }
}
