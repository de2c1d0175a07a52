using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyInformation = EventApp.Core.Model.MyInformation;

namespace EventApp.Core.HelperClasses
{
    public partial class APIClient
    {
        /// <summary>
        /// Fetches the participant's own information for the event (002's EventExtraInformationAPI)
        /// and keeps its rows for the participant. Nothing is kept when the server could not be
        /// reached or refused.
        /// </summary>
        public async Task GetMyInformation(string auth, int eventId)
        {
            var info = await RenleDex.Standard.Api.EventExtraInformationAPI.GetInstance(DBFactory.DBManagerParams).GetMyEventExtraInformation(auth, eventId).ConfigureAwait(false);
            if (info == null || info.ParticipantId == 0)
            {
                return;
            }
            var rows = (info.ParticipantKeyInformationData ?? new List<RenleDex.Standard.Model.ParticipantKeyInformationData>())
                .Select(x => new MyInformation { participantId = info.ParticipantId, KeyValue = x.KeyValue, KeyInformation = x.KeyInformation })
                .ToList();
            (_sqlClient ?? SQLClient.getInstance()).SaveMyInformation(eventId, info.ParticipantId, rows);
        }
    }
}
