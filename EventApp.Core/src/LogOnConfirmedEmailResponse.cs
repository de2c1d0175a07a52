/*
 * Carries a validity flag, error message, session identifier and two boolean flags about the
 * account.
 */
namespace EventApp;

public class LogOnConfirmedEmailResponse
{
    public bool Valid { get; set; }
    public string ErrorMessage { get; set; }

	
	public string SessionIdentifier { get; set; }
	
	public bool IsApplicationAdmin { get; set; }
	
	public bool AuthIsMissingInstanceId { get; set; }
}
