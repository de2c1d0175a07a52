/*
 * Collects one user's answers to a survey in memory and sends them in a single request. Each
 * AddOrUpdateResponse call replaces any earlier answer for the same dialogue ID and immediately
 * marks that dialogue as answered in the local database. SubmitSurveyResponse then posts the whole
 * list through DialogueIngestorAPI. Only on success does it mark the survey ID itself as answered.
 * An instance is meant for one survey: the ID passed to the constructor becomes the
 * questionnaireId of the request.
 */
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using RenleDex.Standard.ViewModels.EventHub;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.HelperClasses
{
    public class SurveyManager
    {
        #region Private Fields
        /// <summary>
        /// The reference is readonly, but its questionnaireResponse list is changed in place by the
        /// add and remove methods. At most one entry exists per dialogue ID.
        /// </summary>
        private readonly SurveyResponseList _surveyRequestList;
        private readonly int _surveyId;
        private readonly DBManagerParams _dBParams;
        #endregion

        #region Constructor
        public SurveyManager(int surveyId, DBManagerParams dBParams)
        {
            _surveyId = surveyId;
            _dBParams = dBParams;
            _surveyRequestList = new SurveyResponseList
            {
                questionnaireId = _surveyId,
                questionnaireResponse = new List<SurveyDialogueModel>()
            };
        }
        #endregion

        #region interface implementation

        public bool HasResponseItems => _surveyRequestList.questionnaireResponse
       .Any();
        /// <summary>
        /// Builds a new list on every read, with one "correct" Item for each CorrectAnswerChoice
        /// answer. That Item carries the first selected option ID, which is 0 if the answer has
        /// none.
        /// </summary>
        public List<Item> PickCorrectResponseList
        {
            get
            {
                if (!_surveyRequestList.questionnaireResponse.Any())
                    return new List<Item>();
                List<Item> subItemsResponseList = new List<Item>();
                _surveyRequestList.questionnaireResponse.ForEach((SurveyDialogueModel response) =>
                {
                    if (response.NotificationType == NotificationType.CorrectAnswerChoice)
                    {
                        subItemsResponseList.Add(new Item
                        {
                            ItemId = response.NotificationId,
                            Type = EventHubItemType.correct.ToString(),
                            Data = new Data[] { new Data()
                                        {
                                           Id = response.OptionId.FirstOrDefault(),
                                        }
                                     }
                        });
                    }
                });
                return subItemsResponseList;
            }
        }

        /// <summary>
        /// The single-choice cases use First on the selected options and throw
        /// InvalidOperationException when nothing is selected. For a type not listed, no answer is
        /// stored, but the earlier entry has still been removed and the database calls still run.
        /// </summary>
        public void AddOrUpdateResponse(int dialogueId, DialoguesItemType type, List<NotificationOption> options)
        {
            RemoveResponseIfExists(dialogueId);
            switch (type)
            {
                case DialoguesItemType.ChoiceAction:
                    _surveyRequestList.questionnaireResponse.Add(new SurveyDialogueModel
                    {
                        NotificationId = dialogueId,
                        NotificationType = NotificationType.ChoiceAction,
                        OptionId = new List<int>
                        {
                            options.First(x=> x.IsSelected).Id
                        }
                    });
                    break;
                case DialoguesItemType.CorrectAnswerChoice:
                    _surveyRequestList.questionnaireResponse.Add(new SurveyDialogueModel
                    {
                        NotificationId = dialogueId,
                        NotificationType = NotificationType.CorrectAnswerChoice,
                        OptionId = new List<int>
                        {
                            options.First(x=> x.IsSelected).Id
                        }
                    });
                    break;
                case DialoguesItemType.MultipleChoiceAction:
                    _surveyRequestList.questionnaireResponse.Add(new SurveyDialogueModel
                    {
                        NotificationId = dialogueId,
                        NotificationType = NotificationType.MultipleChoiceAction,
                        OptionId = options.Where(x=> x.IsSelected).Select(x => x.Id).ToList()
                    });
                    break;
                // Ranking and scaling answers record every option passed in with its given rank or
                // scale value, not just the selected ones.
                case DialoguesItemType.RankingAction:
                    _surveyRequestList.questionnaireResponse.Add(new SurveyDialogueModel
                    {
                        NotificationId = dialogueId,
                        NotificationType = NotificationType.RankingAction,
                        RankingDialougeResponses = new List<RankingDialougeResponse>(options.Select(x=> new RankingDialougeResponse { NotificationItemId = x.Id, NotificationItemRank = x.NotificationItemGivenRank }))
                    });
                    break;
                case DialoguesItemType.ScalingAction:
                    _surveyRequestList.questionnaireResponse.Add(new SurveyDialogueModel
                    {
                        NotificationId = dialogueId,
                        NotificationType = NotificationType.ScalingAction ,
                        scalingDialogueResponses = new List<ScalingDialougeResponse>(options.Select(x=> new ScalingDialougeResponse { NotificationItemId = x.Id , NotificationItemValue = x.GivenScaleValue }))
                    });
                    break;                
            }

            // These database updates run right away for every answer type, independent of whether
            // the later submit succeeds. SaveRankingDialogueResponses receives the options for
            // every type.
            DialogueSQLClient.GetInstance(_dBParams).UpdateNotificationAnswred(dialogueId);//Mark answered in database
            DialogueSQLClient.GetInstance(_dBParams).SaveRankingDialogueResponses(options);
        }

        /// <summary>
        /// The text overload stores only the ID and the feedback, leaving NotificationType at its
        /// default, and passes the text along when marking the dialogue answered.
        /// </summary>
        public void AddOrUpdateResponse(int dialogueId, String text)
        {
            RemoveResponseIfExists(dialogueId);
            _surveyRequestList.questionnaireResponse.Add(new SurveyDialogueModel
            {
                NotificationId = dialogueId,
                TextFeedback = text
            });
            DialogueSQLClient.GetInstance(_dBParams).UpdateNotificationAnswred(dialogueId, text);//Mark answered in database
        }

        public void RemoveResponseIfExists(int dialogueId)
        {
            var response = _surveyRequestList.questionnaireResponse.FirstOrDefault(x => x.NotificationId == dialogueId);
            if (response != null)
            {
                _surveyRequestList.questionnaireResponse.Remove(response);
            }
        }

        public async Task<ResponseStatus> SubmitSurveyResponse(string authToken)
        {
            // An empty answer list counts as Success and sends nothing. Otherwise the result comes
            // from the API call, and the callback that marks the survey answered runs only when
            // the response reports Success.
            return HasResponseItems == false ? ResponseStatus.Success : await PostSurveyResponse(authToken, _surveyRequestList, () =>
                      {
                          DialogueSQLClient.GetInstance(_dBParams).UpdateNotificationAnswred(_surveyId);//Mark answered in database
                      });
        }
        #endregion

        #region Private Methods
        private async Task<ResponseStatus> PostSurveyResponse(string authToken, SurveyResponseList request, Action onSuccess)
        {
            ResponseModel retVal = new ResponseModel();
            retVal = await DialogueIngestorAPI.GetInstance(_dBParams).PostSurveyFeedback(authToken, request);
            if (retVal.Success)
            {
                onSuccess?.Invoke();
                return ResponseStatus.Success;
            }
            return ResponseStatus.Failed;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// identityId is a zero-based index. With totalCount 3, index 0 is First, 2 is Last and 1
        /// is Middle. A count of 1 is checked first, so that single item is OnlyItem rather than
        /// First.
        /// </summary>
        public static SurveyItemPosition GetSurveyItemPosition(int identityId, int totalCount)
        {
            if (totalCount == 1)
            {
                return SurveyItemPosition.OnlyItem;
            }
            if (identityId == 0)
            {
                return SurveyItemPosition.First;
            }
            if (identityId == totalCount - 1)
            {
                return SurveyItemPosition.Last;
            }
            return SurveyItemPosition.Middle;
        }

        #endregion
    }
}
