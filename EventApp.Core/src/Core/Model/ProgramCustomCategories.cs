/*
 * One row per custom category assigned to a program within an event, with its own auto-increment
 * key.
 */
using SQLite;
namespace EventApp.Core.Model
{
    public class ProgramCustomCategories
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int eventId { get; set; }
        public int programId { get; set; }
        public int CustomCategoryId { get; set; }
        public string Title { get; set; }

    }
}
