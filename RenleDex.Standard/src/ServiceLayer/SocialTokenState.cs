namespace RenleDex.Standard.ServiceLayer
{
  /// <summary>
  /// Available is 0, so an unset state reads as available.
  /// </summary>
  public enum SocialTokenState
  {
    Available,
    Expired,
    NotAvailable,
    // The names the web chat (ChatWebActivity) checks.
    Success = Available,
    None = NotAvailable
  }
}
