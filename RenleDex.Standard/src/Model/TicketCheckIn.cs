/*
 * Ticket check-in data, one row per EventId, with its ticket types kept in a child table keyed by
 * EventId and saved together with it through cascade.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard.Model
{
    public class TicketCheckIn
    {
        [PrimaryKey]
        public int EventId { get; set; }
        public string Email { get; set; }
        public string TicketAttachment { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<TicketType> TicketType { get; set; }
    }
    public class TicketType
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Left out of JSON, so it is filled through the parent link rather than from the payload.
        /// </summary>
        [JsonIgnore]
        [ForeignKey(typeof(TicketCheckIn))]
        public int EventId { get; set; }
        public string TicketName { get; set; }
        public int TicketQuantity { get; set; }
    }
}
