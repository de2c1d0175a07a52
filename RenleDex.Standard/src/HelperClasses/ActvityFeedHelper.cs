/*
 * Builds the next page of an activity feed, dropping posts already shown and mixing in "bubbled"
 * posts. A static list of shown ids lasts across calls, so a post returned once is never returned
 * again while that list lives. The caller's bubbledPosts list is changed in place: entries are
 * removed when they are injected, or when the same post arrives on the page.
 */
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard.HelperClasses
{
    public class ActvityFeedHelper
    {
        /// <summary>
        /// Shared by every call; created on first use and never cleared here.
        /// </summary>
        public static List<string> AlreadyShownPostsIds;
        private const int InjectAfter = 3;
        
        public static List<ActivityFeed> InjectBubbledPosts(List<ActivityFeed> pagePosts, List<ActivityFeed> bubbledPosts)
        {

            if (AlreadyShownPostsIds == null)
            {
                AlreadyShownPostsIds = new List<string>();
            }

            List<ActivityFeed> tempPosts = new List<ActivityFeed>();

            // With nothing to bubble, the page is only deduplicated against posts already shown.
            if (bubbledPosts.Count < 1)
            {
                foreach (ActivityFeed post in pagePosts)
                {
                    if (!AlreadyShownPostsIds.Any(x => x == post.FirebaseId))
                    {
                        tempPosts.Add(post);
                        AlreadyShownPostsIds.Add(post.FirebaseId);
                    }

                }

                return tempPosts;
            }

            // With an empty page, every unseen bubbled post is returned and the caller's bubbled
            // list is emptied.
            if (pagePosts.Count < 1)
            {
                foreach (ActivityFeed bp in bubbledPosts)
                {
                    if (!AlreadyShownPostsIds.Any(x => x == bp.FirebaseId))
                    {
                        tempPosts.Add(bp);
                        AlreadyShownPostsIds.Add(bp.FirebaseId);

                    }
                }
                bubbledPosts.Clear();
                return tempPosts;
            }

            foreach (ActivityFeed post in pagePosts)
            {
                if (!AlreadyShownPostsIds.Any(x => x == post.FirebaseId))
                {

                    tempPosts.Add(post);
                    AlreadyShownPostsIds.Add(post.FirebaseId);
                    // A bubbled post that also arrives on the page is dropped, so it cannot be
                    // injected a second time.
                    bubbledPosts.RemoveAll(af => af.FirebaseId == post.FirebaseId);


                }

                if (bubbledPosts.Count > 0)
                {


                    // The count is checked after every page post, even one skipped as already
                    // shown. With page posts A, B, C, D, E, the first bubbled post goes after C
                    // (count 3 becomes 4) and the next after E (count 6 becomes 7). If the first
                    // page post was already shown, the count is still 0 and a bubbled post is
                    // injected before any page post.
                    if (tempPosts.Count % InjectAfter == 0)
                    {
                        //inject the bubbled post here
                        ActivityFeed bubblePost = bubbledPosts.First();
                        if (!AlreadyShownPostsIds.Any(x => x == bubblePost.FirebaseId))
                        {
                            tempPosts.Add(bubblePost);
                            AlreadyShownPostsIds.Add(bubblePost.FirebaseId);
                        }

                        // The head is removed even when it had already been shown, so a seen
                        // bubbled post still uses up its slot without adding anything.
                        bubbledPosts.RemoveAt(0);
                    }
                }

            }
            return tempPosts;
        }
    }
}
