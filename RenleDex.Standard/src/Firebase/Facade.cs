using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Database.Streaming;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Firebase;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RenleDex.Standard.Firebase
{
    /// <summary>
    /// Holds one signed-in chat session per user: the current Firebase token, the refresh token
    /// used to renew it, and a client whose auth factory always reads the latest ChatToken.
    /// </summary>
    public class Facade
    {
        private FirebaseClient FBClient;
        IObservable<FirebaseEvent<FirebaseChatMessage>> myObservable;
        public List<FirebaseChatMessage> result;

        private FirebaseAuthToken fbAuthToken;

        /// <summary>
        /// The base firebase url
        /// </summary>
        private string FirebaseBaseUrl { get; set; }

        /// <summary>
        /// The url for the web call that maps the refresh token to firebase token
        /// </summary>
        private string FirebaseRefereshTokenUrl { get; set; }

        /// <summary>
        /// The url for the web call that maps the Renledex token to firebase token
        /// </summary>
        private string FirebaseTokenUrl { get; set; }
        
        /// <summary>
        /// The users unique id
        /// </summary>
        private string UserId { get; set; }

        /// <summary>
        /// The Renledex base url
        /// </summary>
        private string RenleDexUrl { get; set; }

        /// <summary>
        /// The id of the meet application
        /// </summary>
        private int AppId { get; set; }

        /// <summary>
        /// The api key for firebase
        /// </summary>
        private string FirebaseApiKey { get; set; }

        /// <summary>
        /// The chat token provided by RenleDex
        /// </summary>
        private string ChatToken { get; set; }

        /// <summary>
        /// The firebase refresh token, used for renewing the firebase token when it expires
        /// </summary>
        public string RefreshToken { get; set; }

        private int EventId { get; set; }

        private DBManagerParams DBParams { get; set; }

        /// <summary>
        /// Delegate method for new Chat message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="m"></param>
        public delegate void NewChatMessageEventHandler(object sender, ChatMessageEventArgs m);
        public event NewChatMessageEventHandler NewMessage;
        //Used to unsubscribe from message firehose listener
        public IDisposable Unsubsrciber { get; private set; }

        public Facade(ChatSettings settings, DBManagerParams dbParams)
        {
            FirebaseBaseUrl = settings.FirebaseBaseUrl;
            FirebaseRefereshTokenUrl = settings.FireBaseRefereshTokenUrl;
            FirebaseTokenUrl = settings.FirebaseTokenUrl;
            UserId = settings.UserId;
            RenleDexUrl = settings.RenleDexBaseUrl;
            AppId = settings.AppId;
            FirebaseApiKey = settings.FirebaseApiKey;
            DBParams = dbParams;
        }

        /// <summary>
        /// Signs in to firebase and loads the latest chat messages
        /// </summary>
        /// <param name="renleDexAuth"></param>
        /// <param name="newestChatMessageId"></param>
        public async Task<bool> InitChat(string renleDexAuth, string newestChatMessageId)
        {
            //Check if it has a refresh token
            if (!string.IsNullOrEmpty(RefreshToken))
            {
                // The API key is appended straight onto the refresh url, so that setting must end
                // ready to take the key as its last part.
                string tokenUrl = FirebaseRefereshTokenUrl + FirebaseApiKey;
                fbAuthToken = await ChatAPI.GetInstance(DBParams).GetFirebaseTokenFromRefreshToken(tokenUrl, RefreshToken);

                // When the refresh call gives nothing back, control falls through to a full
                // sign-in with the RenleDex auth token below.
                if (fbAuthToken != null)
                {
                    RefreshToken = fbAuthToken.RefreshToken;
                    ChatToken = fbAuthToken.Token;
                    // The factory returns the ChatToken field at request time, so GetNewToken can
                    // swap the token without building a new client.
                    FBClient = new FirebaseClient(
                    FirebaseBaseUrl,
                    new FirebaseOptions
                    {
                        AuthTokenAsyncFactory = () => Task.FromResult(ChatToken)
                    });
                    return await SetupListener(fbAuthToken.Token, newestChatMessageId);
                }
            }
            
            // Full sign-in path, used when there is no refresh token or the refresh failed.
            ChatUserTokenResult token = await ChatAPI.GetInstance(DBParams).GetChatUserToken(renleDexAuth);
            //handle token error
            if (!token.Success)
            {
                // A failed chat token result stops the whole init with an exception, not a false
                // return.
                throw new Exception("Failed to initiate messenger");
            }
            else
            {
                string tokenUrl = FirebaseTokenUrl + FirebaseApiKey;
                fbAuthToken = await ChatAPI.GetInstance(DBParams).GetFirebaseToken(token, tokenUrl);
                //save the refresh token locally
                RefreshToken = fbAuthToken.RefreshToken;
                ChatToken = fbAuthToken.Token;
                FBClient = new FirebaseClient(
                FirebaseBaseUrl,
                new FirebaseOptions
                {
                    AuthTokenAsyncFactory = () => Task.FromResult(ChatToken)
                });
                return await SetupListener(fbAuthToken.Token, newestChatMessageId); ;
            }
        }

        /// <summary>
        /// Fills result with up to the last 500 messages and sets up a live query from the newest
        /// key onward, whose messages raise NewMessage. It returns false, after logging, on any error.
        /// </summary>
        private async Task<bool> SetupListener(string chatToken, string newestChatMessageId)
        {
            // The user id is Base64 encoded to form the node name under "chats". For example "ab"
            // becomes "YWI=".
            var bytes = System.Text.Encoding.UTF8.GetBytes(UserId);
            string safeId = Convert.ToBase64String(bytes);

            // The message list is rebuilt on each call, so earlier results are dropped.
            result = new List<FirebaseChatMessage>();
            try
            {
                if (string.IsNullOrEmpty(newestChatMessageId))
                {
                    var lastMessages = await FBClient
                        .Child("chats")
                        .Child(safeId)
                        .OrderByKey()
                        .LimitToLast(500)
                        .OnceAsync<FirebaseChatMessage>();

                    //if list is empty
                    if (lastMessages.Count == 0)
                    {
                        myObservable = FBClient
                                .Child("chats")
                                .Child(safeId)
                                .OrderByKey()
                                .LimitToLast(500)
                                .AsObservable<FirebaseChatMessage>();
                    }
                    else
                    {
                        //get id for the last
                        foreach (var message in lastMessages)
                        {
                            // The Firebase key is copied onto the message so it can be stored. The
                            // chat message store uses "key" as its primary key.
                            message.Object.Key = message.Key;
                            result.Add(message.Object);
                        }

                        // StartAt is inclusive, so the live query starts at the newest loaded
                        // message and will deliver that message again.
                        newestChatMessageId = lastMessages.Last().Key;
                        myObservable = FBClient
                                .Child("chats")
                                .Child(safeId)
                                .OrderByKey()
                                .StartAt(newestChatMessageId)
                                .LimitToLast(500)
                                .AsObservable<FirebaseChatMessage>();
                    }
                }
                else
                {
                    // With a known newest id, only that message and the ones after it are loaded,
                    // up to 500.
                    var lastMessages = await FBClient
                        .Child("chats")
                        .Child(safeId)
                        .OrderByKey()
                        .StartAt(newestChatMessageId)
                        .LimitToLast(500)
                        .OnceAsync<FirebaseChatMessage>();

                    //if list is empty
                    if (lastMessages.Count == 0)
                    {
                        myObservable = FBClient
                              .Child("chats")
                              .Child(safeId)
                              .OrderByKey()
                               .StartAt(newestChatMessageId)
                              .LimitToLast(500)
                              .AsObservable<FirebaseChatMessage>();
                    }
                    else
                    {
                        //get id for the last
                        foreach (var message in lastMessages)
                        {
                            message.Object.Key = message.Key;
                            result.Add(message.Object);
                        }

                        newestChatMessageId = lastMessages.Last().Key;
                        myObservable = FBClient
                                .Child("chats")
                                .Child(safeId)
                                .OrderByKey()
                                .StartAt(newestChatMessageId)
                                .LimitToLast(500)
                                .AsObservable<FirebaseChatMessage>();
                    }
                }
                Unsubsrciber = myObservable.Subscribe(x => NewMessage?.Invoke(this, new ChatMessageEventArgs { Key = x.Key, Message = x.Object }));
            }
            catch (Exception e)
            {
                // Every failure while loading, including network and auth errors, ends up here as
                // a false result.
                Console.WriteLine("Found the UnCaught Exception " + e?.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Renews only once the token is past its expiry margin and a refresh token is held. It
        /// does nothing before InitChat has run.
        /// </summary>
        public async Task GetNewToken()
        { 
            //if the firebase token has expired, renew it with the refresh token
            if (fbAuthToken != null && fbAuthToken.IsExpired() && !string.IsNullOrEmpty(RefreshToken))
            {
                string tokenUrl = FirebaseRefereshTokenUrl + FirebaseApiKey;
                fbAuthToken = await ChatAPI.GetInstance(DBParams).GetFirebaseTokenFromRefreshToken(tokenUrl, RefreshToken);
                // On a failed renewal fbAuthToken becomes null, and later calls skip renewal until
                // InitChat runs again.
                if (fbAuthToken != null)
                {
                    RefreshToken = fbAuthToken.RefreshToken;
                    ChatToken = fbAuthToken.Token;
                }
            }
        }
    }
}
