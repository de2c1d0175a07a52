/*
 * Wraps the chat calls to the backend's Messaging endpoints and to a caller-supplied Firebase
 * token endpoint. Each call builds a dictionary of string keys and values and posts it through
 * MakeRequest from BaseAPIClient. For sign-in, GetChatUserToken turns the app auth token into a
 * chat user token, GetFirebaseToken exchanges that token for an id token, a refresh token and an
 * expiry, and GetFirebaseTokenFromRefreshToken renews them later. ListBlockedParticipants fetches
 * the server's block list and mirrors it into the Blocked flag of the local ChatParticipant store.
 * Most methods catch exceptions and return a default object or status instead of throwing.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Firebase;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

using Microsoft.JSInterop;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace RenleDex.Standard.Api
{
	public class ChatAPI : BaseAPIClient
	{
		/// <summary>
		/// Holds the most recently built client; GetInstance writes it but never reads it back.
		/// </summary>
		static ChatAPI Instance;
		/// <summary>
		/// Every call constructs a new ChatAPI and replaces Instance, so each caller gets a fresh
		/// client built from the parameters it passes.
		/// </summary>
		public static ChatAPI GetInstance(DBManagerParams mParams)
		{

			Instance = new ChatAPI(mParams);
			return Instance;
		}
		/// <summary>
		/// The constructor is private, so GetInstance is the only way to create a client; the
		/// database client comes from a DatabaseFactory built from the same parameters.
		/// </summary>
		ChatAPI(DBManagerParams mParams)
		{
			runtime = mParams.JSRuntime;
			BaseUrl = mParams.BaseUrl;
			DBClient = (new DatabaseFactory(mParams)).RenleDexDbClient;
			AppCode = mParams.AppCode;
		}
 
        public async Task<ChatUserTokenResult> GetChatUserToken(string authToken)
        {
            // The response is created up front so that a failed request returns an empty
            // ChatUserTokenResult rather than null; the error is only written to the console.
            ChatUserTokenResult response = new ChatUserTokenResult();
            try
            {
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("auth", authToken);
                response = await MakeRequest<ChatUserTokenResult>(BaseUrl + "/Messaging/GetUserToken", "POST", keyValues, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in class ChatAPI, GetChatUserToken " + ex.Message);
            }
            return response;
        }

        /// <summary>
        /// This method has no try/catch, so request failures reach the caller; chatUserTokenResult
        /// must be non-null and should carry the Token obtained from GetChatUserToken.
        /// </summary>
        public async Task<FirebaseAuthToken> GetFirebaseToken(ChatUserTokenResult chatUserTokenResult,string firbaseAuthUrl)
        {
            string url = firbaseAuthUrl;
            
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("token", chatUserTokenResult.Token);
            // Every value in the dictionary is a string, so the flag is sent as the text "true".
            keyValues.Add("returnSecureToken", "true");
            
            var response = await MakeRequest<FirebaseAuthTokenResult>(url, "POST", keyValues, false);
            // Copies IdToken, RefreshToken and ExpiresIn from the endpoint's response into the
            // app's own token type.
            return new FirebaseAuthToken
            {
                Token= response.IdToken,
                RefreshToken=response.RefreshToken,
                ExpiresIn=response.ExpiresIn
            };
        }

        /// <summary>
        /// Unlike GetFirebaseToken, any exception here yields null, so callers must check for null
        /// and may need to sign in again from the start.
        /// </summary>
        public async Task<FirebaseAuthToken> GetFirebaseTokenFromRefreshToken(string firebaseRefereshTokenUrl, string refreshToken)
        {
            try
            {
                string url = firebaseRefereshTokenUrl;
                
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                // Posts OAuth-style form fields; the response's snake_case fields are mapped onto
                // FirebaseAuthToken below.
                keyValues.Add("grant_type", "refresh_token");
                keyValues.Add("refresh_token", refreshToken);
                                
                var response = await MakeRequest<FirebaseTokenFromRefereshTokenResponse>(url, "POST", keyValues, false);
                return new FirebaseAuthToken
                {
                    Token = response.access_token,
                    RefreshToken = response.refresh_token,
                    ExpiresIn = response.expires_in
                };
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        
        /// <summary>
        /// Reduces the server result to three outcomes: Success, Blocked when the recipient does
        /// not allow the message, and Error in every other case.
        /// </summary>
        public async Task<SendMessageStatus> SendMessage(string renleDexAuth,FirebaseChatMessage chatMessage)
        {
            try
            {
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("auth", renleDexAuth);
                // The numeric and id fields are turned into strings with Convert.ToString so they
                // fit the string dictionary.
                keyValues.Add("ToPid", Convert.ToString(chatMessage.ToPId));
                keyValues.Add("Msg", chatMessage.Msg);
                keyValues.Add("Time", Convert.ToString(chatMessage.Time));
                keyValues.Add("ClientGuid", Convert.ToString(chatMessage.ClientGuid));

                SendChatResult ChatResult = await MakeRequest<SendChatResult>(BaseUrl + "/Messaging/PostChatMessage", "POST", keyValues, false);
                // A null result, a thrown exception, or a failure whose Reason is anything but
                // exactly "NotAllowed" all give Error; for example, Success false with Reason
                // "notallowed" gives Error, because the comparison is case-sensitive.
                if (ChatResult != null)
                {
                    if (ChatResult.Success)
                    {
                        return SendMessageStatus.Success;
                    }
                    else if (ChatResult.Reason == "NotAllowed")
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
            catch (System.Exception ex)
            {
                return SendMessageStatus.Error;
            }

        }

        /// <summary>
        /// Only calls the server; the local Blocked flags are refreshed later by
        /// ListBlockedParticipants. A failed request returns an empty ResponseModel.
        /// </summary>
        public async Task<ResponseModel> BlockParticipant(string authToken, string participantId)
        {
            ResponseModel response = new ResponseModel();
            try
            {
                Dictionary<string, string> keyValues = new Dictionary<string, string>();
                keyValues.Add("auth", authToken);
                keyValues.Add("participantId", participantId);

                response = await MakeRequest<ResponseModel>(BaseUrl + "/Messaging/BlockParticipant", "POST", keyValues, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in class ChatAPI, BlockParticipant " + ex.Message);
            }
            return response;
        }

		public async Task<ResponseModel> UnblockParticipant(string authToken, string participantId)
		{
			ResponseModel response = new ResponseModel();
			try
			{
				Dictionary<string, string> keyValues = new Dictionary<string, string>();
				keyValues.Add("auth", authToken);
				keyValues.Add("participantId", participantId);

				response = await MakeRequest<ResponseModel>(BaseUrl + "/Messaging/UnblockParticipant", "POST", keyValues, false);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error in class ChatAPI, BlockParticipant " + ex.Message);
			}
			return response;
		}

		/// <summary>
		/// Fetches the server's block list and then rewrites the local Blocked flags to match it.
		/// </summary>
		public async Task<ChatBlockedParticipantsResponse> ListBlockedParticipants(string authToken)
		{
			ChatBlockedParticipantsResponse response = new ChatBlockedParticipantsResponse();
			try
			{
				Dictionary<string, string> keyValues = new Dictionary<string, string>();
				keyValues.Add("auth", authToken);

				response = await MakeRequest<ChatBlockedParticipantsResponse>(BaseUrl + "/Messaging/ListBlockedParticipants", "POST", keyValues, false);
                // Runs only when the request did not throw. A null response still clears every
                // local flag, because the second pass of the sync is skipped.
                await SyncBlockedParticipantsToDB(response);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error in class ChatAPI, ListBlockedParticipants " + ex.Message);
			}
			return response;
		}

        
		/// <summary>
		/// Works in two passes: it first sets Blocked to false on every stored participant, then
		/// sets it to true for each id in the server list. For example, if A, B and C are stored
		/// with B blocked and the server lists C, the result is A false, B false, C true. Listed
		/// ids with no local record are ignored.
		/// </summary>
		async Task SyncBlockedParticipantsToDB(ChatBlockedParticipantsResponse blockedParticipantsResponse)
		{
			var allChatParticipants = await DBClient.GetRecords<ChatParticipant>(ConstantsHelper.ChatParticipantStoreName);
			if (allChatParticipants != null && allChatParticipants.Any())
			{
				foreach (var participant in allChatParticipants)
				{
					participant.Blocked = false;
					DBClient.UpdateRecord(participant, ConstantsHelper.ChatParticipantStoreName);
				}
			}
            if(blockedParticipantsResponse!=null)
            {
				if (blockedParticipantsResponse.ListOfChatBlocks?.Any() == true)
				{
					foreach (var chatBlock in blockedParticipantsResponse.ListOfChatBlocks)
					{
						var participant = await DBClient.GetRecordById<ChatParticipant>(chatBlock.BlockedParticipantId, ConstantsHelper.ChatParticipantStoreName);
						if (participant != null)
						{
							participant.Blocked = true;
							DBClient.UpdateRecord(participant, ConstantsHelper.ChatParticipantStoreName);
						}
					}
				}
			}			
		}

		async Task SaveChatMessageToDB(FirebaseChatMessage firebaseChatMessage)
        {
            // Maps the Firebase message onto the stored shape: FrPId becomes FromPId, Msg becomes
            // Body and Time becomes Timestamp.
            var chatMessage = new ChatMessage
            {
                ToPId = firebaseChatMessage.ToPId,
                FromPId = firebaseChatMessage.FrPId,
                AppId = firebaseChatMessage.AppId,
                Body = firebaseChatMessage.Msg,
                Timestamp = firebaseChatMessage.Time
            };

            bool keyExists = false;
            // Picks a random key in the range 1 to int.MaxValue - 1, queries the message store for
            // it and retries until no record uses it, then adds the message under that key.
            do
            {
                var random = new Random();
                string generatedKey = random.Next(1, int.MaxValue).ToString();
                chatMessage.Key = generatedKey;

                var result = await DBClient.GetRecords<ChatMessage>(x => x.Key == generatedKey, ConstantsHelper.ChatMessageStoreName);

                keyExists = result?.Any() == true;
            }
            while (keyExists);
            DBClient.AddRecord(chatMessage, ConstantsHelper.ChatMessageStoreName);
        }

		/// <summary>
		/// The result of SendMessage; Blocked is chosen only for a "NotAllowed" reason.
		/// </summary>
		public enum SendMessageStatus
		{
			Success,
			Error,
			Blocked
		}
	}
}
