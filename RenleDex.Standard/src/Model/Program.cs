/*
 * Program items and their related records as delivered by a program sync and kept in SQLite-net
 * tables. RootProgramModel is the batch: program items, evaluation questions, tags, participant
 * questions and track data, with lists of deleted ids. ProgramItems owns ProgramMedia and
 * ProgramCustomCategories through one-to-many cascades, and ParticipantQuestions owns
 * ProgramQuestionOption rows the same way. Several values exist twice, as a JSON list marked
 * Ignore and as a comma-separated string column marked JsonIgnore, so a list is stored only when
 * it is copied into its string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using SQLiteNetExtensions.Attributes;
using SQLite;
using RenleDex.Standard.Interface;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// One program item keyed by the server-supplied Id with no auto-increment; EventId is kept out
    /// of JSON, so it is assigned locally before saving.
    /// </summary>
    public class ProgramItems : BaseVirtualMeetingModel, FilterGroups
    {
        
        #region ProgramItems
        [JsonIgnore]
        public int EventId { get; set; }
        public bool HasLinks { get; set; } 
        public bool HasMedia { get; set; } 

        [PrimaryKey]
        public int Id { get; set; }
        
        public string Title { get; set; } 
        public string Description { get; set; } 
        public DateTime StartDate { get; set; } 
        public DateTime EndDate { get; set; } 
        public string Modified { get; set; } 

        /// <summary>
        /// Cascade All lets recursive SQLiteNetExtensions operations write and read the
        /// ProgramMedia rows whose ProgramId matches this Id.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ProgramMedia> ProgramMedias { get; set; } 
        public string IconUrl { get; set; }

        public string Address { get; set; }
        public string City { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

		public string Location { get; set; }



		public bool ShowFeatureImageBelowTitle { get; set; }
		public string FeaturedImageUrl { get; set; }


		/// <summary>
		/// Linked through ProgramCustomCategories.programId in the same cascading way as
		/// ProgramMedias.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ProgramCustomCategories> LinkedCustomCategories { get; set; }

        /// <summary>
        /// Stored form of the evaluation ids; it is kept out of JSON, so it is empty after
        /// deserializing until it is built from EvaluationQuestionIds.
        /// </summary>
        [JsonIgnore]
        public string EvaluationCommaSeaparatedIds { get; set; }
        [Ignore]
        public List<string> EvaluationQuestionIds { get; set; }

        [JsonIgnore]
        public string TagsCommaSeaparatedIds { get; set; }

        /// <summary>
        /// Computed on each read and never stored or serialized. Example: "3,17" gives [3, 17], and
        /// null or empty gives an empty list. Convert.ToInt32 throws FormatException on a
        /// non-numeric part, including the empty part in "3,,17" or after a trailing comma.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public List<int> Tags { get {
                if (!string.IsNullOrEmpty(TagsCommaSeaparatedIds)) {
                    return TagsCommaSeaparatedIds.Split(',').Select(x => Convert.ToInt32(x)).ToList();
                }
                else {
                    return new List<int>();
                }
            } 
        }
        /// <summary>
        /// Received in JSON but not stored; Tags reads TagsCommaSeaparatedIds, not this list.
        /// </summary>
        [Ignore]
        public List<string> TagIds { get; set; }

        [JsonIgnore]
        public string QuestionCommaSeparatedIds { get; set; }

        [Ignore]
        public List<string> ProgramQuestionIds { get; set; }

        /// <summary>
        /// Like MyProgram and IsEvaluated below, this is a stored column that JSON neither fills
        /// nor writes, so server data never resets it.
        /// </summary>
        [JsonIgnore]
        public bool IsManuallyAdded { get; set; } 

        public string Track { get; set; }


        [JsonIgnore]
        public bool MyProgram { get; set; }

        [JsonIgnore]
        public bool IsEvaluated { get; set; }

		public bool HideEndTimeDuration { get; set; }
		public string MainMediaUrl { get; set; }

		[Ignore]
		public List<string> ParticipantGroups { get; set; }
		/// <summary>
		/// Stored counterpart of ParticipantGroups, kept out of JSON and empty rather than null by
		/// default.
		/// </summary>
		[JsonIgnore]
		public string ParticipantstringGroups { get; set; } = string.Empty;

        public bool DisplayGroupInfoInApp { get; set; }

        public  bool IsSessionChatEnabled { get; set; }

        /// <summary>
        /// Neither stored nor serialized, so it goes back to false on every load.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool IsUnreadProgramMessage { get; set; }

        #endregion
    }

    public class EvaluationQuestions
    {

        /// <summary>
        /// Id is the key for both SQLite-net and DataAnnotations.
        /// </summary>
        [PrimaryKey, Key]
        public int Id { get; set; }
        public int SortOrder { get; set; }
        public string Question { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Parses Type by enum member name on each read, case-sensitive; a null Type throws
        /// ArgumentNullException and an unknown name throws ArgumentException. The empty setter
        /// discards assignments.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public EvaluationQuestionType EvaluationType { get { return (EvaluationQuestionType)Enum.Parse(typeof(EvaluationQuestionType), Type); } set { } }
        public bool Anynomous { get; set; }
        public int EventId { get; set; }
        public bool IsDeleted { get; set; }
        public string Modified { get; set; }

		public string Answer { get; set; }

        /// <summary>
        /// Answer starts empty rather than null.
        /// </summary>
        public EvaluationQuestions()
        {
            Answer = string.Empty;
        }
    }

    public class Tags
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string TagName { get; set; }
        public int EventId { get; set; }
        
        /// <summary>
        /// Not stored, so a loaded tag always starts unchecked.
        /// </summary>
        [Ignore]
        public bool IsCheck { get; set; }
    }

    public class ParticipantQuestions
    {
        [PrimaryKey]
        public int id { get; set; }
        public string questionTitle { get; set; }
        public string typeName { get; set; }
        public int typeId { get; set; }
        public bool isAnonymous { get; set; }
        public bool isRequired { get; set; }
        public bool isDeleted { get; set; }
        public string AddedDate { get; set; }
        public string AddedBy { get; set; }
        public string ModifiedDate { get; set; }
        public string ModifiedBy { get; set; }
        public int ApplicationInstanceId { get; set; }
        public int ApplicationId { get; set; }
        public int SortOrder { get; set; }
        public string status { get; set; }
        public int ProgramResponseCount { get; set; }
        public bool globalProgramQuestion { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ProgramQuestionOption> programQuestionOptions { get; set; }

        [JsonIgnore]
        public int EventId { get; set; }

        /// <summary>
        /// Casts the stored ProgramQuestionType integer; an undefined number yields an unnamed enum
        /// value rather than an error. The setter discards assignments.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public ProgramQuestionType Type { get { return (ProgramQuestionType)ProgramQuestionType; } set { } }
        public int ProgramQuestionType { get; set; }
    }

    /// <summary>
    /// Deserialized program sync batch; eventId is kept out of JSON and has to be set by the
    /// receiver.
    /// </summary>
    public class RootProgramModel
    {
        public int TotalProgramItems { get; set; }
        public DateTime RequestTime { get; set; }

        #region ProgramItem
        public List<ProgramItems> ProgramItems { get; set; }

        public List<EvaluationQuestions> EvaluationQuestions { get; set; }
        /// <summary>
        /// Removed programs, tracks and evaluation questions arrive as bare id lists, apart from
        /// the changed records.
        /// </summary>
        public List<int> DeletedPrograms { get; set; }
        public List<int> DeletedTrackInformations { get; set; }
        public List<int> DeletedEvaluationQuestions { get; set; }
        public List<Tags> Tags { get; set; }
        public List<ParticipantQuestions> ParticipantQuestions { get; set; }
        public List<TrackInformations> TrackInformations { get; set; }
        #endregion

        [JsonIgnore]
        public int eventId { get; set; }


    }

    public class ProgramMedia
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int evenId { get; set; }
        public bool IsImage { get; set; }
        public bool IsVideo { get; set; }
        public int ProgramMediaId { get; set; }

        /// <summary>
        /// Links the media row to its owning ProgramItems row; the row key is the server Id, and
        /// evenId is a separate column.
        /// </summary>
        [ForeignKey(typeof(ProgramItems))]
        public int ProgramId { get; set; }
        public string Url { get; set; }
        public string ThumbUrl { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }
    
    /// <summary>
    /// The key is a local auto-increment, so a category linked to two programs gives two rows, each
    /// tied to its parent by programId.
    /// </summary>
    public class ProgramCustomCategories
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int eventId { get; set; }
        [ForeignKey(typeof(ProgramItems))]
        public int programId { get; set; }
        public int CustomCategoryId { get; set; }
        public string Title { get; set; }
        public string IconUrl { get; set; }
        public int FolderId { get; set; }
        public bool IsPinnedFolder { get; set; }
        /// <summary>
        /// Not stored; it goes back to false on load.
        /// </summary>
        [Ignore]
        public bool IsFullImage { get; set; }
    }

    public class QuestionType
    {
        public int Id { get; set; }
        public string QuestionTypeName { get; set; }
    }
    public class ProgramQuestionOption
    {
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// The ParticipantQuestions cascade gathers its options through this foreign key.
        /// </summary>
        [ForeignKey(typeof(ParticipantQuestions))]
        public int ProgramQuestionId { get; set; }
        public int SortOrder { get; set; }
        public string OptionName { get; set; }
    }
}
