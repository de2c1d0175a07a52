/*
 * Turns several kinds of participant answers into JsonDialogueEvent payloads for the event hub.
 * Each public overload copies the chosen option ids, ranks or scale values into Data entries. It
 * wraps them in Item records together with the question id, trimmed text and a short type code. It
 * then builds the event from the auth string and a route name taken from EventHubRouteType. The
 * two private mappers turn the caller's type names into those short codes, matching
 * case-insensitively and returning an empty string for names they do not know; no state is kept
 * between calls.
 */
using RenleDex.Standard.Model;
using RenleDex.Standard.ViewModels.EventHub;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard.HelperClasses
{
    public class DialogueIngestorHelper
    {
        /// <summary>
        /// This function creates payload to register participant response to a program question
        /// </summary>
        /// <param name="resp">ProgramQuestionResponse</param>
        /// <param name="participantId">participant id</param>
        /// <param name="auth">auth</param>
        /// <param name="questiontype">poll</param>
        /// <returns>JsonDialogueEvent</returns>
        public static JsonDialogueEvent GetJsonDialogueEvent(ProgramQuestionResponse resp, int participantId, string auth, string questiontype)
        {
            // One Data entry per selected option id, in the order the response lists them; a null
            // or empty OptionIds leaves the array empty rather than null.
            List<RenleDex.Standard.ViewModels.EventHub.Data> dataList = new List<RenleDex.Standard.ViewModels.EventHub.Data>();
            if (resp.OptionIds != null && resp.OptionIds.Any())
            {
                foreach (var item in resp.OptionIds)
                {
                    dataList.Add(new RenleDex.Standard.ViewModels.EventHub.Data
                    {
                        Id = item,
                    });
                }
            }

            List<RenleDex.Standard.ViewModels.EventHub.Item> items = new List<RenleDex.Standard.ViewModels.EventHub.Item>
            {
                new RenleDex.Standard.ViewModels.EventHub.Item
                {
                    // The event always carries exactly one Item for this question; text that is
                    // null or whitespace becomes an empty string, otherwise it is trimmed, so "
                    // yes " is sent as "yes".
                    ItemId = resp.ProgramQuestionId,
                    Text = string.IsNullOrWhiteSpace(resp.Text) ? string.Empty : resp.Text.Trim(),
                    Type = GetProgramQuestionType(questiontype),
                    Data = dataList.ToArray(),
                }
            };

            // The route is the enum member's name, so renaming that member changes the route
            // string sent; of the four overloads only this one sets ProgramId.
            return new JsonDialogueEvent(auth, EventHubRouteType.program.ToString())
            {
                ParticipantId = participantId,
                ProgramId = resp.ProgramId,
                Items = items.ToArray()
            };
        }

        /// <summary>
        /// Builds a single-answer event for a group selection question: the selected option becomes
        /// the only Data entry and the item text is always empty.
        /// </summary>
        public static JsonDialogueEvent GetJsonDialogueEvent(GroupSelectionRequest resp, string questiontype)
        {
            List<RenleDex.Standard.ViewModels.EventHub.Data> dataList = new List<RenleDex.Standard.ViewModels.EventHub.Data>();
            if (resp != null)
            {
                dataList.Add(new RenleDex.Standard.ViewModels.EventHub.Data
                {
                    Id = resp.SelectedOptionId
                });
            }

            List<RenleDex.Standard.ViewModels.EventHub.Item> items = new List<RenleDex.Standard.ViewModels.EventHub.Item>
            {
                new RenleDex.Standard.ViewModels.EventHub.Item
                {
                    ItemId = resp.QuestionId,
                    Text = string.Empty,
                    Type = GetProgramQuestionType(questiontype),
                    Data = dataList.ToArray(),
                }
            };
            // The route is written back onto the request object, so the caller sees resp.Route
            // changed after this call; the event then takes auth, route and participant id from
            // the request itself rather than from parameters.
            resp.Route = EventHubRouteType.groupselections.ToString();
            return new JsonDialogueEvent(resp.Auth, resp.Route)
            {
                ParticipantId = resp.ParticipantId,
                Items = items.ToArray(),
            };
        }

        /// <summary>
        /// Collects every answer form a dialogue response may hold into one Data array: option ids
        /// first, then ranking entries with their rank as Val, then scaling entries with their
        /// value as Val. No participant or program id is assigned in this overload.
        /// </summary>
        public static JsonDialogueEvent GetJsonDialogueEvent(DialogueOptionsResponse resp, string auth, string notificationType)
        {
            List<RenleDex.Standard.ViewModels.EventHub.Data> dataList = new List<RenleDex.Standard.ViewModels.EventHub.Data>();

            if (resp.OptionIds != null && resp.OptionIds.Any())
            {
                foreach (var item in resp.OptionIds)
                {
                    dataList.Add(new RenleDex.Standard.ViewModels.EventHub.Data
                    {
                        Id = item
                    });
                }
            }

            // Ranking answers pair an item id with its rank; example: items 7 and 9 ranked 2 and 1
            // add Data {Id 7, Val 2} and {Id 9, Val 1} after any option ids.
            if (resp.rankingDialougeResponses != null && resp.rankingDialougeResponses.Any())
            {
                foreach (var item in resp.rankingDialougeResponses)
                {
                    dataList.Add(new RenleDex.Standard.ViewModels.EventHub.Data
                    {
                        Id = item.NotificationItemId,
                        Val = item.NotificationItemRank
                    });
                }
            }

            if (resp.scalingDialougeResponses != null && resp.scalingDialougeResponses.Any())
            {
                foreach (var item in resp.scalingDialougeResponses)
                {
                    dataList.Add(new RenleDex.Standard.ViewModels.EventHub.Data
                    {
                        Id = item.NotificationItemId,
                        Val = item.NotificationItemValue
                    });
                }
            }

            List<RenleDex.Standard.ViewModels.EventHub.Item> items = new List<RenleDex.Standard.ViewModels.EventHub.Item>
            {
                new RenleDex.Standard.ViewModels.EventHub.Item
                {
                    // Type comes from GetDialogueType, so notificationType must not be null
                    // because ToLower is called on it; a name it does not know leaves Type empty.
                    ItemId = resp.NotificationId,
                    Text = string.IsNullOrWhiteSpace(resp.Text) ? string.Empty : resp.Text.Trim(),
                    Type = GetDialogueType(notificationType),
                    Data = dataList.ToArray(),
                }
            };

            return new JsonDialogueEvent(auth, EventHubRouteType.dialogue.ToString())
            {
                Items = items.ToArray()
            };
        }

        /// <summary>
        /// Builds one survey event holding an Item per questionnaire response, each with its own
        /// Data array filled in the same option, rank, scale order as the dialogue overload.
        /// </summary>
        public static JsonDialogueEvent GetJsonDialogueEvent( SurveyResponseList responsesList, string auth, List<Notification> notifications)
        {
            var allResponses = responsesList.questionnaireResponse;
            List<RenleDex.Standard.ViewModels.EventHub.Item> items = new List<ViewModels.EventHub.Item>();
            foreach (var item in allResponses)
            {
                List<RenleDex.Standard.ViewModels.EventHub.Data> dataList = new List<RenleDex.Standard.ViewModels.EventHub.Data>();
                if (item.OptionId != null && item.OptionId.Any())
                {
                    foreach (var inner in item.OptionId)
                    {
                        dataList.Add(new RenleDex.Standard.ViewModels.EventHub.Data
                        {
                            Id = inner
                        });
                    }
                }

                if (item.RankingDialougeResponses != null && item.RankingDialougeResponses.Any())
                {
                    foreach (var inner in item.RankingDialougeResponses)
                    {
                        dataList.Add(new RenleDex.Standard.ViewModels.EventHub.Data
                        {
                            Id = inner.NotificationItemId,
                            Val = inner.NotificationItemRank
                        });
                    }
                }

                if (item.scalingDialogueResponses != null && item.scalingDialogueResponses.Any())
                {
                    foreach (var inner in item.scalingDialogueResponses)
                    {
                        dataList.Add(new RenleDex.Standard.ViewModels.EventHub.Data
                        {
                            Id = inner.NotificationItemId,
                            Val = inner.NotificationItemValue
                        });
                    }
                }

                // Each response's type is found by matching its NotificationId in notifications;
                // every response needs a matching notification, because FirstOrDefault returns
                // null when none matches and reading NotificationType from null throws.
                items.Add(new RenleDex.Standard.ViewModels.EventHub.Item
                {
                    ItemId = item.NotificationId,
                    Text = string.IsNullOrWhiteSpace(item.TextFeedback) ? string.Empty : item.TextFeedback.Trim(),
                    Type = GetDialogueType(notifications.FirstOrDefault(e => e.Id == item.NotificationId).NotificationType),
                    Data = dataList.ToArray(),
                });
            }

            // Items keep the order of questionnaireResponse, and the questionnaire id travels as
            // SurveyId.
            return new JsonDialogueEvent(auth, EventHubRouteType.survey.ToString())
            {
                Items = items.ToArray(),
                SurveyId = responsesList.questionnaireId
            };
        }

        /// <summary>
        /// Maps notification type names to event type codes; example: "ChoiceAction" and
        /// "MultipleChoiceAction" both lower-case to a poll case and give "poll". The input must
        /// not be null because ToLower is called on it, and any unlisted name returns an empty
        /// string.
        /// </summary>
        private static string GetDialogueType(string notificationType)
        {
            string type = string.Empty;
            switch (notificationType.ToLower())
            {
                case "textaction":
                case "textmultipleanswersoption":
                    type = "text";
                    break;
                case "choiceaction":
                case "multiplechoiceaction":
                    type = "poll";
                    break;
                case "correctanswerchoice":
                    type = "correct";
                    break;
                case "rankingaction":
                    type = "rank";
                    break;
                case "scalingaction":
                    type = "scale";
                    break;
            }

            return type;
        }

        /// <summary>
        /// Smaller mapping for program and group selection questions: only "choiceaction" (giving
        /// "poll") and "text" are known after lower-casing; anything else, including "poll" itself,
        /// returns an empty string.
        /// </summary>
        private static string GetProgramQuestionType(string type)
        {
            string questionType = string.Empty;
            switch (type.ToLower())
            {
                case "choiceaction":
                    questionType = "poll";
                    break;
                case "text":
                    questionType = "text";
                    break;
            }

            return questionType;
        }

    }
}
