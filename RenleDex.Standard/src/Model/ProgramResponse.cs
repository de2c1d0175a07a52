/*
 * Answers to program questions: each stored row holds one OptionId, while OptionIds carries
 * several options in JSON but is not stored; the local id is kept out of JSON.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    public class ProgramQuestionResponse
    {
        [JsonIgnore,PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int ProgramQuestionId { get; set; }
        public int ProgramId { get; set; }
        public string Text { get; set; }
        [JsonIgnore]
        public int OptionId { get; set; }
        [Ignore]
        public List<int> OptionIds { get; set; }
    }
    /// <summary>
    /// A table whose only column is the question id as key, so it holds at most one row per
    /// question.
    /// </summary>
    public class ProgramQuestionResponseIdWithClearTime
    {
        [PrimaryKey]
        public int ProgramQuestionId { get; set; }
    }
}
