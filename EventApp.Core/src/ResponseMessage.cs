/*
 * Pairs a Status with a dynamic Value whose type is resolved at run time.
 */
namespace EventApp
{
    public class ResponseMessage
    {
		public Status Status { get; set; }
		
		public dynamic Value { get; set; }		
    }
}
