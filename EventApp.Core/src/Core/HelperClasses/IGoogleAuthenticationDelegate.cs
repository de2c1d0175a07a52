/*
 * Callbacks for a Google sign-in: completion with a token, failure with a message and exception,
 * or cancellation.
 */
using System;

namespace EventApp.Core.HelperClasses;

public interface IGoogleAuthenticationDelegate
{
    void OnAuthenticationCompleted(GoogleOAuthToken token);
    void OnAuthenticationFailed(string message, Exception exception);
    void OnAuthenticationCanceled();
}
