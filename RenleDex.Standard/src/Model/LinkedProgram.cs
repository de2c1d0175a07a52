/*
 * A program linked to a CustomCategoryItem, stored under its own auto-increment Id;
 * CustomCategoryItemId is kept out of JSON, so it has to be set locally after deserializing.
 */
using SQLite;
using System;
using Newtonsoft.Json;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    public class LinkedProgram
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Identifies the program itself and is separate from the row Id.
        /// </summary>
        public int ProgramId { get; set; }

        [ForeignKey(typeof(CustomCategoryItem)), JsonIgnore]
        public int CustomCategoryItemId { get; set; }
        public string Title { get; set; }
        public string IconUrl { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool HideEndTimeDuration { get; set; }
    }
}
