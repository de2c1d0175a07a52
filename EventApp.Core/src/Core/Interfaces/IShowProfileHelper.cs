/*
 * Opens the profile page from a given page and passes along a fromChat string.
 */
namespace EventApp.Core.Interfaces;

public interface IShowProfileHelper
{
    void OpenProfilePage(Microsoft.Maui.Controls.Page p, string fromChat);
}
