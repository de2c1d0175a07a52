namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Holds the token type and the access token as plain strings.
    /// Holds the token values returned by Google sign-in. ExpiresIn is kept as a string.
    /// </summary>
    public class GoogleOAuthToken
    {
        public GoogleOAuthToken(string accessToken, string expireTime, string idToken)
        {
            AccessToken = accessToken;
            ExpiresIn = expireTime;
            IdToken = idToken;
        }

        public string TokenType { get; set; }
        public string AccessToken { get; set; }

        public string ExpiresIn { get; }

        public string IdToken { get; }
    }
}
