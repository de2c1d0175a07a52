/*
 * Connects a user to chat and activity-feed data in a Firebase Realtime Database and to the
 * RenleDex server's messaging endpoints. InitChat obtains a Firebase token, either by refreshing a
 * stored refresh token or by exchanging a RenleDex user token, and then SetupListener loads recent
 * incoming and sent messages into result and subscribes streams that raise NewMessage. Every
 * Firebase client built with GetAuthToken draws on the shared fbAuthToken and _refreshToken,
 * renewing them when the token expires. ReadObject pages the activity feed and mixes in bubbled
 * posts through static lists shared by all instances, so a first-page call must come before later
 * pages. SendMessage posts outgoing chat text to the RenleDex server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Subjects;
using System.Text;
using System.Threading.Tasks;
using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Database.Streaming;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenleDex.ChatLib
{
    /// <summary>
    /// Holds one user's chat session; the feed paging state is not per instance, because
    /// topPostsListObj and AlreadyShownPostsIds are static.
    /// </summary>
    public class ChatFacade
    {
        /// <summary>
        /// Raised once for each event from either the incoming or the sent stream subscribed by
        /// SetupListener.
        /// </summary>
        public event NewChatMessageEventHandler NewMessage;
        #region Subscriptions
        /// <summary>
        /// Handles of the two stream subscriptions made by SetupListener; disposing one stops
        /// NewMessage events from that stream.
        /// </summary>
        public IDisposable IncUnsubscriber { get; private set; }
        public IDisposable OutUnsubscriber { get; private set; }
        #endregion

        #region Builder vars
        public string _clientGuid;
        public string _firebaseApiKey;
        public string _firebaseBaseUrl;
        public string _renleDexUrl;
        public string _userId;
        /// <summary>
        /// Never set by the constructor; a caller that sets it before InitChat lets InitChat try a
        /// refresh and skip the RenleDex token exchange.
        /// </summary>
        public string _refreshToken;
        public string _firebaseRefereshTokenUrl;
        public string _firebaseTokenUrl;
        #endregion

        #region local vars
        /// <summary>
        /// The constructor's client sends no token; SetupListener, RefreshChat and ReadObject
        /// replace it with one that authenticates through GetAuthToken.
        /// </summary>
        FirebaseClient _client;
        /// <summary>
        /// Taken from settings and overwritten by each ReadObject call; ReceiveFeedsInternal uses
        /// it as the path segment under activityfeed.
        /// </summary>
        int _AppId;
        IObservable<FirebaseEvent<FirebaseChatMessage>> _incomingObservable;
        IObservable<FirebaseEvent<FirebaseChatMessage>> _outgoingObservable;
        /// <summary>
        /// Filled by SetupListener or ReceiveMessages, sent messages first and then incoming ones,
        /// so it is grouped by direction and not sorted by time; null until then.
        /// </summary>
        public List<FirebaseChatMessage> result = null;
        public ObservableCollection<ActivityFeedModel> feedResult = null;
        /// <summary>
        /// Current Firebase token; null before InitChat and after a failed refresh in GetAuthToken
        /// or GetNewToken.
        /// </summary>
        FirebaseAuthToken fbAuthToken;
        /// <summary>
        /// Static, so every ChatFacade shares the bubbled posts still to inject and the FirebaseIds
        /// already returned; both are reset on each first-page ReadObject call.
        /// </summary>
        static List<ActivityFeedModel> topPostsListObj;
        static List<string> AlreadyShownPostsIds;
        #endregion

        #region Constructor
        /// <summary>
        /// Copies the settings; the Firebase client made here has no auth factory until a later
        /// method replaces it.
        /// </summary>
        public ChatFacade(ChatSettings settings)
        {
            _firebaseBaseUrl = settings.FirebaseBaseUrl;
            _userId = settings.UserId;
            _client = new FirebaseClient(_firebaseBaseUrl);
            _renleDexUrl = settings.RenleDexBaseUrl;
            _AppId = settings.AppId;
            _firebaseApiKey = settings.FirebaseApiKey;
            _clientGuid = settings.ClientGuid;
            _firebaseRefereshTokenUrl = settings.FireBaseRefereshTokenUrl;
            _firebaseTokenUrl = settings.FirebaseTokenUrl;
        }
        #endregion

        /// <summary>
        /// Returns SetupListener's result. It tries the stored refresh token first; if that is
        /// absent or fails, it falls back to the full exchange, which throws when the RenleDex
        /// server refuses the user token.
        /// </summary>
        public async Task<bool> InitChat(string renleDexAuth, string newestChatMessageId)
        {
            if (!string.IsNullOrWhiteSpace(_refreshToken))
            {
                fbAuthToken = await GetFirebaseTokenFromRefreshToken(_refreshToken);
                if (fbAuthToken != null)
                {
                    _refreshToken = fbAuthToken.RefreshToken;
                    // The refresh path returns here, so _clientGuid is not filled on this path.
                    return SetupListener(newestChatMessageId);
                }
            }

            var cutr = await GetChatUserToken(renleDexAuth);
            if (!cutr.Success)
            {
                throw new Exception("Failed to initiate messenger");
            }
            fbAuthToken = await GetFirebaseToken(cutr);
            if (fbAuthToken != null)
            {
                _refreshToken = fbAuthToken.RefreshToken;
            }

            // A client GUID is created only when none came from settings.
            if (string.IsNullOrEmpty(_clientGuid))
            {
                _clientGuid = Guid.NewGuid().ToString();
            }
            return SetupListener(newestChatMessageId);
        }

        /// <summary>
        /// Returns null instead of throwing on any failure, including a non-OK status or a missing
        /// field, so callers treat null as a failed refresh.
        /// </summary>
        private async Task<FirebaseAuthToken> GetFirebaseTokenFromRefreshToken(string refreshToken)
        {
            try
            {
                var url = $"{_firebaseRefereshTokenUrl}{_firebaseApiKey}";
                HttpClient httpClient = new HttpClient();
                var content = new StringContent("{ 'grant_type': 'refresh_token', 'refresh_token': '" + refreshToken + "' }");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var fbResultTask = httpClient.PostAsync(url, content);
                var result = await (await fbResultTask.ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);

                // The status is checked after the body is read; fbResultTask has completed by
                // then, so Result does not block.
                if (fbResultTask.Result.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return null;
                }

                // The refresh response uses snake_case field names, unlike the camelCase names
                // read in GetFirebaseToken.
                var resultObj = JObject.Parse(result);
                var accessToken = resultObj["access_token"].ToString();
                var newRefToken = resultObj["refresh_token"].ToString();
                var expSeconds = resultObj["expires_in"].ToString();

                // expires_in arrives as text and is converted to whole seconds; a non-numeric
                // value lands in the catch and yields null.
                return new FirebaseAuthToken()
                {
                    Token = accessToken,
                    RefreshToken = newRefToken,
                    ExpiresIn = Convert.ToInt32(expSeconds)
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Exchanges the server-issued cutr.Token for a Firebase ID token and refresh token. Unlike
        /// the refresh call, failures throw to InitChat: a missing field makes ToString fail on
        /// null, and a non-JSON body makes JObject.Parse fail.
        /// </summary>
        private async Task<FirebaseAuthToken> GetFirebaseToken(ChatUserTokenResult cutr)
        {
            var url = $"{_firebaseTokenUrl}{_firebaseApiKey}";
            HttpClient httpClient = new HttpClient();
            var content = new StringContent("{ 'token': '" + cutr.Token + "', 'returnSecureToken': 'true' }");
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var fbResult = httpClient.PostAsync(url, content);
            var result = await (await fbResult.ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            var resultObj = JObject.Parse(result);
            var token = resultObj["idToken"].ToString();
            var refreshToken = resultObj["refreshToken"].ToString();
            var expiresIn = resultObj["expiresIn"].ToString();
            return new FirebaseAuthToken()
            {
                Token = token,
                RefreshToken = refreshToken,
                ExpiresIn = Convert.ToInt32(expiresIn)
            };
        }

        /// <summary>
        /// Fetches incoming messages under chats/&lt;Base64 of _userId&gt;: the newest 100 when no
        /// key is given, otherwise every message from lastMessageKey on, minus the first row. Each
        /// message gets its Firebase key copied into Key.
        /// </summary>
        public async Task<List<FirebaseChatMessage>> RefreshChat(string lastMessageKey)
        {
            var returnList = new List<FirebaseChatMessage>();
            // The user id becomes a path segment as Base64 of its UTF-8 bytes, for example user id
            // "42" becomes "NDI=".
            var resToGetFrom = Convert.ToBase64String(Encoding.UTF8.GetBytes(_userId));
            _client = new FirebaseClient(_firebaseBaseUrl, new FirebaseOptions
            {
                AuthTokenAsyncFactory = GetAuthToken
            });

            if (string.IsNullOrEmpty(lastMessageKey))
            {
                var messagesObservable = await _client.Child("chats").Child(resToGetFrom).OrderByKey().LimitToLast(100).OnceAsync<FirebaseChatMessage>();
                if (messagesObservable != null && messagesObservable.Count > 0)
                {
                    foreach (var msg in messagesObservable)
                    {
                        var tmpmsg = msg.Object;
                        msg.Object.Key = msg.Key;
                        returnList.Add(msg.Object);
                    }
                }
            }
            else
            {
                var messagesObservable = (await _client.Child("chats")
                    .Child(resToGetFrom).OrderByKey().StartAt(lastMessageKey).OnceAsync<FirebaseChatMessage>()).ToList();
                // StartAt includes its bound, so the first row is removed to drop the message the
                // caller already holds at lastMessageKey.
                messagesObservable.RemoveAt(0);
                if (messagesObservable != null && messagesObservable.Count > 0)
                {
                    foreach (var msg in messagesObservable)
                    {
                        var tmpmsg = msg.Object;
                        msg.Object.Key = msg.Key;
                        returnList.Add(msg.Object);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Fills result with up to 500 sent and 500 incoming messages, then subscribes both streams
        /// to NewMessage. It returns false when the queries fail; an error while subscribing is
        /// swallowed.
        /// </summary>
        private bool SetupListener(string newestChatMessageId)
        {
            var resToGetFrom = Convert.ToBase64String(Encoding.UTF8.GetBytes(_userId));
            result = new List<FirebaseChatMessage>();
            // These two are kept to compare Time between the newest incoming and the newest sent
            // message when picking the key at which the streams start.
            FirebaseObject<FirebaseChatMessage> latestChatMessage = null;
            FirebaseObject<FirebaseChatMessage> latestSentChatMessage = null;
            try
            {
                _client = new FirebaseClient(_firebaseBaseUrl, new FirebaseOptions
                {
                    AuthTokenAsyncFactory = GetAuthToken
                });
                if (string.IsNullOrEmpty(newestChatMessageId))
                {
                    // The Result calls block until each one-off query finishes; their exceptions
                    // reach the catch below and make the method return false.
                    var incomingMessages = _client.Child("chats").Child(resToGetFrom).OrderByKey().LimitToLast(500).OnceAsync<FirebaseChatMessage>().Result;
                    // Sent messages live under the same user segment with a "-sent" suffix.
                    var sentMessages = _client.Child("chats").Child(resToGetFrom + "-sent").OrderByKey().LimitToLast(500).OnceAsync<FirebaseChatMessage>().Result;
                   
                    if (sentMessages.Count != 0)
                    {
                        foreach (var tmpmsg in sentMessages)
                        {
                            tmpmsg.Object.Key = tmpmsg.Key;
                            result.Add(tmpmsg.Object);
                        }
                        latestSentChatMessage = sentMessages.Last();
                        newestChatMessageId = sentMessages.Last().Key;
                        // The outgoing stream starts at the newest sent key; StartAt is inclusive,
                        // so that message lies inside the stream's range again.
                        _outgoingObservable = _client.Child("chats").Child(resToGetFrom + "-sent").OrderByKey().StartAt(newestChatMessageId).LimitToLast(500).AsObservable<FirebaseChatMessage>();
                    }
                    else
                    {
                        _outgoingObservable = _client.Child("chats").Child(resToGetFrom + "-sent").OrderByKey().LimitToLast(500).AsObservable<FirebaseChatMessage>();
                    }

                    if (incomingMessages.Count != 0)
                    {
                        foreach (var tmpmsg in incomingMessages)
                        {
                            tmpmsg.Object.Key = tmpmsg.Key;
                            result.Add(tmpmsg.Object);
                        }
                        latestChatMessage = incomingMessages.Last();
                        newestChatMessageId = incomingMessages.Last().Key;
                        // The incoming stream starts from whichever newest message has the later
                        // Time. Example: newest incoming key k5 at Time 100, newest sent key s3 at
                        // Time 120; since 120 > 100, the incoming stream starts at key s3, and
                        // that key is compared in key order with the incoming keys.
                        if (latestSentChatMessage != null)
                        {
                            if (latestSentChatMessage.Object.Time > latestChatMessage.Object.Time)
                            {
                                newestChatMessageId = latestSentChatMessage.Key;
                            }
                        }
                        _incomingObservable = _client.Child("chats").Child(resToGetFrom).OrderByKey().StartAt(newestChatMessageId).LimitToLast(500).AsObservable<FirebaseChatMessage>();
                    }
                    else
                    {
                        // With no incoming history the stream is the last 500 incoming messages,
                        // even when newestChatMessageId was set from sent messages above.
                        _incomingObservable = _client.Child("chats")
                            .Child(resToGetFrom).OrderByKey()
                            .LimitToLast(500).AsObservable<FirebaseChatMessage>();
                    }
                }
                else
                {
                    // With a caller key, only incoming messages from that key on are loaded, while
                    // sent messages are still the last 500.
                    var incomingMessages = _client.Child("chats").Child(resToGetFrom).OrderByKey().StartAt(newestChatMessageId).LimitToLast(500).OnceAsync<FirebaseChatMessage>().Result;
                    var sentMessages = _client.Child("chats").Child(resToGetFrom + "-sent").OrderByKey().LimitToLast(500).OnceAsync<FirebaseChatMessage>().Result;
                   
                    if (sentMessages.Count != 0)
                    {
                        foreach (var tmpmsg in sentMessages)
                        {
                            tmpmsg.Object.Key = tmpmsg.Key;
                            result.Add(tmpmsg.Object);
                        }
                        latestSentChatMessage = sentMessages.Last();
                        newestChatMessageId = sentMessages.Last().Key;
                    }

                    if (incomingMessages.Count != 0)
                    {
                        foreach (var tmpmsg in incomingMessages)
                        {
                            tmpmsg.Object.Key = tmpmsg.Key;
                            result.Add(tmpmsg.Object);
                        }
                        latestChatMessage = incomingMessages.Last();
                        newestChatMessageId = incomingMessages.Last().Key;
                        if (latestSentChatMessage != null)
                        {
                            if (latestSentChatMessage.Object.Time > latestChatMessage.Object.Time)
                            {
                                newestChatMessageId = latestSentChatMessage.Key;
                            }
                        }
                    }
                    // Both streams start at the same key here: the caller's key when nothing was
                    // loaded, otherwise the key chosen above.
                    _incomingObservable = _client.Child("chats").Child(resToGetFrom).OrderByKey().StartAt(newestChatMessageId).LimitToLast(500).AsObservable<FirebaseChatMessage>();
                    _outgoingObservable = _client.Child("chats").Child(resToGetFrom + "-sent").OrderByKey().StartAt(newestChatMessageId).LimitToLast(500).AsObservable<FirebaseChatMessage>();

                }
            }
            catch (Exception)
            {
                // A failed query, for example on a network error or a refused token, ends the
                // setup with false and subscribes nothing.
                return false;
            }

            try
            {
                // Each stream event becomes one NewMessage carrying the Firebase key and the
                // message, so handlers cannot tell the two streams apart by the event shape.
                IncUnsubscriber = _incomingObservable.Subscribe(x =>
                {
                    NewMessage?.Invoke(this, new ChatMessageEventArgs()
                    {
                        Key = x.Key,
                        Message = x.Object
                    });
                });
                OutUnsubscriber = _outgoingObservable.Subscribe(x =>
                {
                    NewMessage?.Invoke(this, new ChatMessageEventArgs()
                    {
                        Key = x.Key,
                        Message = x.Object
                    });
                });
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Serves as AuthTokenAsyncFactory for every authenticated client, so each Firebase request
        /// goes through it. It returns the cached token while it is unexpired and otherwise
        /// refreshes it, storing the new refresh token. It throws when no token exists, no refresh
        /// token is stored or the refresh returns null, and in that last case fbAuthToken stays
        /// null.
        /// </summary>
        private async Task<string> GetAuthToken()
        {
            if (fbAuthToken == null)
            {
                throw new Exception("Firebase authToken is null");
            }

            if (!fbAuthToken.IsExpired())
            {
                return fbAuthToken.Token;
            }

            if (string.IsNullOrWhiteSpace(_refreshToken))
            {
                throw new Exception("Refresh Token is null");
            }

            fbAuthToken = await GetFirebaseTokenFromRefreshToken(_refreshToken);

            if (fbAuthToken == null)
            {
                throw new Exception("Token from RefreshToken is null.");
            }

            _refreshToken = fbAuthToken.RefreshToken;
            return fbAuthToken.Token;
        }

        /// <summary>
        /// Reads fbAuthToken.Token directly, so InitChat must have set a token first; the entries
        /// land in feedResult.
        /// </summary>
        public bool ReceiveFeeds(string lastFeed,int eventId)
        {
            return ReceiveFeedsInternal(fbAuthToken.Token, lastFeed, eventId);
        }

        /// <summary>
        /// Loads up to 15 feed entries under activityfeed/&lt;_AppId&gt;/&lt;Base64 of eventId&gt;
        /// in key order, from the start or from newestMessageId inclusive, into a fresh feedResult,
        /// using whatever _client holds. A query error returns false and can leave feedResult
        /// partly filled.
        /// </summary>
        private bool ReceiveFeedsInternal(string authToken, string newestMessageId,int eventId)
        {
            feedResult = new ObservableCollection<ActivityFeedModel>();
            // Same encoding as GetSafeEventIdForActivityFeed.
            var resToGetFrom = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{eventId}"));
            try
            {
                if (string.IsNullOrEmpty(newestMessageId))
                {
                    var tmp = _client.Child("activityfeed").Child(_AppId.ToString()).Child(resToGetFrom).OrderByKey().LimitToFirst(15).OnceAsync<ActivityFeedModel>().Result;
                    if (tmp.Count != 0)
                    {
                        foreach (var tmpmsg in tmp)
                        {
                            tmpmsg.Object.Key = tmpmsg.Key;
                            feedResult.Add(tmpmsg.Object);
                        }
                        newestMessageId = tmp.Last().Key;
                    }
                }
                else
                {
                    var tmp = _client.Child("activityfeed").Child(_AppId.ToString()).Child(resToGetFrom).OrderByKey().StartAt(newestMessageId).LimitToFirst(15).OnceAsync<ActivityFeedModel>().Result;
                    if (tmp.Count != 0)
                    {
                        foreach (var tmpmsg in tmp)
                        {
                            tmpmsg.Object.Key = tmpmsg.Key;
                            feedResult.Add(tmpmsg.Object);
                        }
                        newestMessageId = tmp.Last().Key;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns one page of the activity feed, newest by ReCreatedOn first, with bubbled posts
        /// mixed in by InjectBubbledPosts, or null on any error. newestMessageId gives the cursor
        /// to pass back as startAtKey for the next page; on an empty page or an error it is
        /// startAtKey unchanged.
        /// </summary>
        public List<ActivityFeedModel> ReadObject(int AppId, int take, string startAtKey,int eventId, out string newestMessageId)
        {
            try
            {
                _client = new FirebaseClient(_firebaseBaseUrl, new FirebaseOptions
                {
                    AuthTokenAsyncFactory = GetAuthToken
                });
                // The refresh started here is not awaited; the queries below still renew the token
                // through GetAuthToken when needed.
                if (fbAuthToken != null && fbAuthToken.IsExpired() && !string.IsNullOrEmpty(_refreshToken))
                {
                    Task.Run(async () =>
                    {
                        fbAuthToken = await GetFirebaseTokenFromRefreshToken(_refreshToken);
                        if (fbAuthToken != null)
                        {
                            _refreshToken = fbAuthToken.RefreshToken;
                        }
                    });
                }

                var safeEventId = GetSafeEventIdForActivityFeed(eventId);
                IEnumerable<FirebaseObject<ActivityFeedModel>> topPosts = null;
                _AppId = AppId;
                FilterQuery query = null;
                if (string.IsNullOrEmpty(startAtKey))
                {
                    // First page: the last take entries by key, plus up to 10 entries with the
                    // highest BubbleTimeStamp, sorted newest first, as candidates for injection.
                    query = _client.Child("activityfeed").Child(_AppId.ToString()).Child(safeEventId).OrderByKey().LimitToLast(take);
                    topPosts = _client.Child("activityfeed").Child(_AppId.ToString()).Child(safeEventId).OrderBy("BubbleTimeStamp").LimitToLast(10).OnceAsync<ActivityFeedModel>().Result.OrderByDescending(y => y.Object.BubbleTimeStamp);
                }
                else
                {
                    // EndAt includes startAtKey, a row the previous page already returned, so one
                    // extra row is requested and that row is removed below. Example: take 20 asks
                    // for 21 rows ending at startAtKey, which leaves 20 new ones.
                    take = take + 1;
                    query = _client.Child("activityfeed").Child(_AppId.ToString()).Child(safeEventId).OrderByKey()
                        .LimitToLast(take).EndAt(startAtKey);
                }

                var results = query.OnceAsync<ActivityFeedModel>().Result;
                var objects = new List<ActivityFeedModel>();
                SetFireBaseKeyIdInObject(results, objects);
                if (results.Count != 0)
                {
                    // The first returned key is handed back so the next call's EndAt ends there.
                    newestMessageId = results.First().Key;
                }
                else
                {
                    newestMessageId = startAtKey;
                }

                // A first page resets the static bubbled and shown lists and later pages reuse
                // them, so a later page requested before any first page hits a null list, ends in
                // the catch and returns null.
                if (string.IsNullOrEmpty(startAtKey))
                {
                    topPostsListObj?.Clear();
                    AlreadyShownPostsIds?.Clear();
                    topPostsListObj = new List<ActivityFeedModel>();
                    AlreadyShownPostsIds = new List<string>();
                    SetFireBaseKeyIdInObject(topPosts, topPostsListObj);
                    // Posts whose BubbleTimeStamp is DateTime.MinValue are not injected.
                    topPostsListObj.RemoveAll(af => af.BubbleTimeStamp == DateTime.MinValue);
                    var temp = objects.OrderByDescending(x => x.ReCreatedOn).ToList();
                    return InjectBubbledPosts(temp, topPostsListObj);
                }
                var temp1 = objects.OrderByDescending(x => x.ReCreatedOn).ToList();
                if (temp1.Count >= 1)
                {
                    // The row whose key equals startAtKey is dropped as the repeated boundary row
                    // from the inclusive EndAt.
                    temp1.RemoveAll(x => x.FirebaseId == startAtKey);
                }
                var temp2 = temp1.OrderByDescending(x => x.ReCreatedOn).ToList();
                return InjectBubbledPosts(temp2, topPostsListObj);
            }
            catch (Exception)
            {
                newestMessageId = startAtKey;
            }
            return null;
        }

        /// <summary>
        /// Merges a page with the pending bubbled posts. It skips any FirebaseId already in
        /// AlreadyShownPostsIds and records each one returned, so a post appears once across pages
        /// until the next first page. bubbledPosts is changed in place, so posts not injected on
        /// this page stay pending for the next one.
        /// </summary>
        List<ActivityFeedModel> InjectBubbledPosts(List<ActivityFeedModel> pagePosts, List<ActivityFeedModel> bubbledPosts)
        {
            var newListWithInjectedPosts = new List<ActivityFeedModel>();
            if (bubbledPosts.Count < 1)
            {
                foreach (var post in pagePosts)
                {
                    if (!AlreadyShownPostsIds.Any(x => x == post.FirebaseId))
                    {
                        newListWithInjectedPosts.Add(post);
                        AlreadyShownPostsIds.Add(post.FirebaseId);
                    }
                }
                return newListWithInjectedPosts;
            }
            // With an empty page, all remaining bubbled posts are released at once and the pending
            // list is emptied.
            if (pagePosts.Count < 1)
            {
                foreach (var post in bubbledPosts)
                {
                    if (!AlreadyShownPostsIds.Any(x => x == post.FirebaseId))
                    {
                        newListWithInjectedPosts.Add(post);
                        AlreadyShownPostsIds.Add(post.FirebaseId);
                    }
                }
                bubbledPosts.Clear();
                return newListWithInjectedPosts;
            }
            foreach (var post in pagePosts)
            {
                if (!AlreadyShownPostsIds.Any(x => x == post.FirebaseId))
                {
                    newListWithInjectedPosts.Add(post);
                    AlreadyShownPostsIds.Add(post.FirebaseId);
                    // A page post that is also pending as a bubbled post is dropped from the
                    // pending list so it is not shown twice.
                    bubbledPosts.RemoveAll(af => af.FirebaseId == post.FirebaseId);
                }
                // Each time the output count reaches a multiple of 3, one pending bubbled post is
                // inserted. Example: page A, B, C, D with pending X, Y gives A, B, C, X, D, and Y
                // stays pending. The check also runs after a skipped page post, so a count that is
                // still a multiple of 3, including 0, inserts again.
                if (bubbledPosts.Count > 0 && newListWithInjectedPosts.Count % 3 == 0)
                {
                    var bubblePost = bubbledPosts.First();
                    if (!AlreadyShownPostsIds.Any(x => x == bubblePost.FirebaseId))
                    {
                        newListWithInjectedPosts.Add(bubblePost);
                        AlreadyShownPostsIds.Add(bubblePost.FirebaseId);
                    }
                    // The head is removed even when it was already shown, so that pass uses up an
                    // insertion point without adding a post.
                    bubbledPosts.RemoveAt(0);
                }
            }
            return newListWithInjectedPosts;
        }

        /// <summary>
        /// Copies each Firebase key into FirebaseId and adds the object, skipping entries whose
        /// object deserialized to null.
        /// </summary>
        static void SetFireBaseKeyIdInObject(IEnumerable<FirebaseObject<ActivityFeedModel>> results, ICollection<ActivityFeedModel> objects)
        {
            foreach (var firebaseObject in results)
            {
                var key = firebaseObject.Key;
                if (firebaseObject.Object != null)
                {
                    firebaseObject.Object.FirebaseId = key;
                    objects.Add(firebaseObject.Object);
                }
            }
        }
        
        /// <summary>
        /// Builds the feed path segment from the event id: 42 becomes the text "42" and then
        /// "NDI=".
        /// </summary>
        private string GetSafeEventIdForActivityFeed(int eventId)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes($"{eventId}"));
        }

        /// <summary>
        /// Reloads only incoming messages into a fresh result and replaces _incomingObservable,
        /// starting it at the newest loaded key or at the caller's key. It subscribes nothing, so
        /// NewMessage keeps coming from the subscription SetupListener made. Errors are swallowed
        /// and can leave result partly filled.
        /// </summary>
        public void ReceiveMessages(string newestChatMessageId)
        {
            var resToGetFrom = Convert.ToBase64String(Encoding.UTF8.GetBytes(_userId));
            result = new List<FirebaseChatMessage>();

            try
            {
                if (string.IsNullOrEmpty(newestChatMessageId))
                {
                    var tmp = _client.Child("chats").Child(resToGetFrom).OrderByKey().LimitToLast(500).OnceAsync<FirebaseChatMessage>().Result;
                    if (tmp.Count != 0)
                    {
                        foreach (var tmpmsg in tmp)
                        {
                            tmpmsg.Object.Key = tmpmsg.Key;
                            result.Add(tmpmsg.Object);
                        }
                        newestChatMessageId = tmp.Last().Key;
                        _incomingObservable = _client.Child("chats").Child(resToGetFrom).OrderByKey().StartAt(newestChatMessageId).LimitToLast(500).AsObservable<FirebaseChatMessage>();
                    }
                    else
                    {
                        _incomingObservable = _client.Child("chats").Child(resToGetFrom).OrderByKey().LimitToLast(500).AsObservable<FirebaseChatMessage>();
                    }
                }
                else
                {
                    var tmp = _client.Child("chats").Child(resToGetFrom).OrderByKey().StartAt(newestChatMessageId).LimitToLast(500).OnceAsync<FirebaseChatMessage>().Result;
                    if (tmp.Count != 0)
                    {
                        foreach (var tmpmsg in tmp)
                        {
                            tmpmsg.Object.Key = tmpmsg.Key;
                            result.Add(tmpmsg.Object);
                        }
                        newestChatMessageId = tmp.Last().Key;
                        _incomingObservable = _client.Child("chats").Child(resToGetFrom).OrderByKey().StartAt(newestChatMessageId).LimitToLast(500).AsObservable<FirebaseChatMessage>();
                    }
                    else
                    {
                        _incomingObservable = _client.Child("chats").Child(resToGetFrom).OrderByKey().StartAt(newestChatMessageId).LimitToLast(500).AsObservable<FirebaseChatMessage>();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Blocked is returned when the server's Reason is "NotAllowed"; Error covers every other
        /// failure, including a null response object or an exception.
        /// </summary>
        public enum SendMessageStatus
        {
            Success,
            Error,
            Blocked
        }

        /// <summary>
        /// Posts the message as a form to the RenleDex server's PostChatMessage endpoint. auth and
        /// Msg are URL-escaped, while ToPId and Time go in as their default string forms.
        /// </summary>
        public async Task<SendMessageStatus> SendMessage(string renleDexAuth, FirebaseChatMessage cm)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                var content = new StringContent($"auth={Uri.EscapeDataString(renleDexAuth)}&ToPid={cm.ToPId}&Msg={Uri.EscapeDataString(cm.Msg)}&Time={cm.Time}");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var sendChatResultTask = httpClient.PostAsync(_renleDexUrl + "/Messaging/PostChatMessage", content);
                var sendChatResult = await (await sendChatResultTask.ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
                var result = JsonConvert.DeserializeObject<SendChatResult>(sendChatResult);
                if (result != null)
                {
                    if (result.Success == true)
                    {
                        return SendMessageStatus.Success;
                    }
                    else if (result.Reason == "NotAllowed")
                    {
                        return SendMessageStatus.Blocked;
                    }
                    else
                    {
                        return SendMessageStatus.Error;
                    }
                }
                else
                {
                    return SendMessageStatus.Error;
                }
            }
            catch
            {
                return SendMessageStatus.Error;
            }
        }

        /// <summary>
        /// Asks the RenleDex server for the user token that GetFirebaseToken exchanges with
        /// Firebase. A null result or a false Success makes InitChat throw, and request errors
        /// propagate to InitChat.
        /// </summary>
        private async Task<ChatUserTokenResult> GetChatUserToken(string renleDexAuth)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                var content = new StringContent($"auth={Uri.EscapeDataString(renleDexAuth)}");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var getUserTokenTask = httpClient.PostAsync(_renleDexUrl + "/Messaging/GetUserToken", content);
                var getUserTokenResult = await (await getUserTokenTask.ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<ChatUserTokenResult>(getUserTokenResult);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Does nothing unless the token has expired and a refresh token is stored. After a
        /// successful refresh it reruns SetupListener from lastKey, which reloads result and
        /// subscribes fresh streams into IncUnsubscriber and OutUnsubscriber. A failed refresh
        /// leaves fbAuthToken null, so later GetAuthToken calls throw.
        /// </summary>
        public async Task GetNewToken(string lastKey)
        {
            if (fbAuthToken != null && fbAuthToken.IsExpired() && !string.IsNullOrWhiteSpace(_refreshToken))
            {
                fbAuthToken = await GetFirebaseTokenFromRefreshToken(_refreshToken);
                if (fbAuthToken != null)
                {
                    _refreshToken = fbAuthToken.RefreshToken;
                    SetupListener(lastKey);
                }
            }
        }


        /// <summary>
        /// Signature of NewMessage handlers; m carries the Firebase key and the message.
        /// </summary>
        public delegate void NewChatMessageEventHandler(object sender, ChatMessageEventArgs m);
    }
}
