using System.Collections.Generic;

namespace EventApp.Core.Model
{
    /// <summary>
    /// A response to dialogue items as the dialogue ingestor takes it: the session token, the route
    /// and the items answered.
    /// </summary>
    public class DialogueRequest
    {
        public string Auth { get; set; }
        public string Route { get; set; }
        public List<Item> Items { get; set; }
    }

    /// <summary>
    /// One answered item of a dialogue request.
    /// </summary>
    public class Item
    {
        public int ItemId { get; set; }
        public string Type { get; set; }
        public string Text { get; set; }
    }
}
