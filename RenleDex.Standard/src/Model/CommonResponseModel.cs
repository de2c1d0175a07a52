/*
 * Response that holds its Success value as a string, not a bool.
 */
namespace RenleDex.Standard.Model
{
    public class CommonResponseModel
    {
        public string Success { get; set; }
    }
}
