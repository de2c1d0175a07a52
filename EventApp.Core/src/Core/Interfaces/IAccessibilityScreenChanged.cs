/*
 * Contract for telling accessibility services that the content of the screen has changed.
 */
namespace EventApp.Core.Interfaces;

public interface IAccessibilityScreenChanged
{
    void ScreenChanged();
}
