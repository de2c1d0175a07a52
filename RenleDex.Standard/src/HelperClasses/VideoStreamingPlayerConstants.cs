/*
 * Builds player page addresses by plain string concatenation of a base URL, a page name and query
 * parameters.
 */
using System;

namespace RenleDex.Standard.HelperClasses
{
    public class VideoStreamingPlayerConstants
    {
        private const string VONAGEPLAYER = "vonageplayer.html";        
        private const string MUXPLAYER = "vodplayer.html";
        private const string AUTHTOKENQUERYSTRING = "?auth=";
        private const string PROGRAMIDQUERYSTRING = "&programId=";
        private const string USERHASHQUERYSTRING = "&userhash=";

        public static String GetVonagePlayerLink(String baseUrl, String auth, int programId)
        {                      
                // baseUrl must already end with a separator, because the page name is appended
                // directly. auth and userHash go in without escaping. Example: "base/", "T", 42
                // gives "base/vonageplayer.html?auth=T&programId=42".
                return baseUrl + VONAGEPLAYER + AUTHTOKENQUERYSTRING + auth + PROGRAMIDQUERYSTRING +
                    programId.ToString(); 
        }

        public static String GetMuxPlayerLink(String baseUrl, String auth, int programId, string userHash)
        {
            return baseUrl + MUXPLAYER + AUTHTOKENQUERYSTRING + auth + PROGRAMIDQUERYSTRING +
                    programId.ToString() + USERHASHQUERYSTRING + userHash;
        }
    }
}
