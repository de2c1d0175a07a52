/*
 * Models a participant's key information as key and value pairs; the JsonIgnore attributes here
 * come from System.Text.Json and affect only that serializer.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Text.Json.Serialization;

namespace RenleDex.Standard.Model
{
    public class ParticipantKeyInformationData
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        /// <summary>
        /// Declared without an access modifier, so it is private and cannot be set from outside the
        /// class.
        /// </summary>
        [JsonIgnore]
        int eventid { get; set; }

        public string KeyValue { get; set; }
        public string KeyInformation { get; set; }
    }


    public class MyInformation
    {

        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        [ForeignKey(typeof(MyInformation))]
        [JsonIgnore]
        public int eventid { get; set; }
        
        /// <summary>
        /// ParticipantId and ParticipantOwningUserId are stored columns and are serialized
        /// normally.
        /// </summary>
        public int ParticipantId { get; set; }
        public string ParticipantOwningUserId { get; set; }

        /// <summary>
        /// This list property is marked Ignore, so SQLite-net does not try to store it as a
        /// column.
        /// </summary>
        [Ignore]
        public List<ParticipantKeyInformationData> ParticipantKeyInformationData { get; set; }

        
    }
}
