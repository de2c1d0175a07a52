/*
 * Binds one gamification rule row: a header, a description sentence with the awarded points in
 * bold, and a points figure coloured from the event's branding. The constructor sets fonts and
 * colours once and caches three localized strings. BindText looks up the rule's header and
 * description string resources by names built from the rule value, then fills the row.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.Gamification;
using EventApp.HelperClasses;
using Java.Lang;
using RenleDex.Standard.Model;
using System;

using System.Text;

namespace EventApp.Adapter.ViewHolder
{
    class MyPointViewHolder : RecyclerView.ViewHolder
    {
        public TextView TxtRuleheader { get; set; }
        public TextView TxtRuledesc { get; set; }
        public TextView Rulepoints { get; set; }
        /// <summary>
        /// These start empty so BindText can still join them if the constructor's try block fails
        /// before it reads the resources.
        /// </summary>
        string points = string.Empty;
        string earnText = string.Empty;
        string pointsTxt = string.Empty;
        public MyPointViewHolder(View itemView, AllEvents _currentInfo) : base(itemView)
        {
            // Any exception, such as a branding colour that ParseColor cannot parse, is written to
            // the console, and the setup steps after it are skipped.
            try
            {
                this.TxtRuleheader = itemView.FindViewById<TextView>(Resource.Id.TxtRuleheader);
                this.TxtRuledesc = itemView.FindViewById<TextView>(Resource.Id.TxtRuledesc);
                this.Rulepoints = itemView.FindViewById<TextView>(Resource.Id.Rulepoints);
                this.Rulepoints.SetTypeface(FontFactory.GetFontBold(base.ItemView.Context), TypefaceStyle.Normal);
                this.TxtRuleheader.SetTypeface(FontFactory.GetFontBold(base.ItemView.Context), TypefaceStyle.Normal);
                this.TxtRuledesc.SetTypeface(FontFactory.GetFontRegular(base.ItemView.Context), TypefaceStyle.Normal);
                points = itemView.Context.GetString(Resource.String.points);
                earnText = itemView.Context.GetString(Resource.String.earn_);
                pointsTxt = itemView.Context.GetString(Resource.String.pointstxt);
                TxtRuleheader.SetTextColor(Color.ParseColor("#404040"));
                TxtRuledesc.SetTextColor(ContextCompat.GetColorStateList(ItemView.Context, Resource.Color.GrayColor));
                Rulepoints.SetTextColor(Color.ParseColor(_currentInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                // When Util.IsColorDark rejects the background colour, the points figure uses the
                // font colour instead.
                if (!Util.IsColorDark(Color.ParseColor(_currentInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                {
                    this.Rulepoints.SetTextColor(Color.ParseColor(_currentInfo.CustomBrandingTheme.PrimaryFontColor));
                }
            }
            catch (System.Exception ex)
            { System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace); }
        }

        internal void BindText(EventGamificationRule eventGamificationRule, int eventId)
        {
            // Shows the figure GamificationClass reports for this rule and event, while the
            // description below quotes the rule's own Points value.
            Rulepoints.Text = GamificationClass.Instance.GetMyRulePoints(eventGamificationRule.RuleId, eventId).ToString() + " " + points;
            // Resource names come from the rule's string form: a rule named Foo reads the
            // resources FooTitle for the header and Foo for the description.
            string name = eventGamificationRule.Rule.ToString() + "Title";
            string desc1 = eventGamificationRule.Rule.ToString();
            var name1 = PackageHelper.getInstance().GetStringResourceByName(ItemView.Context, name);
            var desc2 = PackageHelper.getInstance().GetStringResourceByName(ItemView.Context, desc1);
            TxtRuleheader.Text = name1;
            var earnText2 = earnText + " ";
            string Completetxt = earnText2 + eventGamificationRule.Points.ToString() + " " + pointsTxt + " " + desc2;
            SpannableStringBuilder spannable = SpannableStringBuilder.ValueOf(Completetxt);
            // The bold span starts right after earnText2 and ends just before desc2, so it covers
            // the number, pointsTxt and the space after it. For example, "Earn 10 pts Check in"
            // gives a span from 5 to 12, which bolds "10 pts ".
            spannable.SetSpan(new StyleSpan(TypefaceStyle.Bold), earnText2.Length, Completetxt.Length - desc2.Length, SpanTypes.ExclusiveExclusive);
            TxtRuledesc.TextFormatted = spannable;
        }
    }
}
