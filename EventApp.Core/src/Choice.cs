/*
 * Holds an integer id together with a name string.
 */
namespace EventApp
{
    	public class Choice
    	{
        	public int Id { get; set; }
        	public string Name { get; set; }
    	}
}
