using System;

namespace EventApp.Core.VirtualTableModels
{
    /// <summary>
    /// A row of the full-text search: what kind of item it is, its row number and item id, and what
    /// the list shows of it. A person's row has its name in FirstName and LastName and no Title.
    /// </summary>
    public class ProgramVT
    {
        public VTType type { get; set; }
        public DialogueType dialogueType { get; set; }
        public int rowid { get; set; }
        public int programItemId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string IconUrl { get; set; }
        public DateTime StartDate { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
