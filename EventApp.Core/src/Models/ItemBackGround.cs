/*
 * Byte-sized background states for an answer item. They combine answered or not and selected or
 * not, and some also carry correct or incorrect.
 */
namespace EventApp.Models
{
    public enum ItemBackGround : byte
    {
        Unanswered = 0,
        UnansweredSelected = 1,
        AnsweredSelected = 2,
        AnsweredUnselected = 3,
        AnsweredUnselectedCorrect = 4,
        AnsweredSelectedCorrect = 5,
        AnsweredSelectedInCorrect = 6,
        AnsweredUnselectedCorrect2 = 7
    }
}
