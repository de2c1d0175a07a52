/*
 * Keeps one leaderboard row in SQLite under its own auto-increment id, tied by eventid to
 * EventLeaderboard; the name, icon, company and title fields are neither stored nor serialized and
 * exist only in memory.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
	public class LeaderboardParticipant
	{

		[PrimaryKey, AutoIncrement]
		public int id { get; set; }

		public int ParticipantId { get; set; }
		public int Rank { get; set; }
		public int Points { get; set; }

		[ForeignKey(typeof(EventLeaderboard))]
		public int eventid { get; set; }


		#region FormatedFields


		/// <summary>
		/// Ignore plus JsonIgnore means this value is lost on every reload and must be filled again
		/// before display.
		/// </summary>
		[Ignore,JsonIgnore]
		public string FirstName { get; set; }

		[Ignore,JsonIgnore]
		public string LastName { get; set; }

		[Ignore,JsonIgnore]
		public string IconUrl { get; set; }

		[Ignore,JsonIgnore]
		public string Company { get; set; }

		[Ignore, JsonIgnore]
		public string Title { get; set; }

		#endregion
	}
}
