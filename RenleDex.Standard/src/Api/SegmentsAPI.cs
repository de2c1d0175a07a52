/*
 * Calls the server's Segment endpoints with the participant's auth token, all as POST requests
 * through the base client's MakeRequest. GetInstance builds a client from the given
 * DBManagerParams, copying the runtime, base URL, app code and platform into the base class. Each
 * method catches any exception, writes its message to the console and returns false or null, so
 * callers never receive an exception from these methods.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.Api
{
    /// <summary>
    /// The participant's segment (profiling) questions: whether all are answered, the questions
    /// with the given answers, and sending answers.
    /// </summary>
    public class SegmentsAPI : BaseAPIClient
    {
        static SegmentsAPI Instance;
        public static SegmentsAPI GetInstance(DBManagerParams mParams)
        {
            // A new client is built on every call and replaces the stored one, so each call works
            // with the params it was given.
            Instance = new SegmentsAPI(mParams);
            return Instance;
        }
        SegmentsAPI(DBManagerParams mParams)
        {
            runtime = mParams.JSRuntime;
            BaseUrl = mParams.BaseUrl;
            AppCode = mParams.AppCode;
            platform = mParams.Platform;
        }

        /// <summary>
        /// False also when the request fails, so the questions are asked again.
        /// </summary>
        public async Task<bool> CheckSegmentsCompletedStatus(string authToken)
        {
            try
            {
                // The token is the only parameter sent.
                var postParams = new Dictionary<string, string> { { "auth", authToken } };
                var response = await MakeRequest<SegmentCompletedResponseModel>($"{BaseUrl}/Segment/CheckSegmentsCompletedStatus", "POST", postParams);
                // A null response and a null Completed both count as not completed.
                return response?.Completed ?? false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in CheckSegmentsCompletedStatus " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Null when the request fails.
        /// </summary>
        public async Task<ParticipantSegment> GetParticipantSegmentQuestions(string authToken)
        {
            try
            {
                var postParams = new Dictionary<string, string> { { "auth", authToken } };
                // The deserialized reply is returned as it is, so it may itself be null.
                return await MakeRequest<ParticipantSegment>($"{BaseUrl}/Segment/GetParticipantSegmentQuestions", "POST", postParams);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in GetParticipantSegmentQuestions " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns whether the server took the answers.
        /// </summary>
        public async Task<bool> SendSegmentsResponse(string authToken, int eventId, SegmentResponseObject segmentResponses)
        {
            try
            {
                // The answers object is flattened into key-value fields, and auth and eventId are
                // then added to them.
                var postParams = APIHelper.ToKeyValue(segmentResponses);
                postParams.Add("auth", authToken);
                postParams.Add("eventId", eventId.ToString());
                var response = await MakeRequest<ResponseModel>($"{BaseUrl}/Segment/SendSegmentsResponse", "POST", postParams);
                // A null reply and a null Success both count as the answers not being taken.
                return response?.Success ?? false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured in SendSegmentsResponse " + ex.Message);
                return false;
            }
        }
    }
}
