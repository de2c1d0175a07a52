/*
 * Survey answers to send, grouped per questionnaire. JsonIgnore here comes from System.Text.Json,
 * so Id and NotificationType are dropped only when serializing with that library, not with
 * Json.NET.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RenleDex.Standard.Model
{
    public class SurveyDialogueModel
    {
        [JsonIgnore]
        public int Id { get; set; }
        public int NotificationId { get; set; }
        public List<int> OptionId { get; set; }
        public string TextFeedback { get; set; }
        [JsonIgnore]
        public NotificationType NotificationType { get; set; }
        public List<RankingDialougeResponse> RankingDialougeResponses { get; set; }
        public List<ScalingDialougeResponse> scalingDialogueResponses { get; set; }
    }
    public class SurveyResponseList
    {
        public int questionnaireId { get; set; }
        /// <summary>
        /// Starts as an empty list, so responses can be added without creating it first.
        /// </summary>
        public List<SurveyDialogueModel> questionnaireResponse = new List<SurveyDialogueModel>();
    }
}
