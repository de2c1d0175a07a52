/*
 * Feeds an Android grid or list with one text row per string in the given array, reusing a
 * recycled row view when the framework passes one back.
 */
using System;
using Android.Widget;
using Android.Content;
using Android.Views;
using Java.Lang;

namespace EventApp.Adapter
{
    public class ProgramTagsGridAdapter : BaseAdapter
    {
        Context ctx;
        string[] ProgramTagNamesArray;

        public ProgramTagsGridAdapter(Context ctx, string[] ProgramTagNamesArray)
        {
            this.ctx = ctx;
            this.ProgramTagNamesArray = ProgramTagNamesArray;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            // Only a fresh row is inflated. A recycled convertView already holds its dayTextView
            // and just gets new text.
            if (view == null)
            {
                var inflater = (LayoutInflater)ctx.GetSystemService(Context.LayoutInflaterService);
                view = inflater.Inflate(Resource.Layout.agenda_days_list_item, null, false);
            }

            var textView = view.FindViewById<TextView>(Resource.Id.dayTextView);
            textView.Text = ProgramTagNamesArray[position];

            return view;
        }
        public override int Count
        {
            get
            {
                // A null array gives zero rows, so the grid asks for no views at all.
                if (ProgramTagNamesArray != null)
                {
                    return ProgramTagNamesArray.Length;
                }
                else
                {
                    return 0;
                }
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }
    }
}
