using EventApp.Core.Model;
using RenleDex.Standard.DB;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// The event's live stream settings, as the event list stored them.
    /// </summary>
    public partial class SQLClient
    {
        /// <summary>
        /// The live stream of the event, or null when the event has none stored.
        /// </summary>
        public LiveStreaming GetLiveStreamingInfoForEvent(int eventId)
        {
            var dto = EventSQLClient.GetInstance(DBFactory.DBManagerParams).GetLiveStreamingInfoForEvent(eventId).Result;
            if (dto == null)
            {
                return null;
            }
            return new LiveStreaming
            {
                EventId = eventId,
                EnableLiveStreaming = dto.EnableLiveStreaming,
                LiveStreamingStartDate = dto.LiveStreamingStartDate,
                LiveStreamingEndDate = dto.LiveStreamingEndDate,
                LiveStreamingStartDateUtc = dto.LiveStreamingStartDateUtc,
                LiveStreamingEndDateUtc = dto.LiveStreamingEndDateUtc,
                LiveStreamingAccessCode = dto.LiveStreamingAccessCode,
                EnableWebAccessToStream = dto.EnableWebAccessToStream,
                LiveStreamType = dto.LiveStreamType,
                LiveStreamData = dto.LiveStreamData,
                LiveStreamBaseLink = dto.LiveStreamBaseLink,
            };
        }
    }
}
