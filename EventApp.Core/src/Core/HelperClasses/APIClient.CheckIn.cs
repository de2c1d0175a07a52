using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using EventApp.Core.Interfaces;
using EventApp.Core.Model;
using Newtonsoft.Json;
using RenleDex.Standard.Api;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Check-in and scan calls of the QR scanner. A scan answers "success" when the server took the
    /// code, the server's reason when it refused it ("failed" without one), and "retry" when the
    /// server could not be reached, as GetBrandList does.
    /// </summary>
    public partial class APIClient : IApiClient
    {
        /// <summary>
        /// Checks the session's participant in at the session's event. Not successful when the
        /// server refused or could not be reached.
        /// </summary>
        public async Task<SelfCheckInResponseModel> ParticipantSelfCheckIn(string AuthToken)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(BaseUrl() + "/Participant/ParticipantSelfCheckIn", new FormUrlEncodedContent(new Dictionary<string, string> { { "auth", AuthToken } })).ConfigureAwait(false);
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<SelfCheckInResponseModel>(json)) ?? new SelfCheckInResponseModel();
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("APIClient ParticipantSelfCheckIn Error : " + e.Message);
                return new SelfCheckInResponseModel();
            }
        }

        /// <summary>
        /// The legacy menu's check-in button: checking in is the participant's self check-in, true when
        /// the server took it. The server has no check-out, so that answers false.
        /// </summary>
        public async Task<bool> SetCheckInStatus(string AuthToken, bool checkedIn)
        {
            return checkedIn && (await ParticipantSelfCheckIn(AuthToken).ConfigureAwait(false)).Success;
        }

        /// <summary>
        /// A code the participant scanned at the event (its check-in code).
        /// </summary>
        public Task<string> ParticipantScan(string value, string AuthToken)
        {
            return Scan("/Participant/ParticipantScan", new Dictionary<string, string> { { "auth", AuthToken }, { "value", value } });
        }

        /// <summary>
        /// A web page's code (its GUID) scanned to open the module on that page as this participant.
        /// </summary>
        public Task<string> ParticipantScan(string AuthToken, WebAccessModel webAccessModel)
        {
            var form = webAccessModel.ToKeyValue();
            form.Add("auth", AuthToken);
            return Scan("/WebAccess/ParticipantScan", form);
        }

        public Task<Participant> GetParticipantInfo(string AuthToken, int EventId)
        {
            return ParticipantsAPI.GetInstance(DBFactory.DBManagerParams).GetMyParticipantInfo(AuthToken, EventId);
        }

        private static async Task<string> Scan(string path, Dictionary<string, string> form)
        {
            RenleDex.Standard.Model.ResponseModel result;
            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(BaseUrl() + path, new FormUrlEncodedContent(form)).ConfigureAwait(false);
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    result = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<RenleDex.Standard.Model.ResponseModel>(json);
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("APIClient " + path + " Error : " + e.Message);
                return "retry";
            }
            if (result?.Success == true)
            {
                return "success";
            }
            return string.IsNullOrEmpty(result?.ErrorMessage) ? "failed" : result.ErrorMessage;
        }
    }
}
