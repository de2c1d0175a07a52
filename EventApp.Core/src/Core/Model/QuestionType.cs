/*
 * Pairs a question type id with its name.
 */
namespace EventApp.Core.Model
{
    public class QuestionType
    {
        public int Id { get; set; }
        public string QuestionTypeName { get; set; }
    }
}
