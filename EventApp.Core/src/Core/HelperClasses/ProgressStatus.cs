/*
 * Stages of a task, from not started yet to completed or failed, stored in one byte.
 */
namespace EventApp.Core.HelperClasses;

public enum ProgressStatus : byte
{
    NotStartedYet = 0x00,
    InProgress = 0x01,
    Completed = 0x02,
    Failed = 0x03
}
