/*
 * Single-method hook that toggles the left menu.
 */
namespace EventApp.Core.Interfaces;

public interface ILeftMenuManager
{
    void ToggleMenu();
}
