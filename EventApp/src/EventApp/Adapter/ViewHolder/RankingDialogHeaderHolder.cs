/*
 * Renders the header of a dialog item list: publish time, title, an optional rounded image, and a
 * description shortened to three lines with a clickable show-more link. BindText fills the views
 * and records the URL offsets of the full description in the shared UrlsLinkSpan.UrlDictionary. It
 * also resets Core.Utils.ShowMoreBind and registers a one-shot pre-draw listener. On question
 * layouts only, OnPreDraw then measures the description's lines, truncates the text when needed
 * and replaces plain URL spans with UrlsLinkSpan. Separately, setWCAGFocus registers a one-shot
 * layout listener that moves accessibility focus to the title.
 */
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Text.Format;
using Bumptech.Glide.Load.Resource.Bitmap;
using Android.Widget;
using Bumptech.Glide;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;
using Java.Lang;
using Math = System.Math;
using Exception = System.Exception;
using AndroidX.RecyclerView.Widget;
using Orientation = Android.Content.Res.Orientation;
using UrlsLinkSpan = EventApp.HelperClasses.UrlsLinkSpan;
using EventApp.Adapter.Common;
using Console = System.Console;

namespace EventApp.Adapter.ViewHolder
{
    public class RankingDialogHeaderHolder : RecyclerView.ViewHolder, ViewTreeObserver.IOnPreDrawListener,ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Character offset where the last visible line ends in the laid-out description; it is
        /// handed to MyClickableSpan together with the line count.
        /// </summary>
        private int LineEndIndex = 0;
        public bool IsExpanded = false;
        public ImageView MainImageView { get; internal set; }
        public TextView InfoTextView { get; internal set; }
        public TextView TimeTextView { get; internal set; }
        public TextView TittleTextView { get; internal set; }
        public View HeaderLayout { get; internal set; }

        string Description = string.Empty;
        public bool IsQuestionLayout = true;
        /// <summary>
        /// LineCount is overwritten from the laid-out text in OnPreDraw; a MaxLineCount of 4 means
        /// texts of four or more lines are cut to three.
        /// </summary>
        int LineCount = 3;
        int MaxLineCount = 4;



        public RankingDialogHeaderHolder(View itemView, System.Action listener) : base(itemView)
        {

            HeaderLayout = itemView.FindViewById<View>(Resource.Id.headerlayout);
            TimeTextView =(TextView) HeaderLayout.FindViewById(Resource.Id.tvActivitySubHeaderTime);
            TittleTextView = (TextView) HeaderLayout.FindViewById(Resource.Id.tvActivitySubHeaderTittle);
            InfoTextView = itemView.FindViewById<TextView>(Resource.Id.txtRRItemDescription);
            MainImageView = itemView.FindViewById<ImageView>(Resource.Id.idImgViewDialog);

            MainImageView.Click += (sender, e) => listener();
        }
        
        public void setWCAGFocus()
        {
            TittleTextView.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }
        public void BindText(DialogueItemModel Dialogueitem,bool isQuestionLayout)
        {
            IsQuestionLayout = isQuestionLayout;
            if (Dialogueitem != null)
            {
                // The publish time is formatted in 12- or 24-hour style according to the device
                // setting.
                TimeTextView.Text = RenleDex.Standard.HelperClasses.DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(DateFormat.Is24HourFormat(ItemView.Context), Dialogueitem.PublishedUTCDate);
                TittleTextView.Text = Dialogueitem.Title; 

                if (!string.IsNullOrEmpty(Dialogueitem.ImageUrl))
                {
                    MainImageView.Visibility = ViewStates.Visible;
                    Glide.With(ItemView.Context).Load(Dialogueitem.ImageUrl).Apply(Bumptech.Glide.Request.RequestOptions.BitmapTransform(new RoundedCorners(10))).Placeholder(Resource.Drawable.InfoDefaultPic).Into(MainImageView);
                }

                if (!string.IsNullOrEmpty(Dialogueitem.Description))
                {
                    Description = Dialogueitem.Description;
                    InfoTextView.Visibility = ViewStates.Visible;

                    // Newlines become <br> before parsing because Html.FromHtml otherwise
                    // collapses them into spaces.
                    var text = new SpannableString(Html.FromHtml(Description.Replace("\n", "<br>")));
                    Linkify.AddLinks(text, MatchOptions.All);
                    // The URL dictionary is static and shared, so it is cleared and refilled on
                    // each bind; its keys are the start offsets of each link in the full parsed
                    // description.
                    HelperClasses.UrlsLinkSpan.UrlDictionary.Clear();
                    foreach (URLSpan span in text.GetSpans(0, text.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>())
                    {
                        var startOfSpan = text.GetSpanStart(span);
                        HelperClasses.UrlsLinkSpan.UrlDictionary.Add(startOfSpan, span.URL);
                    }
                    Core.Utils.ShowMoreBind = false;
                    // Truncation needs the laid-out line count, so it is deferred to OnPreDraw,
                    // just before the text view draws.
                    InfoTextView.ViewTreeObserver.AddOnPreDrawListener(this);
                }
            }
        }

        public bool OnPreDraw()
        {                      
           // Outside question layouts nothing is changed here, and the method only lets drawing go
           // on.
           if (IsQuestionLayout)
            {
                try
                {
                    InfoTextView.Text = Description;
                    SpannableStringBuilder strBuilder = new SpannableStringBuilder(Html.FromHtml(Description));
                    string readmore = "..." + ItemView.Context.Resources.GetString(Resource.String.text_view_show_more);
                    
                    // The listener removes itself so the truncation runs once per bind instead of
                    // on every frame.
                    InfoTextView.ViewTreeObserver.RemoveOnPreDrawListener(this);
                    LineCount = InfoTextView.LineCount;
                    if (LineCount >= MaxLineCount)
                    {
                        LineCount = MaxLineCount - 1;
                        var startIndex = 0;
                       
                        // GetLineEnd(2) gives the character offset just past the third line.
                        LineEndIndex = InfoTextView.Layout.GetLineEnd(LineCount - 1);

                        var showText = Description.Substring(startIndex, LineEndIndex);

                        // Worked example: with LineEndIndex 120 and a 13-character readmore, 120 -
                        // 14 = 106 characters are kept and " " plus readmore is appended, so the
                        // shortened text is again 120 characters long.
                        showText = showText.Substring(0, (showText.Length - (readmore.Length + 1))) + " " + readmore;

                        var showText_html = showText.Replace("\n", "<br>");

                        InfoTextView.Text = showText_html;

                        strBuilder = new SpannableStringBuilder(Html.FromHtml(showText_html));

                        var foregound = new ForegroundColorSpan(Util.GetColorEx(ItemView.Context, Resource.Color.default_text_primary_light));

                        // The clickable and color spans cover the last readmore.Length + 1
                        // characters of the parsed text, which are the space and the "..."
                        // show-more label.
                        var startIndexOfLink = strBuilder.Count() - (readmore.Length + 1);
                        var endIndexOfLink = strBuilder.Count();

                        MyClickableSpan clickableSpan1 = new MyClickableSpan(ItemView.Context, LineCount, LineEndIndex, InfoTextView, Description);
                   
                        strBuilder.SetSpan(clickableSpan1, startIndexOfLink, endIndexOfLink, SpanTypes.ExclusiveExclusive);

                        strBuilder.SetSpan(foregound, startIndexOfLink, endIndexOfLink, SpanTypes.ExclusiveExclusive);
                    }
                    else
                    {
                        Console.WriteLine("error in");
                    }

                    // Linkify marks URLs, then each URLSpan is swapped for a UrlsLinkSpan over the
                    // same range, carrying its start offset.
                    Linkify.AddLinks(strBuilder, MatchOptions.All);
                    foreach (URLSpan span in strBuilder.GetSpans(0, strBuilder.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>())
                    {
                        var startOfSpan = strBuilder.GetSpanStart(span);
                        var endOfSpan = strBuilder.GetSpanEnd(span);
                        var customSpan = new HelperClasses.UrlsLinkSpan(ItemView.Context, span.URL, startOfSpan);
                        strBuilder.SetSpan(customSpan, startOfSpan, endOfSpan, SpanTypes.ExclusiveExclusive);
                        strBuilder.RemoveSpan(span);
                    }

                    // LinkMovementMethod is required for the clickable spans to receive taps.
                    InfoTextView.MovementMethod = LinkMovementMethod.Instance;
                    InfoTextView.SetText(strBuilder, TextView.BufferType.Spannable);

                }
                catch (System.Exception)
                {
                    Console.WriteLine("error in");
                }
            }
            return true;
        }

        public void OnGlobalLayout()
        {
            // Once the title is laid out it announces focus to accessibility services; the
            // listener then removes itself, so this happens once per setWCAGFocus call.
            TittleTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
            TittleTextView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
        }
    }
}
