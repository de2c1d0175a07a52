/*
 * Reasons a request failed: a ticket limit was reached, or a server error occurred.
 */
namespace RenleDex.Standard.Model
{
  public enum FailureReason
  {
    TicketLimitReached,
    ServerErrror
  }
}
