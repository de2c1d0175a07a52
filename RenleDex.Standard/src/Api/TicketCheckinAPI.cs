using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.Api
{
    /// <summary>
    /// The participant's ticket for the event: checks the participant in on the server and keeps the
    /// ticket it answers with (e-mail, QR code, ticket types) as the event's one stored ticket, which
    /// the ticket screen shows when offline.
    /// </summary>
    public class TicketCheckinAPI : BaseAPIClient
    {
        static TicketCheckinAPI Instance;

        public static TicketCheckinAPI GetInstance(DBManagerParams mParams)
        {
            Instance = new TicketCheckinAPI(mParams);
            return Instance;
        }

        TicketCheckinAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            AppCode = mParams.AppCode;
            platform = mParams.Platform;
            DBClient = new DatabaseFactory(mParams: mParams).RenleDexDbClient;
        }

        /// <summary>
        /// An empty ticket (no attachment) when the request fails; the stored one is then left as it
        /// was.
        /// </summary>
        public async Task<TicketCheckIn> ParticipantCheckIn(string authToken, int eventId)
        {
            try
            {
                var postParams = new Dictionary<string, string> { { "auth", authToken }, { "eventId", eventId.ToString() } };
                var ticket = await MakeRequest<TicketCheckIn>($"{BaseUrl}/Ticket/ParticipantCheckIn", "POST", postParams);
                if (ticket?.TicketAttachment != null)
                {
                    ticket.EventId = eventId;
                    // The event's previous ticket goes with its ticket types, so they are not kept twice;
                    // the new ticket types are inserted, so each gets its own id.
                    DBClient.DeleteRecordsWithChildren<TicketCheckIn>(t => t.EventId == eventId, ConstantsHelper.TicketStoreName);
                    DBClient.AddRecord(ticket, ConstantsHelper.TicketStoreName);
                    return ticket;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in ParticipantCheckIn " + ex.Message);
            }
            return new TicketCheckIn { EventId = eventId };
        }
    }
}
