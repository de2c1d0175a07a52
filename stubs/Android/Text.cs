// Plain stand-in of the Android platform: Android.Text - styled text with spans kept as plain data, text watchers and HTML turned into text.
using Android.Graphics;
using Android.Views;
using Java.Lang;

namespace Android.Text
{
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        UserShift = 24,
    }

    public interface ISpanned : ICharSequence
    {
        int GetSpanStart(Java.Lang.Object what);
        int GetSpanEnd(Java.Lang.Object what);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : ISpannable
    {
    }

    public partial class SpannableString : SpannableStringInternal, ISpannable
    {
        protected string text;
        internal readonly List<(Java.Lang.Object What, int Start, int End)> Spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(string text)
        {
            this.text = text ?? "";
        }

        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public void GetChars(int start, int end, char[] dest, int destoff) => text.CopyTo(start, dest, destoff, end - start);
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();
        public override string ToString() => text;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > text.Length || start > end)
            {
                throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
            }
            // A span that is already attached gets a second entry here, and GetSpanStart and
            // GetSpanEnd return the first one; Android moves the existing span instead. The flags
            // are not kept.
            Spans.Add((what, start, end));
        }

        public void RemoveSpan(Java.Lang.Object what) => Spans.RemoveAll(s => s.What == what);
        /// <summary>
        /// The result is always ExclusiveExclusive here, even for a span that is not attached;
        /// Android returns the flags it was set with, or 0.
        /// </summary>
        public SpanTypes GetSpanFlags(Java.Lang.Object what) => SpanTypes.ExclusiveExclusive;

        /// <summary>The spans of a kind overlapping start..end.</summary>
        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) =>
            Spans.Where(s => type.Type.IsInstanceOfType(s.What) && s.Start <= end && s.End >= start).Select(s => s.What).ToArray();
        public int GetSpanStart(Java.Lang.Object what) => Spans.Where(s => s.What == what).Select(s => s.Start).DefaultIfEmpty(-1).First();
        public int GetSpanEnd(Java.Lang.Object what) => Spans.Where(s => s.What == what).Select(s => s.End).DefaultIfEmpty(-1).First();
    }

    public partial class SpannableStringBuilder : SpannableString, IEditable
    {
        public SpannableStringBuilder(string text = "") : base(text)
        {
        }

        public SpannableStringBuilder(ICharSequence text) : base(text?.ToString())
        {
            if (text is SpannableString s)
            {
                Spans.AddRange(s.Spans);
            }
        }

        public static SpannableStringBuilder ValueOf(string source) => new SpannableStringBuilder(source);

        public SpannableStringBuilder Append(string more)
        {
            text += more;
            return this;
        }

        public SpannableStringBuilder Delete(int start, int end)
        {
            text = text.Remove(start, end - start);
            // Spans that start at or past the new end are dropped, and the others keep their old
            // offsets; Android shifts and shrinks spans around the deleted range.
            Spans.RemoveAll(s => s.Start >= text.Length);
            return this;
        }
    }

    /// <summary>HTML turned into text as a TextView shows it; links become URLSpans.</summary>
    public static partial class Html
    {
        /// <summary>
        /// Only links get spans here; bold, italic and other formatting tags are stripped and their
        /// text kept, whereas Android adds style spans for them.
        /// </summary>
        public static ISpanned FromHtml(string source)
        {
            var result = new SpannableStringBuilder();
            var link = new System.Text.RegularExpressions.Regex(@"<a\s[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            int at = 0;
            foreach (System.Text.RegularExpressions.Match m in link.Matches(source ?? ""))
            {
                result.Append(Plain(source.Substring(at, m.Index - at)));
                int start = result.Length();
                result.Append(Plain(m.Groups[2].Value));
                result.SetSpan(new Android.Text.Style.URLSpan(System.Net.WebUtility.HtmlDecode(m.Groups[1].Value)), start, result.Length(), SpanTypes.ExclusiveExclusive);
                at = m.Index + m.Length;
            }
            result.Append(Plain((source ?? "").Substring(at)));
            return result;
        }

        static string Plain(string html)
        {
            var text = System.Text.RegularExpressions.Regex.Replace(html, @"<\s*br\s*/?>|</p>|</div>|</li>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, @"<[^>]*>", "");
            return System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(text, @"[ \t\r\n]+(?=[^\n])", " "));
        }
    }


    public partial class TextPaint : Paint
    {
        public int BgColor { get; set; }
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public partial class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }

    public interface ITextWatcher
    {
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
        void AfterTextChanged(IEditable s);
    }
}

namespace Android.Text.Style
{
    public abstract partial class CharacterStyle : Java.Lang.Object
    {
        public virtual void UpdateDrawState(TextPaint tp)
        {
        }
    }

    public abstract partial class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
    }

    /// <summary>A link; a tap opens it (a VIEW intent for the address).</summary>
    public partial class URLSpan : ClickableSpan
    {
        public URLSpan(string url)
        {
            URL = url;
        }

        public string URL { get; }

        public override void OnClick(View widget) =>
            widget.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(URL)));
    }

    public partial class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public Color ForegroundColor { get; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        All = 15,
    }

    /// <summary>Marks web addresses, e-mail addresses and phone numbers in text as links.</summary>
    public static partial class Linkify
    {
        /// <summary>
        /// Existing URLSpans stay, and overlapping matches of different kinds each get a span;
        /// Android's Linkify removes the old URLSpans first and drops overlapping links.
        /// </summary>
        public static bool AddLinks(ISpannable text, MatchOptions mask)
        {
            var s = text.ToString();
            bool any = false;
            void Mark(string pattern, Func<string, string> url)
            {
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(s, pattern))
                {
                    text.SetSpan(new Android.Text.Style.URLSpan(url(m.Value)), m.Index, m.Index + m.Length, SpanTypes.ExclusiveExclusive);
                    any = true;
                }
            }
            if (mask.HasFlag(MatchOptions.WebUrls))
            {
                Mark(@"\b(?:https?://|www\.)[^\s<>""]+", v => v.StartsWith("www.") ? "http://" + v : v);
            }
            if (mask.HasFlag(MatchOptions.EmailAddresses))
            {
                Mark(@"\b[\w.+-]+@[\w-]+(?:\.[\w-]+)+\b", v => "mailto:" + v);
            }
            if (mask.HasFlag(MatchOptions.PhoneNumbers))
            {
                Mark(@"\+?\d[\d \-]{6,}\d", v => "tel:" + v.Replace(" ", "").Replace("-", ""));
            }
            return any;
        }
    }
}
