namespace EventApp.Core.HelperClasses;

/// <summary>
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

    public string AccessToken { get; }

    public string ExpiresIn { get; }

    public string IdToken { get; }
}
