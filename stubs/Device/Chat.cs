// Stand-in for the script of the web page a hybrid web view hosts (the chat's web front end, not in the tree):
// "page <method> [json args...]" calls the app's .NET method as the page's script would through the bridge, off the
// UI thread as the bridge does, and shows what it returned.
using AndroidStub;

namespace Device
{
    public sealed partial class Phone
    {
        string Page(string line)
        {
            var web = ui.Invoke(() => Roots().Reverse().SelectMany(All).OfType<HybridWebView.HybridPlatformView>().FirstOrDefault(v => v.IsShown));
            if (web == null)
            {
                return "no web page with a script on the screen";
            }
            var words = line.Split(' ', 2);
            var args = words.Length > 1 ? SplitJson(words[1]) : new string[0];
            string result;
            try
            {
                result = web.View.CallFromPage(words[0], args);
            }
            catch (Exception e)
            {
                return "the page's call " + words[0] + " failed: " + e.Message;
            }
            Host.Notice("page: " + words[0] + " -> " + result);
            return null;
        }

        /// <summary>Arguments as JSON values separated by spaces (a JSON object or string may hold spaces).</summary>
        static string[] SplitJson(string text)
        {
            var args = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : ' ';
                if (quoted)
                {
                    if (c == '\\')
                    {
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    continue;
                }
                if (c == '"')
                {
                    quoted = true;
                }
                else if (c == '{' || c == '[')
                {
                    depth++;
                }
                else if (c == '}' || c == ']')
                {
                    depth--;
                }
                else if (c == ' ' && depth == 0)
                {
                    if (i > start)
                    {
                        args.Add(text.Substring(start, i - start));
                    }
                    start = i + 1;
                }
            }
            return args.ToArray();
        }
    }
}
