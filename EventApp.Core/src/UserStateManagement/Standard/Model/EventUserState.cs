using System.Collections.Generic;

namespace UserStateManagement.Standard.Model
{
    /// <summary>
    /// One user's activity in one event as the state service keeps it. Id is the state's guid,
    /// empty until the service has assigned one; LastModified is the service's stamp of the last
    /// change.
    /// </summary>
    public class EventUserStateActivityExtension
    {
        public string Id { get; set; }
        public string LastModified { get; set; }
        public List<MyProgram> MyPrograms { get; set; }
        public List<RespondedEvaluation> RespondedEvaluations { get; set; }
        public List<ProgramQuestionResponse> ProgramQuestionResponses { get; set; }
        public List<DialogueResponse> DialogueResponses { get; set; }
        public List<SurveyResponse> SurveyResponses { get; set; }
        public List<FavouriteParticipant> FavouriteParticipants { get; set; }
        public List<ParticipantNote> ParticipantNotes { get; set; }
    }

    /// <summary>
    /// The service's answer: the stored state, whether it differs from the copy the client last
    /// had, and how many seconds the client should wait before asking again.
    /// </summary>
    public class EventUserStateResponse
    {
        public EventUserStateActivityExtension EventUserStateObject { get; set; }
        public bool IsUpdated { get; set; }
        public int PollingTime { get; set; }
    }

    /// <summary>
    /// A session the user saved to My Program.
    /// </summary>
    public class MyProgram
    {
        public MyProgram(int id)
        {
            Id = id;
        }

        public int Id { get; set; }
    }

    /// <summary>
    /// An answer to one evaluation question (Id) of a session.
    /// </summary>
    public class RespondedEvaluation
    {
        public int Id { get; set; }
        public int ProgramId { get; set; }
        public string Answer { get; set; }
    }

    public class ProgramQuestionResponse
    {
        public int id { get; set; }
        public int ProgramQuestionId { get; set; }
        public int ProgramId { get; set; }
        public string Text { get; set; }
        public int OptionId { get; set; }
        public List<int> OptionIds { get; set; }
    }

    /// <summary>
    /// The answer to one dialogue (Id): text, chosen options, ranks or scale values, as its type
    /// needs.
    /// </summary>
    public class DialogueResponse
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public List<int> OptionIds { get; set; }
        public List<RenleDex.Standard.Model.RankingDialougeResponse> RankingDialougeResponses { get; set; }
        public List<RenleDex.Standard.Model.ScalingDialougeResponse> ScalingDialougeResponses { get; set; }
    }

    /// <summary>
    /// An answered survey (Id) with the answers to its questions.
    /// </summary>
    public class SurveyResponse
    {
        public int Id { get; set; }
        public List<DialogueResponse> QuestionnaireResponse { get; set; }
    }

    public class FavouriteParticipant
    {
        public FavouriteParticipant(int id)
        {
            Id = id;
        }

        public int Id { get; set; }
    }

    /// <summary>
    /// The user's note on a participant (Id).
    /// </summary>
    public class ParticipantNote
    {
        public ParticipantNote(int id, string note)
        {
            Id = id;
            Note = note;
        }

        public int Id { get; set; }
        public string Note { get; set; }
    }
}
