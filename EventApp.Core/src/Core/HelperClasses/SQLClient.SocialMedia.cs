using System.Collections.Generic;
using System.Linq;
using EventApp.Models;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// The event's social-media feeds and their items, in the event's database file.
    /// </summary>
    public partial class SQLClient
    {
        /// <summary>
        /// The event's feeds, in the order the server gave them.
        /// </summary>
        public List<NewsFeeds> GetNewFeeds(int eventId)
        {
            lock (conn)
            {
                return conn.Table<NewsFeeds>().Where(x => x.eventId == eventId).OrderBy(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// The items of one feed, in the order the server gave them.
        /// </summary>
        public List<NewsRSSFeeds> GetNewsFeedItems(int feedId)
        {
            lock (conn)
            {
                return conn.Table<NewsRSSFeeds>().Where(x => x.feedId == feedId).OrderBy(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// Replaces the event's feeds and their items with the ones given.
        /// </summary>
        public void SaveNewsFeeds(int eventId, List<NewsFeeds> feeds, List<NewsRSSFeeds> items)
        {
            lock (conn)
            {
                conn.RunInTransaction(() =>
                {
                    foreach (var old in conn.Table<NewsFeeds>().Where(x => x.eventId == eventId).ToList())
                    {
                        conn.Execute("DELETE FROM NewsRSSFeeds WHERE feedId = ?", old.feedId);
                        conn.Delete(old);
                    }
                    conn.InsertAll(feeds);
                    conn.InsertAll(items);
                });
            }
        }
    }
}
