/*
 * Identifies a web-access target by a GUID, module, event id and code, and an optional entity id.
 */
namespace EventApp.Core.Model
{
    public class WebAccessModel
    {
        public string GUID { get; set; }
        public string WebAccessModule { get; set; }
        public int EventId { get; set; }
        public string EventCode { get; set; }
        public int? EntityId { get; set; }
    }
}
