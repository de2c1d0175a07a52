/*
 * Local storage and transfer shapes for program evaluations. ProgramEvaluationAnswers is one row
 * per programid and owns ProgramEvaluationAnswersDTO rows through a cascade on ProgramId.
 * ProgramEvaluationResponse and ProgramEvaluationsDto hold the same question and answer pairs with
 * no SQLite attributes. MyProgramStore pairs a program id and an event id with an IsMyProgram
 * flag.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using SQLiteNetExtensions.Extensions;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// Has no key attribute; the empty constructor is the one SQLite-net and JSON deserializers
    /// need to create instances, and the other one fills all three fields.
    /// </summary>
    public class MyProgramStore
    {
        public int programid { get; set; }
        public bool IsMyProgram { get; set; }
        public int EventId { get; set; }
        public MyProgramStore(int _programid, bool _isMyProgram, int _eventId)
        {
            programid = _programid;
            IsMyProgram = _isMyProgram;
            EventId = _eventId;
        }
        public MyProgramStore()
        {

        }
    }
    public class ProgramEvaluationAnswers
    {
        [PrimaryKey]
        public int programid { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ProgramEvaluationAnswersDTO> AnswersDto { get; set; }

        /// <summary>
        /// Keeps the given list reference as is and does not set each child's ProgramId; the
        /// cascade matches children by their own ProgramId, which the DTO constructor sets on its
        /// own.
        /// </summary>
        public ProgramEvaluationAnswers(List<ProgramEvaluationAnswersDTO> answersDto, int programId)
        {
            programid = programId;
            AnswersDto = answersDto;
        }
        public ProgramEvaluationAnswers()
        {

        }
    }

    public class ProgramEvaluationAnswersDTO
    {
        /// <summary>
        /// Local auto-increment key; evaluationquestionid and ProgramId together tell which
        /// question and program the answer belongs to.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int evaluationquestionid { get; set; }

        [ForeignKey(typeof(ProgramEvaluationAnswers))]
        public int ProgramId { get; set; }

        public string Answer { get; set; }

        public ProgramEvaluationAnswersDTO(int evaluationId, string answer, int programId)
        {
            evaluationquestionid = evaluationId;
            Answer = answer;
            ProgramId = programId;
        }
        public ProgramEvaluationAnswersDTO()
        {

        }
    }

    /// <summary>
    /// A plain object with no SQLite attributes that pairs one program id with its list of answers.
    /// </summary>
    public class ProgramEvaluationResponse
    {

        public int ProgramId { get; set; }
        public List<ProgramEvaluationsDto> ProgramEvaluationsDtos { get; set; }


        public ProgramEvaluationResponse(int programId, List<ProgramEvaluationsDto> programEvaluationResponses)
        {
            ProgramId = programId;
            ProgramEvaluationsDtos = programEvaluationResponses;
        }
        public ProgramEvaluationResponse()
        {

        }
    }

    /// <summary>
    /// Holds only the question id and answer text, without the local key or program id that the
    /// stored DTO carries.
    /// </summary>
    public class ProgramEvaluationsDto
    {

        public int EvaluationQuestionId { get; set; }
        public string Answer { get; set; }

        public ProgramEvaluationsDto(int evaluationId, string answer)
        {
            EvaluationQuestionId = evaluationId;
            Answer = answer;
        }
        public ProgramEvaluationsDto()
        {

        }
    }
}
