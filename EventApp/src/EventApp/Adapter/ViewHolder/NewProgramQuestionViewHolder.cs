/*
 * Fills one row of a program question list with the question title, an icon glyph chosen by
 * question type, and a check glyph when a response already exists for that question. A tap on the
 * row passes the holder's Position to the listener.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.Model;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using ProgramQuestionResponse = RenleDex.Standard.Model.ProgramQuestionResponse;
using ProgramQuestionType = RenleDex.Standard.Model.ProgramQuestionType;

namespace EventApp.Adapter.ViewHolder
{ 
    public class NewProgramQuestionViewHolder : RecyclerView.ViewHolder
    {
        public List<ProgramQuestionResponse> ProgramQuestionResponse { get; }
        public List<ParticipantQuestions> MProgramQuestions { get; }

        TextView mTxtTitle, mImgIcon, mTxtPrgmQuestioncheck;
        LinearLayout parentLayout;
        View itemView;

        public NewProgramQuestionViewHolder(View itemView, System.Action<int> listener) : base(itemView)
        {
            this.itemView = itemView;
            mTxtTitle = itemView.FindViewById<TextView>(Resource.Id.txtQuestion);
            mImgIcon = itemView.FindViewById<TextView>(Resource.Id.imgIcon);
            mTxtPrgmQuestioncheck = itemView.FindViewById<TextView>(Resource.Id.txtPrgmQuestionCheck);
            mImgIcon.SetTypeface(FontFactory.GetFontAwesome(itemView.Context), TypefaceStyle.Normal);
            parentLayout = itemView.FindViewById<LinearLayout>(Resource.Id.questionUserParentLayout);
            // The position is read when the click happens, not when the holder is built, so a
            // recycled holder reports the row it currently shows.
            parentLayout.Click += (sender, e) => listener(base.Position);
        }

        public void BindText(List<ProgramQuestionResponse> programQuestionResponse, List<ParticipantQuestions> mProgramQuestions, int position)
        {
            // position must be within mProgramQuestions, or ElementAt throws.
            ParticipantQuestions item = mProgramQuestions.ElementAt(position);

            mTxtTitle.Visibility = ViewStates.Visible;
            mTxtTitle.Text = item.questionTitle;
            mImgIcon.SetTextColor(Color.Black);
            mImgIcon.SetTextSize(ComplexUnitType.Dip, 30);
            // Text questions get one glyph and every other type gets the other. Both are drawn
            // with the typeface set in the constructor.
            if (item.Type == ProgramQuestionType.Text)
            {
                mImgIcon.Text = "\uf080";
            }
            else
            {
                mImgIcon.Text = "\uf0e6";
            }

            // The check mark is cleared first, so a recycled row shows it only when a response
            // matches.
            mTxtPrgmQuestioncheck.Text = "";
            // A null response list leaves the check blank. Several responses for the same question
            // just set the same glyph again.
            if (programQuestionResponse != null)
            {
                foreach (ProgramQuestionResponse programQuestionResponse2 in programQuestionResponse)
                {
                    if (programQuestionResponse2.ProgramQuestionId == item.id)
                    {
                        mTxtPrgmQuestioncheck.Text = "\uf058";
                        mTxtPrgmQuestioncheck.SetTypeface(FontFactory.GetFontAwesome(itemView.Context), TypefaceStyle.Normal);
                        mTxtPrgmQuestioncheck.TextSize = 16;
                        mTxtPrgmQuestioncheck.SetTextColor(Color.Black);
                    }
                }
            }
        }
    }
}
