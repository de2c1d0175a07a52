/*
 * Data models for group-selection questions and their answer options, used both as SQLite rows and
 * as JSON payloads. A sync reply carries changed questions, each owning its options through the
 * GroupSelectionId foreign key and a cascading one-to-many link, plus the ids of questions to
 * delete locally. Answer requests send the chosen option for one question, and the response
 * returns a status, updated options and a failure reason text that is turned into an enum on read.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// Sync reply: changed selections plus ids to remove locally.
    /// </summary>
    public class GroupSelection
    {
        /// <summary>
        /// Kept with the reply so the caller can tell when the server built this set of changes.
        /// </summary>
        public DateTime RequestTime { get; set; }
        public List<GroupSelections> GroupSelections { get; set; }
        public List<int> DeletedGroupSelections { get; set; }
    }
    public class GroupSelections
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string ApplicationInstance { get; set; }
        public string Title { get; set; }
        public bool IsRequired { get; set; }
        public bool HasDeadline { get; set; }
        public DateTime? AvailableTillUTC { get; set; }
        public int SortOrder { get; set; }
        public bool IsEditable { get; set; }
        public DateTime? LastUpdatedUTC { get; set; }
        /// <summary>
        /// With the extension library's WithChildren calls, the cascade inserts, reads and deletes
        /// options together with their question.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<GroupSelectionOptions> GroupSelectionOptions { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Local answer state, kept out of the JSON.
        /// </summary>
        [JsonIgnore]
        public int AnswredOptionId { get; set; }
        /// <summary>
        /// Neither stored nor serialized; it resets to false on each load.
        /// </summary>
        [JsonIgnore]
        [Ignore] public bool AllOptionsIsDisable { get; set; } = false;
        public DateTime? CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
        /// <summary>
        /// Unlike AllOptionsIsDisable, these two flags have JsonIgnore but no Ignore, so they are
        /// saved in SQLite yet never sent or received.
        /// </summary>
        [JsonIgnore]
        public bool IsSkippedQuestion { get; set; } = false;
        [JsonIgnore]
        public bool IsQuestionVisited { get; set; } = false;
    }
    /// <summary>
    /// Linked to its question through GroupSelectionId for the cascade on GroupSelections.
    /// </summary>
    public class GroupSelectionOptions
    {
        [PrimaryKey]
        public int Id { get; set; }
        [ForeignKey(typeof(GroupSelections))]
        public int GroupSelectionId { get; set; }
        public int AssignedGroupId { get; set; }
        public string AssignedGroupName { get; set; }
        public bool IsLimitSeat { get; set; }
        public int LimitSeatQuantity { get; set; }
        public string ResponseOptionTitle { get; set; }
        public int SortOrder { get; set; }
        public bool IsDeleted { get; set; }
        public int RegistrationQuestionOptionId { get; set; }
        /// <summary>
        /// Screen state only: not stored and not sent.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool IsSelected { get; set; } = false;
        [JsonIgnore]
        [Ignore]
        public bool IsDisable { get; set; } = false;
        /// <summary>
        /// Unlike the flags around it, SeatsLeft is both stored and serialized.
        /// </summary>
        public int SeatsLeft { get; set; }
        /// <summary>
        /// Never stored or deserialized, so it stays null after a load until code fills it in.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public AssignedGroup AssignedGroup { get; set; }
    }
    public class AssignedGroup
    {
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// A plain int with no ForeignKey attribute, so no cascade loads or deletes AssignedGroup
        /// rows with their question.
        /// </summary>
        public int GroupSelectionId { get; set; }
        public string Name { get; set; }
        public int TotalParticipantCount { get; set; }
        public int InviteeGroupPrefixQuestionId { get; set; }
    }
    public class GroupSelectionRequest
    {
        /// <summary>
        /// Auth and Route travel in the request body alongside the participant and answer ids.
        /// </summary>
        public string Auth { get; set; }
        public string Route { get; set; }
        public int ParticipantId { get; set; }
        public int QuestionId { get; set; }
        public int SelectedOptionId { get; set; }
    }
    public class GroupQuestionRequest
    {
        public int QuestionId { get; set; }
        public int SelectedOptionId { get; set; }
    }
    public class GroupSelectionResponse
    {
        /// <summary>
        /// As the primary key, QuestionId allows at most one stored response row per question.
        /// </summary>
        [PrimaryKey]
        public int QuestionId { get; set; }
        public bool ResponseStatus { get; set; }
        /// <summary>
        /// Uses the same cascade as on GroupSelections, so its options are written and read
        /// together with the response.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<GroupSelectionOptions> GroupSelectionOption { get; set; }
        public string FailureReason { get; set; }
        /// <summary>
        /// Parses the FailureReason text into the enum on every read. Null or empty text gives the default value; unknown text throws.
        /// The empty setter lets serializers write without error.
        /// </summary>
        public FailureReason Type
        {
            // Enum.Parse here is case-sensitive, so text that matches a member name only when case
            // is ignored still throws.
            get => string.IsNullOrEmpty(FailureReason) ? default(FailureReason) : (FailureReason)Enum.Parse(typeof(FailureReason), FailureReason);
            set { }
        }
    }
    public class GroupSelectionQuestionResponse
    {
        /// <summary>
        /// Has no SQLite or JSON attributes, so every property is both stored and serialized.
        /// </summary>
        public int Id { get; set; }
        public int GroupSelectionId { get; set; }
        public int ResponseQuestionOptionId { get; set; }
        public int ParticipantId { get; set; }
        public string UserId { get; set; }
        public bool IsDeleted { get; set; }
    }
}
