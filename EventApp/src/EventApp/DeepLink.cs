/*
 * Holds three string values: event id, app access code and user id.
 */
namespace EventApp;

public class DeepLink
{
    public string EventId { get; set; }
    public string AppAccessCode { get; set; }
    public string UserId { get; set; }
}
