/*
 * Which of two views is shown, question or response, in one byte; QuestionView is zero and the
 * default.
 */
namespace EventApp.Core.HelperClasses;

public enum ViewType : byte
{
    QuestionView = 0x00,
    ResponseView = 0x01
}
