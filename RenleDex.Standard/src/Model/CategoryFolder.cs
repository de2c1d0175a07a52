/*
 * Holds one category folder as a SQLite-net row keyed by a caller-supplied Id that is not
 * auto-incremented, with EventId left out of JSON and the child icon URL list left out of the
 * table.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    public class CategoryFolder
    {
        [PrimaryKey]
        public int Id { get; set; }
        [JsonIgnore]
        public int EventId { get; set; }
        public string Name { get; set; }
        public string IconUrl { get; set; }
		public string IconUrlOriginal { get; set; }
		public bool PinnedToMenu { get; set; } 
        public int FontAwesomeIconId { get; set; } 
        public string FontAwesomeIconCode { get; set; }
        public string FontAwesomeIconName { get; set; }
        public int ApplicationId { get; set; }

		/// <summary>
		/// Not a table column, so this list is null after a folder is loaded from SQLite until code
		/// fills it.
		/// </summary>
		[Ignore]
		public List<string> ChildItemsIconsUrls { get; set; }

		public CategoryFolder()
        {
        }
        /// <summary>
        /// Sets only Id, Name and PinnedToMenu; every other member keeps its default of null, zero
        /// or false.
        /// </summary>
        public CategoryFolder(int _id, string _name, bool _pinnedToMenu)
        {
            Id = _id;
            Name = _name;
            PinnedToMenu = _pinnedToMenu; 
        }
    }
}
