/*
 * Display values for one recent-activity line: interaction text, elapsed-time text, post id, and
 * the author's image or initials.
 */
namespace EventApp.Core.Model
{
    public class RecentActivityNewModel
    {

        public string InteractionString { get; set; }
        public string TimeSinceLastPost { get; set; }
        public string PostId { get; set; }
        public string ParticipantInitials { get; set; }
        public string ParticipantImage { get; set; }
        public bool HasNoParticipantImage { get; set; }
    }
}
