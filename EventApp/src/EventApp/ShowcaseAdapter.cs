/*
 * Binds brand records to list rows. Each row shows the title in the medium font, a fixed trailing
 * arrow glyph and a type glyph chosen from BrandTypeName. GetView reuses a recycled row when
 * given, otherwise it inflates the banner row layout.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace EventApp
{
    public class BrandBaseClass
    {
        public int BrandId { get; set; }
        public string BrandTitle { get; set; }
        public string BrandTypeName { get; set; }
        public string ContentUrl { get; set; }
        public DateTime cdate { get; set; }
    }

    public class BrandListAdapter : BaseAdapter<BrandBaseClass>
    {
        readonly List<BrandBaseClass> items;
        readonly Activity context;
        public BrandListAdapter(Activity context, List<BrandBaseClass> items)
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// Ids are positions, not BrandId values.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override BrandBaseClass this[int index]
        {
            get { return items[index]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }
        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            var item = items[position];
            // Inflation happens only when no recycled view is passed, so fonts and texts are set
            // again on every call.
            var view = (convertView ??
                 context.LayoutInflater.Inflate(
         Resource.Layout.row_bannerlist,
         null
        )) as View;

            // Each lookup expects the row layout to contain these ids. FindViewById returns null
            // otherwise, and the font calls below would then throw.
            TextView txttitle = view.FindViewById<TextView>(Resource.Id.txt_title);
            TextView txtType = view.FindViewById<TextView>(Resource.Id.txt_type);
            TextView txtOpenPage = view.FindViewById<TextView>(Resource.Id.txt_openpage);
            txttitle.SetTypeface(FontFactory.GetFontMedium(context), TypefaceStyle.Normal);
            txtType.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
            txtOpenPage.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
            txtOpenPage.SetTextColor(Util.GetColorEx(context, Resource.Color.grayColor));
            txttitle.Text = item.BrandTitle;
            txtOpenPage.Text = "\uf105";

            // Type names are compared exactly and map in pairs: the two text types share one
            // glyph, the two choice types share another, and NoAction has its own. Any other name
            // sets nothing, leaving txtType with whatever text it already held.
            if (item.BrandTypeName == "TextAction")
            {
                txtType.Text = "\uf0e6";
            }
            else if (item.BrandTypeName == "TextMultipleAnswersOption")
            {
                txtType.Text = "\uf0e6";
            }
            else if (item.BrandTypeName == "ChoiceAction")
            {
                txtType.Text = "\uf080";
            }
            else if (item.BrandTypeName == "MultipleChoiceAction")
            {
                txtType.Text = "\uf080";
            }
            else if (item.BrandTypeName == "NoAction")
            {
                txtType.Text = "\uf05a";
            }
            return view;
        }
    }
}
