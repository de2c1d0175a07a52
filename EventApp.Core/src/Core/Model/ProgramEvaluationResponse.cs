/*
 * Evaluation answers for one program, each pairing a question id with its answer text. Both
 * classes keep a parameterless constructor next to the filling one, so a serializer can create an
 * instance and set its properties afterward.
 */
using System.Collections.Generic;

namespace EventApp.Core.Model
{
    public class ProgramEvaluationResponse
    {
        public List<ProgramEvaluationsDto> programEvaluationsDtos { get; set; }
        public int programId { get; set; }

        public ProgramEvaluationResponse(List<ProgramEvaluationsDto> _programEvaluationsDtos, int _programId)
        {
            programEvaluationsDtos = _programEvaluationsDtos;
            programId = _programId;
        }

        public ProgramEvaluationResponse()
        {
        }
    }

    public class ProgramEvaluationsDto
    {
        public int EvaluationQuestionId { get; set; }
        public string Answer { get; set; }

        public ProgramEvaluationsDto(int _EvaluationQuestionId, string _Answer)
        {
            EvaluationQuestionId = _EvaluationQuestionId;
            Answer = _Answer;
        }
        public ProgramEvaluationsDto()
        {
        }
    }
}
