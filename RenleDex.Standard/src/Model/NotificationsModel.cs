/*
 * The response to a confirmed-email log-on, whose ErrorMessage is typed object so any JSON shape
 * fits, and the chosen filter and sort for a notification list.
 */
namespace RenleDex.Standard.Model
{
    public class LogOnConfirmedEmailResponse
    {
        public bool Valid { get; set; }

        public object ErrorMessage { get; set; }

        public string SessionIdentifier { get; set; }

        public bool IsApplicationAdmin { get; set; }

        public bool AuthIsMissingInstanceId { get; set; }
    }

    public class NotificationFilterSortModel
    {
        public bool IsFilterApplied { get; set; }

        public FilterType SelectedFilterType { get; set; }

        public SortType SelectedSortType { get; set; }
    }
}
