using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;

namespace UserStateManagement.Standard.Helpers
{
    /// <summary>
    /// Keeps the user's activity in an event (saved sessions, answers, favourites, notes) in step
    /// with the state service at {BaseUrl}/api/UserState/{eventId}, sending the auth token as the
    /// auth query parameter and the app's key in the X-Api-Key header.
    /// </summary>
    public class StateManager : IUserStateManagement
    {
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// When each event's state was last fetched in this process, for the polling interval.
        /// </summary>
        private static readonly ConcurrentDictionary<int, DateTime> lastFetched = new ConcurrentDictionary<int, DateTime>();
        private readonly StateManagerParams stateParams;

        public StateManager(StateManagerParams stateManagerParams)
        {
            stateParams = stateManagerParams;
        }

        /// <summary>
        /// Sends the whole local state (POST) and stores the guid, stamp and polling interval the
        /// service answers with.
        /// </summary>
        public async Task<bool> PostStateEntityToServer(string authToken, int eventId)
        {
            var state = await stateParams.LocalDb.ReadUserStateFromDB(eventId).ConfigureAwait(false);
            if (state == null)
            {
                return false;
            }
            var content = new StringContent(JsonConvert.SerializeObject(state), Encoding.UTF8, "application/json");
            var response = Parse(await Send(HttpMethod.Post, authToken, eventId, string.Empty, content).ConfigureAwait(false));
            if (response?.EventUserStateObject == null)
            {
                return false;
            }
            await stateParams.LocalDb.WriteUserStateToDB(response, eventId).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Fetches the service's state (GET), passing the stamp of the local copy so the service can
        /// tell whether it changed, and writes it locally. Within the polling interval of the last
        /// fetch for the event nothing is asked and false is returned.
        /// </summary>
        public async Task<bool> GetStateEntityFromServer(string authToken, int eventId)
        {
            int interval = await stateParams.LocalDb.GetPollingTimeInterval(eventId).ConfigureAwait(false);
            if (interval > 0 && lastFetched.TryGetValue(eventId, out var last) && DateTime.UtcNow - last < TimeSpan.FromSeconds(interval))
            {
                return false;
            }
            string lastModified = await stateParams.LocalDb.GetLastModifiedDate(eventId).ConfigureAwait(false);
            var response = Parse(await Send(HttpMethod.Get, authToken, eventId, "&lastModified=" + Uri.EscapeDataString(lastModified ?? string.Empty), null).ConfigureAwait(false));
            if (response == null)
            {
                return false;
            }
            lastFetched[eventId] = DateTime.UtcNow;
            await stateParams.LocalDb.WriteUserStateToDB(response, eventId).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Deletes the user's state for the event on the service (DELETE); the local copy is left
        /// alone.
        /// </summary>
        public async Task<bool> ClearDataFromServer(string authToken, int eventId)
        {
            return await Send(HttpMethod.Delete, authToken, eventId, string.Empty, null).ConfigureAwait(false) != null;
        }

        /// <summary>
        /// Returns the reply's body, or null when the service is unreachable or answers with an
        /// error status.
        /// </summary>
        private async Task<string> Send(HttpMethod method, string authToken, int eventId, string query, HttpContent content)
        {
            try
            {
                using var request = new HttpRequestMessage(method, $"{stateParams.BaseUrl.TrimEnd('/')}/api/UserState/{eventId}?auth={Uri.EscapeDataString(authToken)}{query}");
                request.Headers.Add("X-Api-Key", stateParams.ApiKey);
                request.Content = content;
                using var response = await client.SendAsync(request).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                Console.WriteLine("State service error: " + ex.Message);
                return null;
            }
        }

        private static EventUserStateResponse Parse(string json)
        {
            try
            {
                return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<EventUserStateResponse>(json);
            }
            catch (JsonException ex)
            {
                Console.WriteLine("State service reply not readable: " + ex.Message);
                return null;
            }
        }
    }
}
