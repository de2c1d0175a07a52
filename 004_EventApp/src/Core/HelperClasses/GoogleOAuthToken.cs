namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Holds the token type and the access token as plain strings.
    /// </summary>
    public class GoogleOAuthToken
    {
        public string TokenType { get; set; }
        public string AccessToken { get; set; }
    }
}
