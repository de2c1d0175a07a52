/*
 * Pairs an integer id with a dynamically typed value.
 */
namespace EventApp;

public class SegmentResponse
{
    	public int Id { get; set; }
	
    	public dynamic Value { get; set; }
	
}
