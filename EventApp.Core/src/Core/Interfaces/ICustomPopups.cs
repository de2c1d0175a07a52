using System;
using System.Threading.Tasks;

namespace EventApp.Core.Interfaces;

/// <summary>
/// Custom alert and action sheet dialogs.
/// </summary>
public interface ICustomPopups
{
    /// <summary>
    /// Displays a custom alert dialog with the specified title, message, and cancel button text.
    /// </summary>
    /// <param name="title">The title of the Alert.</param>
    /// <param name="message">The message of the Alert.</param>
    /// <param name="cancel">The accept button text of the Alert.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task DisplayCustomAlert(string title, string message, string cancel);

    /// <summary>
    /// Displays a custom modal action sheet with the specified title, cancel button text, destruction button text, and other buttons.
    /// </summary>
    /// <param name="title">The title of the Action Sheet.</param>
    /// <param name="cancel">The cancel button text of the Action Sheet.</param>
    /// <param name="destruction">The destruction button text of the Action Sheet.</param>
    /// <param name="buttons">The other buttons of the Action Sheet</param>
    /// <returns>Returns selected button's text or null as <see cref="string"/> if no text is specified.</returns>
    Task<string> DisplayCustomActionSheet(string title, string cancel, string destruction,
        params string[] buttons);

    /// <summary>
    /// Displays a custom modal alert dialog with the specified title, message, and buttons.
    /// </summary>
    /// <param name="title">The title of the Alert.</param>
    /// <param name="message">The message of the Alert.</param>
    /// <param name="accept">The accept button text of the Alert.</param>
    /// <param name="cancel">The cancel button text of the Alert.</param>
    /// <returns><see cref="bool"/> True if the accept button is pressed, false otherwise.</returns>
    Task<bool> DisplayCustomAlert(string title, string message, string accept, string cancel);
}
