/*
 * Feeds a ListView from MyInformationBaseClass items, one row each with KeyValue in bold above
 * KeyInformation in regular type. A view handed back by the list is refilled instead of being
 * inflated again.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace EventApp
{
    /// <summary>
    /// List adapter for the participant's own information: each row shows a key above its text.
    /// </summary>
    public class MyInformationAdapter : BaseAdapter<MyInformationBaseClass>
    {
        private readonly List<MyInformationBaseClass> items;
        readonly Activity context;

        public MyInformationAdapter(Activity context, List<MyInformationBaseClass> items)
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            // Row ids are the items' Id values, not their positions.
            return items[position].Id;
        }

        public override MyInformationBaseClass this[int index] => items[index];

        public override int Count => items.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            // A recycled view is reused as it is; both labels are looked up and set on every call,
            // so no earlier row's text stays behind.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.myinformation_row, null);

            var lblKeyValue = view.FindViewById<TextView>(Resource.Id.lblKeyValue);
            var lblKeyInformation = view.FindViewById<TextView>(Resource.Id.lblKeyInformation);
            lblKeyValue.SetTypeface(FontFactory.GetFontBold(context), TypefaceStyle.Normal);
            lblKeyInformation.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
            lblKeyValue.Text = item.KeyValue;
            lblKeyInformation.Text = item.KeyInformation;
            return view;
        }
    }
}
