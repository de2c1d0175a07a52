/*
 * Opens a participant's profile information, chosen by id, from a given page.
 */
using Microsoft.Maui.Controls;

namespace EventApp.Core.Interfaces;

public interface IUserProfileInformationHelper
{
    void OpenUserProfileInformation(int participantId, Page p);
}
