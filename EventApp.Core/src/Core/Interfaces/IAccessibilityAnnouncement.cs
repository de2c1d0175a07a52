/*
 * Contract for having a screen reader speak a given message aloud.
 */
namespace EventApp.Core.Interfaces;

public interface IAccessibilityAnnouncement
{
    void Announce(string message);
}
