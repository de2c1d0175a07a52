/*
 * Converts one event's locally stored user state to and from the user-state objects exchanged
 * elsewhere. The state covers saved programs, evaluation answers, program question answers,
 * dialogue and survey answers, favourite participants and participant notes.
 * GetEventUserStateFromDB reads each category through the SQL clients and assembles a single
 * EventUserStateActivityExtension. SyncStateToDB works the other way: it always stores the state
 * header, and only when the response is flagged as updated does it write each category back,
 * clearing saved programs, favourites and notes before re-applying the incoming ones.
 * GetDialogueResponse encodes answers with 0 meaning "no rank" and -1 meaning "no scale value",
 * and SyncStateToDB decodes them with the same values, so the two must stay in step.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using EventApp.Core.Model;
using UserStateManagement.Standard.Model;
using RenleDex.Standard.HelperClasses;
using UserStateStore = EventApp.Core.Model.UserStateStore;
using RankingDialougeResponse = RenleDex.Standard.Model.RankingDialougeResponse;
using ScalingDialougeResponse = RenleDex.Standard.Model.ScalingDialougeResponse;

namespace EventApp.Core.HelperClasses.UserStateAPI;

/// <summary>
/// Has only static methods and keeps no state of its own; every call fetches its client through
/// getInstance or GetInstance, and every async database call is blocked on with .Result or .Wait().
/// </summary>
public class StateManagerHelper
{
    /// <summary>
    /// Each list comes from its own helper. Every helper starts from, or returns, a new list, so on
    /// a normal return none of the properties set here is null, though each may be empty.
    /// </summary>
    public static EventUserStateActivityExtension GetEventUserStateFromDB(int eventId)
    {
        UserStateStore userStateStore = SQLClient.getInstance().getUserStateStore(eventId);
        EventUserStateActivityExtension eventUserStateObject = new EventUserStateActivityExtension();
        // Id falls back to an empty string when there is no stored row for the event or its guid
        // is blank.
        eventUserStateObject.Id = ((userStateStore != null && !string.IsNullOrWhiteSpace(userStateStore.StateGuid)) ? userStateStore.StateGuid : string.Empty);
        eventUserStateObject.MyPrograms = GetMyProgramsFromStorage(eventId);
        eventUserStateObject.RespondedEvaluations = GetAnsweredEvaluationsFromStorage(eventId);
        eventUserStateObject.ProgramQuestionResponses = GetAnsweredProgramQuestionsFromStorage(eventId);
        eventUserStateObject.DialogueResponses = GetAnsweredDialoguesFromStorage(eventId);
        eventUserStateObject.SurveyResponses = GetAnsweredSurveysFromStorage(eventId);
        eventUserStateObject.FavouriteParticipants = GetMyFavouriteParticipantFromStorage(eventId);
        eventUserStateObject.ParticipantNotes = GetParticipantNotesFromStorage(eventId);
        return eventUserStateObject;
    }

    /// <summary>
    /// Keeps only the Id of each saved program item. The result is empty when the query returns
    /// null or no rows.
    /// </summary>
    private static List<MyProgram> GetMyProgramsFromStorage(int eventId)
    {
        List<MyProgram> myProg = new List<MyProgram>();
        var programFromDB = ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).GetMyProgramItems(string.Empty, eventId).Result;
        if (programFromDB != null && programFromDB.Any())
        {
            foreach (var item in programFromDB)
            {
                myProg.Add(new MyProgram(item.Id));
            }
        }

        return myProg;
    }

    /// <summary>
    /// Issues one evaluation-answer query per program of the event and flattens every stored answer
    /// into one list. Each answer keeps its question id, program id and answer, so the cost grows
    /// with the number of programs.
    /// </summary>
    private static List<RespondedEvaluation> GetAnsweredEvaluationsFromStorage(int eventId)
    {
        List<RespondedEvaluation> evaluations = new List<RespondedEvaluation>();
        var programList = ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).GetProgramItems(string.Empty, Convert.ToString(eventId)).Result;
        foreach (ProgramItems item in programList)
        {
            ProgramEvaluationAnswers evalwithprogid = ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).GetEvaluationAnswersForProgram(item.Id);
            // A program with no answer record, or with an empty AnswersDto, adds nothing.
            if (evalwithprogid != null && evalwithprogid.AnswersDto?.Any() == true)
            {
                foreach (ProgramEvaluationAnswersDTO answer in evalwithprogid.AnswersDto)
                {
                    RespondedEvaluation eval = new RespondedEvaluation
                    {
                        Id = answer.evaluationquestionid,
                        ProgramId = answer.ProgramId,
                        Answer = answer.Answer,
                    };
                    evaluations.Add(eval);
                }
            }
        }

        return evaluations;
    }

    /// <summary>
    /// Loads the stored question responses program by program and copies each one, field by field,
    /// from the RenleDex model into the UserStateManagement model that is returned.
    /// </summary>
    private static List<UserStateManagement.Standard.Model.ProgramQuestionResponse> GetAnsweredProgramQuestionsFromStorage(int eventId)
    {
        List<RenleDex.Standard.Model.ProgramQuestionResponse> responseQueList =
                    new List<RenleDex.Standard.Model.ProgramQuestionResponse>();
        List<ProgramItems> programList = ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).GetProgramItems(string.Empty, Convert.ToString(eventId)).Result;
        List<UserStateManagement.Standard.Model.ProgramQuestionResponse> programQuestions = new List<UserStateManagement.Standard.Model.ProgramQuestionResponse>();
        foreach (ProgramItems program in programList)
        {
            List<RenleDex.Standard.Model.ProgramQuestionResponse> programFromDB = ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).GetAllProgramQuestionResponses(program.Id).Result;
            if (programFromDB != null && programFromDB.Any())
            {
                foreach (var prog in programFromDB)
                {
                    // Stored rows carry a single OptionId. A nonzero value is wrapped in a
                    // one-element OptionIds list, so OptionId 7 gives [7], and SyncStateToDB later
                    // reduces that list back with FirstOrDefault. OptionId 0 leaves OptionIds as
                    // loaded. Note that the loaded object itself is modified.
                    if (prog.OptionId != 0)
                    {
                        prog.OptionIds = new List<int>();
                        prog.OptionIds.Add(prog.OptionId);
                    }

                    responseQueList.Add(prog);
                    programQuestions.Add(new UserStateManagement.Standard.Model.ProgramQuestionResponse
                    {
                        id = prog.id,
                        OptionId = prog.OptionId,
                        OptionIds = prog.OptionIds,
                        ProgramId = prog.ProgramId,
                        ProgramQuestionId = prog.ProgramQuestionId,
                        Text = prog.Text,
                    });
                }
            }
        }

        return programQuestions;
    }

    /// <summary>
    /// Reports only stand-alone dialogues: answered, not a child of a questionnaire
    /// (ParentQuestionnaireId 0) and not a questionnaire itself. Questionnaire children are
    /// reported under their survey by GetAnsweredSurveysFromStorage.
    /// </summary>
    private static List<DialogueResponse> GetAnsweredDialoguesFromStorage(int eventId)
    {
        var allNotification = DialogueSQLClient.GetInstance(DBFactory.DBManagerParams).GetDialogueItems(string.Empty, Convert.ToString(eventId)).Result;
        // An event with no dialogues returns an empty list instead of null.
        if (!allNotification.Any())
        {
            return new List<DialogueResponse>();
        }

        var dialogueResponses = new List<DialogueResponse>();
        foreach (var notification in allNotification)
        {
            if (notification.IsAnswered == true && notification.ParentQuestionnaireId == 0 && notification.Type != NotificationType.Questionnaire)
            {
                var dialogueResponse = GetDialogueResponse(notification);
                dialogueResponses.Add(dialogueResponse);
            }
        }

        return dialogueResponses;
    }

    /// <summary>
    /// Queries questionnaire notifications of the event directly through GetRecords; the client is
    /// cast to RenleDexSQLClient to reach that generic query. The type test compares the integer
    /// values of the enum.
    /// </summary>
    private static List<SurveyResponse> GetAnsweredSurveysFromStorage(int eventId)
    {
        var surveyItems = ((RenleDex.Standard.DB.RenleDexSQLClient)DialogueSQLClient.GetInstance(DBFactory.DBManagerParams)).GetRecords<Notification>(x => (int)x.Type == (int)NotificationType.Questionnaire && x.eventId == eventId, string.Empty).Result;
        var result = new List<SurveyResponse>();
        if (surveyItems != null && surveyItems.Any())
        {
            foreach (var surveyItem in surveyItems)
            {
                // Child questions are those whose ParentQuestionnaireId equals this
                // questionnaire's Id. They are fetched for every questionnaire, even one that
                // turns out to be unanswered.
                var childNotifications = ((RenleDex.Standard.DB.RenleDexSQLClient)DialogueSQLClient.GetInstance(DBFactory.DBManagerParams)).GetRecords<Notification>(x => x.ParentQuestionnaireId == surveyItem.Id, string.Empty).Result.ToList();
                // Only an answered questionnaire with at least one child becomes a SurveyResponse.
                // Each child is then encoded whatever its own IsAnswered value is.
                if (surveyItem.IsAnswered && childNotifications != null && childNotifications.Any())
                {
                    var childResponse = new List<DialogueResponse>();
                    foreach (var childNotification in childNotifications)
                    {
                        var dialogueResponse = GetDialogueResponse(childNotification);
                        childResponse.Add(dialogueResponse);
                    }

                    result.Add(new SurveyResponse
                    {
                        Id = surveyItem.Id,
                        QuestionnaireResponse = childResponse,
                    });
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Passes false to GetParticipants, where the favourites query passes true. It keeps only
    /// participants whose Note is non-null and passes IsValidString, pairing the participant Id
    /// with the note text.
    /// </summary>
    public static List<ParticipantNote> GetParticipantNotesFromStorage(int eventId)
    {
        var participantNotes = new List<ParticipantNote>();
        var participants = ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams).GetParticipants(eventId, false).Result;
        if (participants != null && participants.Any())
        {
            foreach (var participant in participants)
            {
                if (participant.Note != null && participant.Note.IsValidString())
                {
                    participantNotes.Add(new ParticipantNote(participant.Id, participant.Note));
                }
            }
        }

        return participantNotes;
    }

    /// <summary>
    /// Every participant returned by the query with the flag true is listed by Id; there is no
    /// further filtering here.
    /// </summary>
    private static List<FavouriteParticipant> GetMyFavouriteParticipantFromStorage(int eventId)
    {
        var myFavouriteParticipant = new List<FavouriteParticipant>();
        var participants = ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams).GetParticipants(eventId, true).Result;
        if (participants != null && participants.Any())
        {
            foreach (var participant in participants)
            {
                myFavouriteParticipant.Add(new FavouriteParticipant(participant.Id));
            }
        }

        return myFavouriteParticipant;
    }

    /// <summary>
    /// Whole body is in one try/catch. On any exception, writes already made stay in place and
    /// later steps are skipped. When IsUpdated is true, saved programs, favourites and notes are
    /// replaced by the incoming state, while evaluations, question answers and dialogue answers are
    /// only added or overwritten, never cleared.
    /// </summary>
    public static void SyncStateToDB(EventUserStateResponse eventUserStateResponse, int eventId)
    {
        try
        {
            var eventUserState = eventUserStateResponse.EventUserStateObject;
            // Header row for the event; the event id comes from the parameter, not from the
            // response.
            UserStateStore eventUserStateEntity = new UserStateStore
            {
                eventid = eventId,
                LastModified = eventUserState.LastModified,
                StateGuid = eventUserState.Id,
                StatePollingIntervalInSeconds = eventUserStateResponse.PollingTime,
            };
            // Saved before the IsUpdated check, so the guid, LastModified and polling interval are
            // refreshed even when no content changed.
            SQLClient.getInstance().SetUserStateStore(eventUserStateEntity);

            if (eventUserStateResponse.IsUpdated)
            {
                List<ProgramItems> programList = ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).GetProgramItems(string.Empty, Convert.ToString(eventId)).Result;
                if (programList != null && programList.Any())
                {
                    // First clears MyProgram on every program of the event and saves each one,
                    // then marks the programs listed in the state. For example, local {1,2} and
                    // incoming {2,3} leave 1 cleared and 2 and 3 marked, as long as 3 exists
                    // locally.
                    foreach (ProgramItems program in programList)
                    {
                        program.MyProgram = false;
                        ((RenleDex.Standard.DB.RenleDexSQLClient)ProgramSQLClient.GetInstance(DBFactory.DBManagerParams)).InsertOrReplaceRecordWithChildren<ProgramItems>(program, string.Empty);
                    }

                    if (eventUserState.MyPrograms?.Any() == true)
                    {
                        foreach (UserStateManagement.Standard.Model.MyProgram myProgId in eventUserState.MyPrograms)
                        {
                            // Incoming ids that match no local program are ignored.
                            var cm = programList.FirstOrDefault(x => x.Id == myProgId.Id);
                            if (cm != null)
                            {
                                cm.MyProgram = true;
                                // Setting cm.MyProgram changes only the in-memory item;
                                // MarkMyProgram is what stores the flag, and .Wait() blocks until
                                // it finishes.
                                ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).MarkMyProgram(cm.Id, true, eventId).Wait();
                            }
                        }
                    }
                }

                // Groups the answers by distinct program id and saves one ProgramEvaluationAnswers
                // per program. Answers for programs 4, 4 and 9 give two saves: program 4 with two
                // answers and program 9 with one.
                if (eventUserState.RespondedEvaluations?.Any() == true)
                {
                    foreach (int programId in eventUserState.RespondedEvaluations.Select(x => x.ProgramId).Distinct())
                    {
                        ProgramEvaluationAnswers evalwithprogid = new ProgramEvaluationAnswers
                        {
                            programid = programId,
                            AnswersDto = new List<ProgramEvaluationAnswersDTO>(),
                        };
                        var respondedEvalsWithProgramId = eventUserState.RespondedEvaluations.Where(x => x.ProgramId == programId).ToList();
                        if (respondedEvalsWithProgramId != null && respondedEvalsWithProgramId.Any())
                        {
                            foreach (var response in respondedEvalsWithProgramId)
                            {
                                ProgramEvaluationAnswersDTO evaluationAnswer = new ProgramEvaluationAnswersDTO
                                {
                                    ProgramId = programId,
                                    evaluationquestionid = response.Id,
                                    Answer = response.Answer,
                                };
                                evalwithprogid.AnswersDto.Add(evaluationAnswer);
                            }
                        }

                        ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).SaveEvaluationAnswer(evalwithprogid);
                    }

                    // Second pass over the same distinct ids marks each program IsEvaluated and
                    // saves it. Ids not found for this event are skipped.
                    foreach (int programId in eventUserState.RespondedEvaluations.Select(x => x.ProgramId).Distinct())
                    {
                        ProgramItems rateProgram = ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).GetItemFromProgramList(programId, eventId);
                        if (rateProgram != null)
                        {
                            rateProgram.IsEvaluated = true;
                            ((RenleDex.Standard.DB.RenleDexSQLClient)ProgramSQLClient.GetInstance(DBFactory.DBManagerParams)).InsertOrReplaceRecordWithChildren<ProgramItems>(rateProgram, string.Empty);
                        }
                    }
                }

                // Each response is converted back to the RenleDex model and saved on its own;
                // stored responses absent from the state are left untouched.
                if (eventUserState.ProgramQuestionResponses?.Any() == true)
                {
                    foreach (var response in eventUserState.ProgramQuestionResponses)
                    {
                        RenleDex.Standard.Model.ProgramQuestionResponse pqr = new RenleDex.Standard.Model.ProgramQuestionResponse
                        {
                            id = response.id,
                            OptionId = response.OptionId,
                            OptionIds = response.OptionIds,
                            ProgramId = response.ProgramId,
                            ProgramQuestionId = response.ProgramQuestionId,
                            Text = response.Text,
                        };

                        // Reduces the list back to one OptionId: [7,9] gives 7, an empty list
                        // gives 0 (the default for int), and a null list keeps OptionId as it was.
                        pqr.OptionId = pqr.OptionIds != null ? pqr.OptionIds.FirstOrDefault() : pqr.OptionId;

                        ProgramSQLClient.GetInstance(DBFactory.DBManagerParams).SaveProgramQuestionResponse(pqr);
                    }
                }

                var allDialogues = DialogueSQLClient.GetInstance(DBFactory.DBManagerParams).GetDialogueItems(string.Empty, Convert.ToString(eventId)).Result;
                // For each answered dialogue, the stored notification is loaded by Id, marked read
                // and answered, has its options rewritten from the response, and is saved with its
                // children. Ids not found locally are skipped.
                if (eventUserState.DialogueResponses?.Any() == true)
                {
                    foreach (var answeredDialoque in eventUserState.DialogueResponses)
                    {
                        var dialoqData = ((RenleDex.Standard.DB.RenleDexSQLClient)DialogueSQLClient.GetInstance(DBFactory.DBManagerParams)).GetRecordById<Notification>(answeredDialoque.Id, string.Empty).Result;
                        if (dialoqData != null)
                        {
                            dialoqData.IsRead = true;
                            dialoqData.IsAnswered = true;

                            if (dialoqData.NotificationOptions?.Any() == true)
                            {
                                foreach (var notificationOptionItem in dialoqData.NotificationOptions)
                                {
                                    // Selection is rewritten only when OptionIds is present.
                                    // OptionIds [5] selects option 5 and deselects every other
                                    // option.
                                    if (answeredDialoque.OptionIds != null)
                                    {
                                        bool isSelected = answeredDialoque.OptionIds.Contains(notificationOptionItem.Id);
                                        notificationOptionItem.IsSelected = isSelected;
                                    }

                                    // Options missing from the ranking list get rank 0, the same
                                    // value GetDialogueResponse treats as unranked. Rankings
                                    // {(10,1),(11,2)} leave option 12 at 0.
                                    if (answeredDialoque.RankingDialougeResponses != null)
                                    {
                                        var rankingDialogueResponse = answeredDialoque.RankingDialougeResponses.FirstOrDefault(x => x.NotificationItemId == notificationOptionItem.Id);
                                        notificationOptionItem.NotificationItemGivenRank = rankingDialogueResponse != null ? rankingDialogueResponse.NotificationItemRank : 0;
                                    }

                                    // Options missing from the scaling list get -1, which
                                    // GetDialogueResponse treats as "no value given".
                                    if (answeredDialoque.ScalingDialougeResponses != null)
                                    {
                                        var scalingDialogueResponse = answeredDialoque.ScalingDialougeResponses.FirstOrDefault(x => x.NotificationItemId == notificationOptionItem.Id);
                                        notificationOptionItem.GivenScaleValue = scalingDialogueResponse != null ? scalingDialogueResponse.NotificationItemValue : -1;
                                    }
                                }
                            }
                            else if (dialoqData.NotificationType == "TextAction" || dialoqData.NotificationType == "TextMultipleAnswersOption")
                            {
                                // Text is written only for notifications without options whose
                                // NotificationType string is one of the two text kinds; a null
                                // text is stored as empty. This branch tests the string
                                // NotificationType, while GetDialogueResponse tests the Type enum.
                                dialoqData.TextAnswer = answeredDialoque.Text ?? string.Empty;
                            }

                            ((RenleDex.Standard.DB.RenleDexSQLClient)DialogueSQLClient.GetInstance(DBFactory.DBManagerParams)).InsertOrReplaceRecordWithChildren<Notification>(dialoqData, string.Empty);
                        }
                    }
                }

                // Each question inside a survey is applied exactly as a stand-alone dialogue is,
                // then the parent questionnaire is marked answered and read.
                if (eventUserState.SurveyResponses?.Any() == true)
                {
                    foreach (var answeredSurvey in eventUserState.SurveyResponses)
                    {
                        int parentId = answeredSurvey.Id;

                        foreach (var survey in answeredSurvey.QuestionnaireResponse)
                        {
                            var surveyData = ((RenleDex.Standard.DB.RenleDexSQLClient)DialogueSQLClient.GetInstance(DBFactory.DBManagerParams)).GetRecordById<Notification>(survey.Id, string.Empty).Result;
                            if (surveyData != null)
                            {
                                surveyData.IsRead = true;
                                surveyData.IsAnswered = true;
                                if (surveyData.NotificationOptions?.Any() == true)
                                {
                                    foreach (var notificationOptionItem in surveyData.NotificationOptions)
                                    {
                                        if (survey.OptionIds != null)
                                        {
                                            bool isSelected = survey.OptionIds.Contains(notificationOptionItem.Id);
                                            notificationOptionItem.IsSelected = isSelected;
                                        }

                                        if (survey.RankingDialougeResponses != null)
                                        {
                                            var rankingDialogueResponse = survey.RankingDialougeResponses.FirstOrDefault(x => x.NotificationItemId == notificationOptionItem.Id);
                                            notificationOptionItem.NotificationItemGivenRank = rankingDialogueResponse != null ? rankingDialogueResponse.NotificationItemRank : 0;
                                        }

                                        if (survey.ScalingDialougeResponses != null)
                                        {
                                            var scalingDialogueResponse = survey.ScalingDialougeResponses.FirstOrDefault(x => x.NotificationItemId == notificationOptionItem.Id);
                                            notificationOptionItem.GivenScaleValue = scalingDialogueResponse != null ? scalingDialogueResponse.NotificationItemValue : -1;
                                        }
                                    }
                                }
                                else if (surveyData.NotificationType == "TextAction" || surveyData.NotificationType == "TextMultipleAnswersOption")
                                {
                                    surveyData.TextAnswer = survey.Text ?? string.Empty;
                                }

                                ((RenleDex.Standard.DB.RenleDexSQLClient)DialogueSQLClient.GetInstance(DBFactory.DBManagerParams)).InsertOrReplaceRecordWithChildren<Notification>(surveyData, string.Empty);
                            }
                        }

                        // Runs for the parent even when none of its listed children were found
                        // locally.
                        DialogueSQLClient.GetInstance(DBFactory.DBManagerParams).UpdateNotificationAnswred(parentId, null);
                        DialogueSQLClient.GetInstance(DBFactory.DBManagerParams).UpdateIsReadDialogue(parentId);
                    }
                }

                // Clears IsFavorite and Note on every participant and saves each one, then
                // re-applies favourites and notes from the state, so the incoming lists fully
                // replace the local ones.
                var allParticipants = ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams).GetParticipants(eventId, false).Result;
                if (allParticipants != null && allParticipants.Any())
                {
                    foreach (var participant in allParticipants)
                    {
                        participant.IsFavorite = false;
                        participant.Note = string.Empty;
                        ((RenleDex.Standard.DB.RenleDexSQLClient)ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams)).InsertOrReplaceRecordWithChildren<Participant>(participant, string.Empty);
                    }

                    if (eventUserState.FavouriteParticipants?.Any() == true)
                    {
                        foreach (var participant in eventUserState.FavouriteParticipants)
                        {
                            // Incoming ids with no local participant are ignored.
                            var participantResponse = allParticipants.Where(x => x.Id == participant.Id).FirstOrDefault();
                            if (participantResponse != null)
                            {
                                participantResponse.IsFavorite = true;
                                ((RenleDex.Standard.DB.RenleDexSQLClient)ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams)).InsertOrReplaceRecordWithChildren<Participant>(participantResponse, string.Empty);
                            }
                        }
                    }

                    if (eventUserState.ParticipantNotes?.Any() == true)
                    {
                        foreach (var participantNoteItem in eventUserState.ParticipantNotes)
                        {
                            // Both passes modify the same in-memory objects from allParticipants,
                            // so saving a note here also keeps any IsFavorite set in the previous
                            // pass. A participant can be saved up to three times in this block.
                            var participantNoteResponse = allParticipants.Where(x => x.Id == participantNoteItem.Id).FirstOrDefault();
                            if (participantNoteResponse != null)
                            {
                                participantNoteResponse.Note = participantNoteItem.Note;
                                ((RenleDex.Standard.DB.RenleDexSQLClient)ParticipantSQLClient.GetInstance(DBFactory.DBManagerParams)).InsertOrReplaceRecordWithChildren<Participant>(participantNoteResponse, string.Empty);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The failure is only written to the console; the caller gets no signal that the sync
            // stopped partway.
            System.Console.WriteLine("Exception: " + ex.Message);
            System.Console.WriteLine(ex.StackTrace);
        }
    }

    /// <summary>
    /// Encodes one notification's answer by its Type. Text kinds set Text; single-choice kinds set
    /// OptionIds; MultipleChoiceAction sets every selected id; RankingAction and ScalingAction set
    /// per-option lists. Any other type returns a response carrying only the Id.
    /// </summary>
    private static DialogueResponse GetDialogueResponse(Notification notification)
    {
        DialogueResponse response = new()
        {
            Id = notification.Id,
        };

        if (notification.Type == NotificationType.TextAction || notification.Type == NotificationType.TextMultipleAnswersOption)
        {
            response.Text = notification.TextAnswer;
        }
        else
        {
            List<NotificationOption> notificationOptions = notification.NotificationOptions;
            if (notification.Type == NotificationType.ChoiceAction || notification.Type == NotificationType.CorrectAnswerChoice)
            {
                // Always a one-element list. With options 3 and 4 and option 4 selected, it gives
                // [4]; with none selected it gives [0], because FirstOrDefault falls back to 0.
                response.OptionIds = new List<int> { notificationOptions.Where(x => x.IsSelected).Select(x => x.Id).FirstOrDefault() };
            }
            else if (notification.Type == NotificationType.MultipleChoiceAction)
            {
                // Can be an empty list when nothing is selected.
                response.OptionIds = notificationOptions.Where(x => x.IsSelected).Select(x => x.Id).ToList();
            }
            else if (notification.Type == NotificationType.RankingAction)
            {
                // Rank 0 means unranked, so only ranked options are sent.
                var rankingItems = notificationOptions.Where(x => x.NotificationItemGivenRank != 0).ToList();
                if (rankingItems.Any())
                {
                    // When no option is ranked the list stays unset, so SyncStateToDB skips rank
                    // rewriting for this response and keeps the stored ranks.
                    response.RankingDialougeResponses = new();
                    foreach (var item in rankingItems)
                    {
                        RankingDialougeResponse rankingResponse = new()
                        {
                            NotificationItemId = item.Id,
                            NotificationItemRank = item.NotificationItemGivenRank,
                        };
                        response.RankingDialougeResponses.Add(rankingResponse);
                    }
                }
            }
            else if (notification.Type == NotificationType.ScalingAction)
            {
                // -1 means no value given, so a scale value of 0 is still reported.
                var scalingItems = notificationOptions.Where(x => x.GivenScaleValue != -1).ToList();
                if (scalingItems.Any())
                {
                    // Left unset when no option has a value, so SyncStateToDB leaves the stored
                    // scale values as they are.
                    response.ScalingDialougeResponses = new();
                    foreach (var item in scalingItems)
                    {
                        ScalingDialougeResponse scalingItemResponse = new()
                        {
                            NotificationItemId = item.Id,
                            NotificationItemValue = item.GivenScaleValue,
                        };
                        response.ScalingDialougeResponses.Add(scalingItemResponse);
                    }
                }
            }
        }

        return response;
    }
}
