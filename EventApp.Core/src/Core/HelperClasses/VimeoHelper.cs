/*
 * Builds an HTML snippet with an autoplaying Vimeo iframe from a stream value, for display in a
 * web view. Values containing "event" become a Vimeo live-event embed; all others become a
 * player.vimeo.com video embed. The regex pulls the numeric id out of a vimeo.com URL, and text it
 * cannot match is used as given. Id parts are HTML-encoded before they go into the src attribute.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace EventApp.Core.HelperClasses
{
    public class VimeoHelper
    {
        //For vimeo: if url contains "https://vimeo.com/event/{id}/", the regex wont work
        //so reduce the string inside the helper function ReturnVimeoUrl so that only the numbers are left
        public static readonly Regex VimeoVideoRegex =
            new Regex("vimeo\\.com/(?:.*#|.*/)?([0-9]+)",
                RegexOptions.IgnoreCase | RegexOptions.Multiline);



        public static string ReturnVimeoUrl(string StreamValue)
        {
            if (!string.IsNullOrWhiteSpace(StreamValue))
            {
                if (StreamValue.Contains("event"))
                {
                    int pFrom = StreamValue.IndexOf("event") + 6;
                    string TextAfterBaseUrl = StreamValue.Substring(pFrom, StreamValue.Length - pFrom);
                    if (TextAfterBaseUrl.Contains("/"))
                    {
                        string firstPart = WebUtility.HtmlEncode(TextAfterBaseUrl.Split("/")[0]);
                        int startIndex = TextAfterBaseUrl.IndexOf("/") + 1;
                        string secondPart = WebUtility.HtmlEncode(TextAfterBaseUrl.Substring(startIndex, TextAfterBaseUrl.Length - startIndex));
                        return "<div><div  style=''><html><meta name='viewport' content='width=device-width, initial-scale=1.0'><iframe src='https://vimeo.com/event/"+firstPart+"/embed/"+ secondPart+"?title=0&amp;autoplay=1&amp;byline=0&amp;portrait=0' width='100%' height='100%' frameborder='0' id='vimeoframe' style='position: absolute; top: 0; left: 0; width: 100 %; height: 100 %;'></iframe></html></div></div>";
                    }
                    string processedVidString = WebUtility.HtmlEncode(GetVideoLink(StreamValue));
                    return "<div><div  style=''><html><meta name='viewport' content='width=device-width, initial-scale=1.0'><iframe src='https://vimeo.com/event/" + processedVidString + "/embed?title=0&amp;autoplay=1&amp;byline=0&amp;portrait=0' width='100%' height='100%' frameborder='0' id='vimeoframe' style='position: absolute; top: 0; left: 0; width: 100 %; height: 100 %;'></iframe></html></div></div>";
                }
                else
                {
                    string processedString;
                    processedString = WebUtility.HtmlEncode(GetVideoLink(StreamValue));
                    return "<div><div  style=''><html><meta name='viewport' content='width=device-width, initial-scale=1.0'><iframe src='http://player.vimeo.com/video/" + processedString + "?transparent=0&amp;title=0&amp;autoplay=1&amp;byline=0&amp;portrait=0' width='100%' height='100%' frameborder='0' id='vimeoframe' style='position: absolute; top: 0; left: 0; width: 100 %; height: 100 %;'></iframe></html></div></div>";
                }
            }
            // Null, empty or whitespace input gives null.
            return null;
        }

        private static string GetVideoLink(string StreamValue)
        {
            Match m = VimeoVideoRegex.Match(StreamValue);

            if (m.Success)
            {
                return m.Groups[1].Value;
            }
            else
            {
                return StreamValue;
            }
        }

    }
}
