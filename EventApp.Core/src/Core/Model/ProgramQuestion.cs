/*
 * Program questions and their options, stored locally and shaped for sending answers.
 * ProgramQuestion owns its options one-to-many through ProgramQuestionOption.ProgramQuestionId.
 * ProgramQuestionApiModel, Question and Option form the answer payload.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Newtonsoft.Json;
using EventApp.Core.HelperClasses;

namespace EventApp.Core.Model
{
    public class ProgramQuestion
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string QuestionTitle { get; set; }
        /// <summary>
        /// Reads ProgramQuestionType cast to the enum. The setter discards its value, so change
        /// ProgramQuestionType instead. An integer with no matching member still casts, giving an
        /// unnamed enum value.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public ProgramQuestionType Type { get{
                return (ProgramQuestionType)ProgramQuestionType;
            } set{
                
            } }
        public int ProgramQuestionType { get; set; }
        public bool IsAnonymous { get; set; }
        public bool IsRequired { get; set; }
        /// <summary>
        /// Stored in the table but left out of JSON.
        /// </summary>
        [JsonIgnore]
        public int EventId { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ProgramQuestionOption> ProgramQuestionOptions { get; set; }
    }

    public class ProgramQuestionOption
    {
        [PrimaryKey]
        public int Id { get; set; }
        [JsonIgnore]
        [ForeignKey(typeof(ProgramQuestion))]
        public int ProgramQuestionId { get; set; }
        public int SortOrder { get; set; }
        public string OptionName { get; set; }
    }
    public class ProgramQuestionApiModel
    {
        public string auth { get; set; }
        /// <summary>
        /// Read-only and always the name of ResponseType.program; Newtonsoft writes getter-only
        /// properties, so the value appears in the payload.
        /// </summary>
        public string route { get { return ResponseType.program.ToString(); } }
        public int participantId { get; set; }
        public int programId { get; set; }
        public List<Question> items { get; set; }
    }
    public class Question
    {
        public string type { get; set; }
        public int itemId { get; set; }
        public List<Option> data { get; set; }
        public string text { get; set; }
    }

    public class Option
    {
        public int id { get; set; }
    }
}
