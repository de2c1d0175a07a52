/*
 * Buttons a dialogue screen can show, each stored in one byte with values zero through eight.
 */
namespace EventApp.Core.HelperClasses;

public enum DialogueButtonType : byte
{
    ViewResponse = 0x00,
    AddResponse = 0x01,
    EditResponse = 0x02,
    ViewQuestion = 0x03,
    Cancel = 0x04,
    Submit = 0x05,
    Next = 0x06,
    Previous = 0x07,
    Finish = 0x08
}
