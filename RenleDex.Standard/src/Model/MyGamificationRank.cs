/*
 * Keeps the participant's rank and points per event; eventid is both key and foreign key, so there
 * is one row per event, and JSON Rank and Points fill MyRank and MyPoints.
 */
using RenleDex.Standard.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    public class MyGamificationRank
	{
		[PrimaryKey,ForeignKey(typeof(EventLeaderboard))]
		public int eventid { get; set; }

		public int ParticipantId { get; set; }

		[JsonProperty("Rank")]
		public int MyRank { get; set; }

		[JsonProperty("Points")]
		public int MyPoints { get; set; }

		/// <summary>
		/// Cascade All lets SQLiteNetExtensions recursive reads and writes include the
		/// ParticipantGamificationPoint rows with a matching eventid.
		/// </summary>
		[OneToMany(CascadeOperations =CascadeOperation.All)]
		public List<ParticipantGamificationPoint> ParticipantGamificationPoints { get; set; }

	}

}
