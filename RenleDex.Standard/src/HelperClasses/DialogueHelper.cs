/*
 * Supports dialogue items. It checks a chosen option against a stored hash, maps a dialogue type
 * to an icon glyph, and submits text or option answers. Both submit methods build a
 * DialogueOptionsResponse and pass it to PostDialogueResponse, which sends it through the ingestor
 * API. Only on success does it run the caller's callback, which records the answer through
 * DialogueSQLClient, so a failed post makes no local update. GetCellState decides how a
 * correct-answer-choice option is drawn from the view state, the feedback flag, the hash check and
 * the selection.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenleDex.Standard.HelperClasses
{
    public static class DialogueHelper
    {
        public static bool IsOptionCorrect(int OptionId, string NotificationCorrectOptionHash)
        {
            // Hashes the option id's decimal text with SHA256 and compares it with the stored
            // hash, so the correct option is known only through its hash.
            return Standard.HelperClasses.HashManager.VerifyHash(OptionId.ToString(), "SHA256", NotificationCorrectOptionHash);
        }

        public static string GetFontAwesomeIcon(string forDialogueType)
        {
            // The string is converted with NoAction as the fallback. Some types share a glyph:
            // single and multiple choice, and text and multiple-answer text.
            switch (forDialogueType.ToEnum(DialoguesItemType.NoAction))
            {
                case DialoguesItemType.NoAction:
                    return "\uf129";
                case DialoguesItemType.ChoiceAction:
                    return "\uf080";
                case DialoguesItemType.MultipleChoiceAction:
                    return "\uf080";
                case DialoguesItemType.TextAction:
                    return "\uf0e6";
                case DialoguesItemType.TextMultipleAnswersOption:
                    return "\uf0e6";
                case DialoguesItemType.CorrectAnswerChoice:
                    return "\uf00c";
                case DialoguesItemType.RankingAction:
                    return "\uf161";
                case DialoguesItemType.ScalingAction:
                    return "\uf1de";
                case DialoguesItemType.Folder:
                    return "\uf07c";
                case DialoguesItemType.Questionnaire:
                    return "\uf0cb";
            }
            // A type with no case here gets an empty string.
            return "";
        }

        public static async Task<ResponseStatus> SubmitTextDialogueReponse(string authToken, int DialogueId, string text, DBManagerParams dbParams)
        {
            Model.DialogueOptionsResponse dialoguesOptionsResponse = new Model.DialogueOptionsResponse()
            {
                NotificationId = DialogueId,
                Text = text
            };
           var response= await PostDialogueResponse(authToken, dialoguesOptionsResponse, dbParams, () =>
            {
                // Runs only after a successful post, and marks the dialogue answered with the
                // submitted text.
                DialogueSQLClient.GetInstance(dbParams).UpdateNotificationAnswred(DialogueId, text);
            });
            return response; 
        }

        public static async Task<ResponseStatus> SubmitOptionsDialogueReponse(string authToken, DialoguesItemType type, List<NotificationOption> options, DBManagerParams dbParams)
        {
            // The list must not be empty, or FirstOrDefault yields null and this line throws. The
            // first option's NotificationId is used for the whole response.
            int DialogueId = options.FirstOrDefault().NotificationId;
            Model.DialogueOptionsResponse dialoguesOptionsResponse = new Model.DialogueOptionsResponse()
            {
                NotificationId = DialogueId
            };

            // Choice, multiple choice and correct-answer types send only the ids of selected
            // options. Ranking and scaling send every option with its rank or value. Any other
            // type sends just the dialogue id.
            if (type == DialoguesItemType.ChoiceAction ||
                type == DialoguesItemType.MultipleChoiceAction)
            {
                dialoguesOptionsResponse.OptionIds = options.Where(x => x.IsSelected).Select(x => x.Id).ToList();
            }
            else if (type == DialoguesItemType.CorrectAnswerChoice)
            {
                dialoguesOptionsResponse.OptionIds = options.Where(x => x.IsSelected).Select(x => x.Id).ToList();
            }
            else if (type == DialoguesItemType.RankingAction)
            {
                dialoguesOptionsResponse.rankingDialougeResponses = new List<RankingDialougeResponse>(options.Select(x => new RankingDialougeResponse()
                {
                    NotificationItemId = x.Id,
                    NotificationItemRank = x.NotificationItemGivenRank
                }).ToList());
            }
            else if (type == DialoguesItemType.ScalingAction)
            {
                dialoguesOptionsResponse.scalingDialougeResponses = new List<ScalingDialougeResponse>(options.Select(x => new ScalingDialougeResponse()
                {
                    NotificationItemId = x.Id,
                    NotificationItemValue = x.GivenScaleValue
                }).ToList());
            }

            var response = await PostDialogueResponse(authToken, dialoguesOptionsResponse, dbParams, () =>
            {
                // For every type, success marks the dialogue answered with no text and passes all
                // options, selected or not, to SaveRankingDialogueResponses.
                DialogueSQLClient.GetInstance(dbParams).UpdateNotificationAnswred(DialogueId, null);
                DialogueSQLClient.GetInstance(dbParams).SaveRankingDialogueResponses(options);
            });
            return response;
        }

        public static async Task<ResponseStatus> PostDialogueResponse(string authToken, Model.DialogueOptionsResponse request, DBManagerParams dbParams, Action onSuccess)
        {
            ResponseModel response = new ResponseModel();
            // The first ResponseModel is replaced by the API result. An exception from the call
            // reaches the caller, and onSuccess does not run.
            response = await Api.DialogueIngestorAPI.GetInstance(dbParams).PostNotificationFeedback(authToken, request);

            if (response.Success)
            {
                // onSuccess may be null, in which case a successful post still returns Success.
                onSuccess?.Invoke();
                return ResponseStatus.Success;
            }
            else
            {
                return ResponseStatus.Failed;
            }
        }
        public static PickCorrectCellState GetCellState(CorrectAnswerChoiceHelperModel correctAnswerChoiceFields, int notificationItemId, bool isOptionSelected)
        {
            // Any viewState other than UnFreezed counts as answered. While unfrozen, only the
            // selection decides the state.
            if (correctAnswerChoiceFields.viewState == ViewState.UnFreezed)
            {
                return isOptionSelected == false ? PickCorrectCellState.Unanswered : PickCorrectCellState.UnansweredSelected;
            }
            else
            {
                // With feedback on, the hash check splits the states: a selected correct option
                // gives AnsweredSelectedCorrect, and a selected wrong one gives
                // AnsweredSelectedInCorrect. An unselected correct option gives
                // AnsweredUnselectedCorrect, and an unselected wrong one gives AnsweredUnselected.
                if (correctAnswerChoiceFields.ShowCorrectFeedbackToClients)
                {
                    if (IsOptionCorrect(notificationItemId, correctAnswerChoiceFields.CorrectOptionHash))
                    {
                        return isOptionSelected == true ? PickCorrectCellState.AnsweredSelectedCorrect : PickCorrectCellState.AnsweredUnselectedCorrect;
                    }
                    else
                    {
                        return isOptionSelected == true ? PickCorrectCellState.AnsweredSelectedInCorrect : PickCorrectCellState.AnsweredUnselected;
                    }
                }
                else
                {
                    // With feedback off, the hash is never checked and only the selection matters.
                    return isOptionSelected == true ? PickCorrectCellState.AnsweredSelected : PickCorrectCellState.AnsweredUnselected;
                }
            }
        }
    }
}
