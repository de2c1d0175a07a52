/*
 * An information item that serves as both the JSON model and a SQLite row. Members marked [Ignore]
 * travel in JSON but get no column. Members marked [JsonIgnore] are stored but not exchanged as
 * JSON. Media and linked programs are child tables with CascadeOperation.All, so
 * SQLiteNetExtensions' WithChildren calls save, load and delete them together with the item.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard.Model
{
    public class CustomCategoryItem: BaseVirtualMeetingModel, Interface.FilterGroups
    {
        /// <summary>
        /// Not present in JSON, so it has to be assigned locally before the item is stored.
        /// </summary>
        [JsonIgnore]
        public int EventId { get; set; }
        public bool HasLinks { get; set; }
        public bool HasMedia { get; set; }
        /// <summary>
        /// Not auto-incremented: the id has to come from the incoming data.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Modified { get; set; }
        public DateTime Created { get; set; }
        [Ignore]
        public object CreatedBy { get; set; }
        public string IconUrl { get; set; }
        public string FeaturedImageUrl { get; set; }
        [Ignore]
        public object FeaturedOrginalImageUrl { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<CustomCategoryMedia> CustomCategoryMedias { get; set; }
        [Ignore]
        public List<object> CustomCategoryLinks { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int SortOrder { get; set; }
        public string ContentType { get; set; }
        public string ContentUrl { get; set; }
        public string Group { get; set; }
        public bool ShowFeatureImageBelowTitle { get; set; }
        [Ignore]
        public CategoryFolder CategoryFolder { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<LinkedProgram> LinkedPrograms { get; set; }
        [Ignore]
        public List<int> LinkedParticipantsIds { get; set; }
        [JsonIgnore]
        public string LinkedParticipantsIdsString { get; set; }
        [JsonIgnore]
        public string ParticipantstringGroups { get; set; } = string.Empty;
        [Ignore]
        public List<string> ParticipantGroups { get; set; }
        [JsonIgnore]
        public int? LinkedCategoryFolderId { get; set; }
        /// <summary>
        /// Computed, so it is neither stored nor serialized. ContentType "ExternalUrl" with a
        /// non-blank ContentUrl gives true; "ExternalUrl" with a blank url gives false; a blank
        /// type gives null. The match is case-sensitive, so "externalurl" gives false.
        /// </summary>
        [JsonIgnore, Ignore]
        public bool? IsExternalInformation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.ContentType))
                {
                    return null;
                }
                else if(ContentType.Equals("ExternalUrl") && !string.IsNullOrWhiteSpace(this.ContentUrl))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public string Company { get; set; }

        public string JobTitle { get; set; }

        public bool IsFullImage { get; set; }
    }

    /// <summary>
    /// Wraps a batch of items with the time of the request, a total count, and the ids listed in
    /// DeletedCustomCategories.
    /// </summary>
    public class RootInformation
    {
        public DateTime RequestTime { get; set; }
        public int TotalCustomCategories { get; set; }
        public List<CustomCategoryItem> CustomCategoryItems { get; set; }
        public List<int> DeletedCustomCategories { get; set; }
    }
}
