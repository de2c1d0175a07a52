/*
 * Lists ParticipantQuestions in a RecyclerView, one row per question. Every holder gets the full
 * response list together with its row position, so the holder matches responses to questions
 * itself. A click that a holder reports is raised again through ItemClick.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using Android.Views;
using RenleDex.Standard.Model;

namespace EventApp.Adapter
{
    class NewProgramQuestionListAdapter : RecyclerView.Adapter
    {
        List<ProgramQuestionResponse> programQuestionResponse;
        List<ParticipantQuestions> mProgramQuestions;

        public event EventHandler<int> ItemClick;

        public NewProgramQuestionListAdapter(List<ProgramQuestionResponse> _programQuestionResponse, List<ParticipantQuestions> mProgramQuestions)
        {
            programQuestionResponse = _programQuestionResponse;
            this.mProgramQuestions = mProgramQuestions;
        }

        public override int ItemCount =>  mProgramQuestions.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as NewProgramQuestionViewHolder).BindText(programQuestionResponse,mProgramQuestions,position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new NewProgramQuestionViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_eventapp_program_question_listing, parent, false), OnClick);
        }
        private void OnClick(int obj)
        {
            ItemClick?.Invoke(this, obj);
        }

        /// <summary>
        /// Merges newList into the stored responses. A null newList is ignored, and a null store is
        /// created first. An item is added only when Contains, which uses the type's Equals, finds
        /// no match. Holders receive the stored list on every bind, so rows show the merged entries
        /// the next time they are bound.
        /// </summary>
        public void updateList(List<ProgramQuestionResponse> newList)
        {
            if (newList != null)
            {
                if (programQuestionResponse == null)
                {
                    programQuestionResponse = new List<ProgramQuestionResponse>();
                }
                foreach (var item in newList)
                {
                    if (!programQuestionResponse.Contains(item))
                    {
                        programQuestionResponse.Add(item);
                    }
                }


            }
        }
    }
}
