/*
 * Chooses the fragment that renders one participant question of a programme, based on the
 * question's type.
 */
using System;
using Android.App;
using RenleDex.Standard.Model;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace EventApp.HelperClasses
{
    public class ProgramQuestionsFactory
    {
        private Activity ctx;
        public ProgramQuestionsFactory(Activity ctx)
        {
            this.ctx = ctx;
        }

        public ProgramQuestionsFactory()
        {
        }

        /// <summary>
        /// Text questions get a text-entry fragment and ChoiceAction questions a single-choice
        /// fragment, each given the question and the programme id. Any other type, a null question,
        /// or a fragment constructor that throws yields null, so callers must check the result.
        /// </summary>
        public Fragment GetProgramQuestionsFragment(ParticipantQuestions ProgramQuestion, int programid)
        {
            Fragment fragment = null;

            try
            {
                switch (ProgramQuestion.Type)
                {
                    case ProgramQuestionType.Text:
                        fragment = new ProgramQuestionsTextActionFragment(ProgramQuestion, programid);
                        break;
                    case ProgramQuestionType.ChoiceAction:
                        fragment = new ProgramQuestionsSingleChoiceFragment(ProgramQuestion, programid);
                        break;
                }
            }
            catch (Exception) { }

            return fragment;
        }
    }
}
