/*
 * Results of a participant lookup or delete: exists, missing, deleted, or an error occurred.
 */
namespace EventApp.Core.HelperClasses;

public enum ParticipantStatusTypeEnum
{
    ParticipantExists,
    ParticipantNotExists,
    ParticipantDeletedSuccessfully,
    ErrorOccured
}
