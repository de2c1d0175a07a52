/*
 * Participant records as received in a sync batch and as kept in SQLite. RootParticipantsObject
 * carries changed participants, deleted ids and a request time. Participant rows are keyed by Id,
 * while ApplicationId, ParticipantId, EventId, the list fields and the computed Headerkey and
 * FullName are not columns. GetParticipantDetails builds a reduced copy tied to one application.
 */
using SQLite;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenleDex.Standard.Model
{
    public class RootParticipantsObject
    {
        /// <summary>
        /// Deserialized with the batch, next to the changed participants and the deleted ids.
        /// </summary>
        public DateTime RequestTime { get; set; }
        public List<Participant> Participants { get; set; }
        /// <summary>
        /// Removed participants arrive as bare ids, apart from the Participants list.
        /// </summary>
        public List<int> DeletedParticipants { get; set; }

    }
    public class Participant
    {

        [PrimaryKey] 
        public int Id { get; set; }
		/// <summary>
		/// Not a column, so ApplicationId, ParticipantId and EventId below are empty or zero after
		/// loading from SQLite.
		/// </summary>
		[Ignore]
		public string ApplicationId { get; set; }
		public string OwningUserId { get; set; }
		[Ignore]
		public int ParticipantId { get; set; }
		[Ignore]
		public int EventId { get; set; }
		public string ModifiedUtc { get; set; }
		public string Company { get; set; }
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public string PhotoUrl { get; set; }
		public string IconUrl { get; set; }
		public string Phone { get; set; }
		public string Email { get; set; }
		public string TwitterHandle { get; set; }
		public string FacebookProfileId { get; set; }
		public string LinkedInPublicProfileUrl { get; set; }

        public string Notes { get; set; }
        public string Note { get; set; }
        public string Title { get; set; }
		public string Instagram { get; set; }
		public string Website { get; set; }
		public string UserHash { get; set; }
		
		[Ignore]
		public string Headerkey
		{
			get
			{
				// Example: FirstName "anna" gives "A"; a null or empty FirstName gives an empty
				// string even when LastName is set.
				if (!string.IsNullOrEmpty(FirstName))
				{
					return FirstName.Substring(0, 1).ToUpper();
				}
				return string.Empty;
			}
		}
		public bool IsFavorite { get; set; }
		public string LinkedInToken { get; set; }
		public string LinkedInId { get; set; }
        [Ignore]
        public List<string> Interests { get; set; }
		[Ignore]
		public List<string> ParticipantGroups { get; set; }

       	/// <summary>
       	/// Neither stored nor serialized; it starts as an empty string rather than null.
       	/// </summary>
       	[JsonIgnore]
		[Ignore]
		public string ParticipantstringGroups { get; set; } = string.Empty;


        [Ignore]
        public List<ParticipantInterest> ParticipantInterests { get; set; }

        [Ignore]
        public string FullName
        {
            get
            {
                // Whitespace-only LastName counts as missing: "Anna" with " " gives "Anna", with
                // "Berg" gives "Anna Berg"; a null FirstName with "Berg" gives " Berg", because
                // interpolation prints null as empty.
                return string.IsNullOrWhiteSpace(LastName) ? FirstName : $"{FirstName} {LastName}";
            }
        }
        /// <summary>
        /// Copies contact and profile fields into a new object carrying the given applicationId;
        /// Id, OwningUserId, Note, photo and icon URLs, the favorite flag and the LinkedIn fields
        /// stay at their defaults. ParticipantGroups points to the same list as the source, so
        /// changing one changes both. A null participant throws NullReferenceException.
        /// </summary>
        public static Participant GetParticipantDetails(Participant participant, string applicationId)
        {
            return new Participant()
            {
                ApplicationId = applicationId ,
                FirstName = participant.FirstName,
                LastName = participant.LastName,
                Company = participant.Company,
                Title = participant.Title,
                Email = participant.Email,
                Website = participant.Website,
                Phone = participant.Phone,
                LinkedInPublicProfileUrl = participant.LinkedInPublicProfileUrl,
                FacebookProfileId = participant.FacebookProfileId,
                Instagram = participant.Instagram,
                TwitterHandle = participant.TwitterHandle,
                Notes = participant.Notes,
                ParticipantGroups = participant.ParticipantGroups
            };
        }
	}

}
