/*
 * Carries a success flag, error code, AccountResponseEnum value with accompanying text, and a
 * password string.
 */
namespace EventApp;

public class VerifyAccountConfirmedEmailResponse
{
	public bool Success { get; set; }
	
	public string ErrorCode { get; set; }
	
	public AccountResponseEnum AccountResponse { get; set; }
	
	public string AccountResponseText { get; set; }

    	public string Password { get; set; }
	
}
