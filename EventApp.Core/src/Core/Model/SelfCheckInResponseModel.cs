/*
 * Reports whether check-in succeeded and whether the user was already checked in.
 */
namespace EventApp.Core.Model
{
    public class SelfCheckInResponseModel
    {
        public bool Success { get; set; }
        public bool IsAlreadyCheckIn { get; set; }
    }
}
