/*
 * One stored answer to a program question. Id and OptionId stay local and out of JSON, while
 * OptionIds goes into JSON but not into the table.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace EventApp.Core.Model
{
    public class ProgramQuestionResponse
    {
        [JsonIgnore]
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
        public int ProgramQuestionId { get; set; }
        public int ProgramId { get; set; }
        public string Text { get; set; }
        [JsonIgnore]
        public int OptionId { get; set; }
        [Ignore]
        public List<int> OptionIds { get; set; }
    }
}
