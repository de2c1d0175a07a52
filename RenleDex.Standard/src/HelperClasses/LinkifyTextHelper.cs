/*
 * Converts between plain text and simple HTML: ReplaceLinks wraps web and e-mail addresses in
 * anchor tags, and HtmlToPlainText strips tags back to text. Both work by ordered
 * regular-expression replacements, so each pass sees the output of the one before.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace RenleDex.Standard.HelperClasses
{
    public class LinkifyTextHelper
    {
        /// <summary>
        /// This method will make each url in the string as active link 
        /// </summary>
        /// <param name="arg">String arg</param>
        /// <returns>string</returns>
        public static string ReplaceLinks(string arg)
        {
            var wwwHttpReg = new Regex(@"(^|[\n ])(?<url>(www|ftp)\.[^ ,""\s<]*)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            arg = wwwHttpReg.Replace(arg, " <a href=\"http://${url}\" target=\"_blank\">${url}</a>");

            var httpWwwReg = new Regex(@"(^|[\n ])(?<url>(http://www\.|http://|https://)[^ ,""\s<]*)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            arg = httpWwwReg.Replace(arg, " <a href=\"${url}\" target=\"_blank\">${url}</a>");

            // The lookahead skips e-mail-like text followed by a closing </a> with no '<' in
            // between, so text already inside an anchor is left alone.
            var emailreg = new Regex(@"(\.|[a-z]|[A-Z]|[0-9])+@(\.|[a-z]|[A-Z]|[0-9])+(?![^<]*</a>)");
            arg = emailreg.Replace(arg, "<a href =\"mailto:$0\">$0</a>");

            // Regex to find, a tag in html text and then add attribute target with value "_blank" to that aspecific a tag
            arg = Regex.Replace(arg, @"<a(((?!target=).)*)"">", "<a$1\" target=\"_blank\">");

            return arg;
        }


        /// <summary>
        /// This method converts html to plain text
        /// </summary>
        /// <param name="html">HTML file</param>
        /// <returns>string</returns>
        public static string HtmlToPlainText(string html)
        {
            const string lineBreakRegex = @"<(br|BR)\s{0,1}\/{0,1}>";
            var lineBreakConversion = new Regex(lineBreakRegex, RegexOptions.Multiline);
            const string stripFormattingRegex = @"<[^>]*(>|$)";
            var removeFormatting = new Regex(stripFormattingRegex, RegexOptions.Multiline);
            const string expandedTagRegex = @"(>|$)(\W|\n|\r)+<";
            var slimHTMLTags = new Regex(expandedTagRegex, RegexOptions.Multiline);

            var text = html;
            // Entity decoding runs last, so an encoded &lt;b&gt; ends as visible text "<b>"
            // instead of being removed by the tag-stripping pass.
            text = slimHTMLTags.Replace(text, "><");  // Make HTML a bit slimmer if posisble
            text = lineBreakConversion.Replace(text, Environment.NewLine);  // Convert line breaks to new lines
            text = removeFormatting.Replace(text, string.Empty);  // Remove formatting
            text = WebUtility.HtmlDecode(text);  // Decode html entities
            return text;
        }
    }
}
