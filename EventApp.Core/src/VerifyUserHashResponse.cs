/*
 * Nests a user id, session identifier and hash-validity flag inside an outer result that adds its
 * own success flag.
 */
namespace EventApp;

public class VerifyUserHashDetails
{
	public string UserId { get; set; }
	public string SessionIdentifier { get; set; }
	public bool IsValidHash { get; set; }		
}

public class VerifyUserHashResponse
{
    public bool Success { get; set; }
	
	public VerifyUserHashDetails UserDetails { get; set; }		

}
