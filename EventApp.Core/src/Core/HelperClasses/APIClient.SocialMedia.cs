/*
 * Posts the auth token and event id as a form to the server's SocialMedia/GetNewsFeeds address and
 * reads the JSON reply as a list of feeds, each with its items. It then flattens the reply into
 * two lists for the SQL client's SaveNewsFeeds: feed rows tagged with the event id, and item rows
 * tagged with their feed's id. Any exception while sending or parsing gives "retry"; a non-success
 * status or a null reply gives "failed".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EventApp.Models;
using Newtonsoft.Json;

namespace EventApp.Core.HelperClasses
{
    public partial class APIClient
    {
        /// <summary>
        /// Fetches the event's social-media feeds with their items and keeps them for the event:
        /// "success", "failed" when the server refused, "retry" when it could not be reached.
        /// </summary>
        public async Task<string> GetNewsFeed(string auth, int eventId)
        {
            // Declared outside the try so the parsed reply is still in scope for the saving steps
            // after the catch.
            List<NewsFeedReply> feeds;
            try
            {
                // A new client is made for each call and disposed as soon as the reply body has
                // been read.
                using (var client = new HttpClient())
                {
                    var form = new Dictionary<string, string> { { "auth", auth }, { "eventId", Convert.ToString(eventId) } };
                    var response = await client.PostAsync(BaseUrl() + "/SocialMedia/GetNewsFeeds", new FormUrlEncodedContent(form)).ConfigureAwait(false);
                    // A reply with a non-success status is not parsed and nothing is saved.
                    if (!response.IsSuccessStatusCode)
                    {
                        return "failed";
                    }
                    // A body holding JSON null parses to null without throwing, so it is caught by
                    // the null check below.
                    feeds = JsonConvert.DeserializeObject<List<NewsFeedReply>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (Exception e)
            {
                // The exception message is logged before the caller is told to retry.
                Logger.PrintErrorMessage("APIClient GetNewsFeed Error : " + e.Message);
                return "retry";
            }
            if (feeds == null)
            {
                return "failed";
            }
            // Saving goes to _sqlClient when it is set and otherwise to the SQLClient singleton;
            // an empty reply list still calls the save, with two empty lists.
            var rows = feeds.Select(x => new NewsFeeds { eventId = eventId, feedId = x.feedId, Name = x.Name, FeedType = x.FeedType, Source = x.Source }).ToList();
            // Each item's Id is reset to 0 and its feedId set to its parent feed's id, which
            // changes the parsed objects in place. A feed whose Items is null adds nothing. For
            // example, feed 7 with two items and feed 9 with none give two item rows, both with
            // feedId 7.
            var items = feeds.SelectMany(x => (x.Items ?? new List<NewsRSSFeeds>()).Select(i => { i.Id = 0; i.feedId = x.feedId; return i; })).ToList();
            (_sqlClient ?? SQLClient.getInstance()).SaveNewsFeeds(eventId, rows, items);
            return "success";
        }

        /// <summary>A feed as the server sends it, with its items.</summary>
        private class NewsFeedReply
        {
            public int feedId { get; set; }
            public string Name { get; set; }
            public string FeedType { get; set; }
            public string Source { get; set; }
            /// <summary>
            /// May be null when the server omits it; the flattening above treats null as no items.
            /// </summary>
            public List<NewsRSSFeeds> Items { get; set; }
        }
    }
}
