/*
 * A SQLite row for one media entry, linked to its parent CustomCategoryItem through a foreign key.
 */
using SQLite;
using Newtonsoft.Json;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// An image or video attached to an information item.
    /// </summary>
    public class CustomCategoryMedia
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int CustomCategoryId { get; set; }

        /// <summary>
        /// Newtonsoft skips this key both when reading and when writing JSON, so it holds only what
        /// code assigns; SQLiteNetExtensions uses it to tie the row to its item.
        /// </summary>
        [ForeignKey(typeof(CustomCategoryItem)), JsonIgnore]
        public int CustomCategoryItemId { get; set; }
        public bool IsImage { get; set; }
        public bool IsVideo { get; set; }
        public string Url { get; set; }
        public string ThumbUrl { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }
}
