/*
 * Holds a privacy policy's text, id and new-policy flag, plus an error flag and message.
 */
namespace EventApp.Core.Model
{
    public class PrivatePolicyInformation
    {

        public bool NewPolicy { get; set; }
        public string Policy { get; set; }
        public int PolicyId { get; set; }

        public bool ErrorOccured { get; set; }
        public string ErrorMessage { get; set; }

    }
}
