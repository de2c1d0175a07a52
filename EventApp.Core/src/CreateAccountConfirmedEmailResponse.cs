/*
 * Carries a success flag, an error code string and a username.
 */
namespace EventApp;

public class CreateAccountConfirmedEmailResponse
{
	public bool Success { get; set; }
	
	public string ErrorCode { get; set; }
	
	public string Username { get; set; }
}
