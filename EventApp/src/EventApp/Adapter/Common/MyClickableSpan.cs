/*
 * Makes a trailing label, taken from string resources, in a TextView toggle between the full text
 * and a shortened version. On each click it rewrites the text and rebuilds the spans with Linkify.
 * It colours the label and attaches a fresh MyClickableSpan that carries the new state. It also
 * replaces each URLSpan with a UrlsLinkSpan.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using EventApp.HelperClasses;
using Java.Lang;
using System.Collections;

namespace EventApp.Adapter.Common
{
    class MyClickableSpan : ClickableSpan
    {
        /// <summary>
        /// A value of lc below 4 means the text is shortened: a click expands it and the new span
        /// carries 4. A value of 4 or more collapses the text, and the new span carries 3.
        /// </summary>
        int lc;
        int lineEndIndex;
        private TextView tv;
        private Context _context;
        private string str;

        public MyClickableSpan(Context context, int lc, int lineEndIndex, TextView tv, string str)
        {
            _context = context;
            this.lc = lc;
            this.tv = tv;
            this.str = str;
            this.lineEndIndex = lineEndIndex;
        }

        public override void OnClick(View widget)
        {
            string showMore = string.Empty;

            tv.LayoutParameters = tv.LayoutParameters;

            if (lc < 4)
            {
                tv.Text = this.str;
                showMore = "\n" + _context.Resources.GetString(Resource.String.TextSeeHide);
                tv.SetSingleLine(false);
                lc = 4;
                tv.Text = tv.Text + " " + showMore;
            }
            else
            {
                lc = 3;
                showMore = "..." + _context.Resources.GetString(Resource.String.TextSeeMore);
                // Cuts the text to lineEndIndex, then drops the label's length plus one characters
                // so that a space and the label fill the end. Example: with lineEndIndex 80 and a
                // 12-character label, 67 characters are kept and 80 result. lineEndIndex must be
                // at least label length plus one.
                string content = tv.Text.Substring(0, lineEndIndex);
                content = content.Substring(0, content.Length - (showMore.Length + 1)) + " " + showMore;
                tv.Text = content;
            }

            var span = new SpannableStringBuilder(Html.FromHtml(tv.Text.Replace("\n", "<br>")));

            var foregroundSpan = new ForegroundColorSpan(Util.GetColorEx(_context, Resource.Color.colorDialogueBlue));
            Linkify.AddLinks(span, MatchOptions.All);
            // The last showMore.Length + 1 characters of the built text become the toggle span and
            // get the link colour.
            int finalStart = span.Count() - (showMore.Length + 1);
            int finalEnd = span.Count();
            var myclickablespan = new MyClickableSpan(_context, lc, lineEndIndex, tv, str);
            span.SetSpan(myclickablespan, finalStart, finalEnd, SpanTypes.ExclusiveExclusive);
            span.SetSpan(foregroundSpan, finalStart, finalEnd, SpanTypes.ExclusiveExclusive);

            //to check urlSpans and modify it
            IEnumerable urlSpans = span.GetSpans(0, span.Length(), Class.FromType(typeof(URLSpan)));
            foreach (URLSpan span1 in urlSpans.Cast<URLSpan>())
            {
                int start = span.GetSpanStart(span1);
                int end = span.GetSpanEnd(span1);

                var urlSpan = new UrlsLinkSpan(_context, span1.URL, start);
                span.SetSpan(urlSpan, start, end, SpanTypes.ExclusiveExclusive);
                span.RemoveSpan(span1);
            }
            // LinkMovementMethod is what lets taps on the spans reach OnClick and the URL spans.
            tv.MovementMethod = LinkMovementMethod.Instance;
            tv.SetText(span, TextView.BufferType.Spannable);
            tv.Invalidate();
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            ds.UnderlineText = false;
            tv.SetHighlightColor(Util.GetColorEx(_context, Resource.Color.colorDialogueLink));
            ds.SetTypeface(Typeface.DefaultBold);
        }
    }
}
