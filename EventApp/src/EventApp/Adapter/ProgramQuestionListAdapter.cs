/*
 * Lists a program's questions. Each row shows the question title, a Font Awesome icon chosen by
 * question type, and a check glyph once a stored response for that question is known. Responses
 * come from ProgramSQLClient for this ProgramId and are cached per question id in
 * questionResponsesCache. GetView starts a background load for an uncached question but does not
 * wait for it, so the check appears only when the row is drawn again after the load has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.Adapter.ViewHolder;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Newtonsoft.Json;

namespace EventApp.Adapter
{
	class ProgramQuestionListAdapter : BaseAdapter
	{
		List<ParticipantQuestions> mProgramQuestions;
		TextView mTxtTitle;
		TextView mImgIcon;
		TextView mTxtPrgmQuestioncheck;
		int ProgramId;
		/// <summary>
		/// Maps a question id to its stored response. An entry may hold null when the query found
		/// nothing, and a present key stops GetView from querying again.
		/// </summary>
		private Dictionary<int, ProgramQuestionResponse> questionResponsesCache = new Dictionary<int, ProgramQuestionResponse>();

		bool responsesLoaded;
		public ProgramQuestionListAdapter(List<ParticipantQuestions> programQuestions, int ProgramId)
		{
			mProgramQuestions = programQuestions;
			this.ProgramId = ProgramId;
		}

		public override int Count
		{
			get
			{
				if (mProgramQuestions == null)
					return 0;
				else
					return mProgramQuestions.Count;
			}
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return 0;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A new row is inflated on every call, and convertView is not reused.
			View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cell_eventapp_program_question_listing, parent, false);

			mTxtTitle = view.FindViewById<TextView>(Resource.Id.media_txtTitleTwo);
			mImgIcon = view.FindViewById<TextView>(Resource.Id.pqIcon);
			mTxtPrgmQuestioncheck = view.FindViewById<TextView>(Resource.Id.pqCheck);
			mTxtTitle.Visibility = ViewStates.Visible;
			mTxtTitle.Text = mProgramQuestions.ElementAt(position).questionTitle;
			mImgIcon.SetTypeface(FontFactory.GetFontAwesome(parent.Context), TypefaceStyle.Normal);
			mImgIcon.SetTextColor(Color.Black);
			mImgIcon.SetTextSize(Android.Util.ComplexUnitType.Dip, 30);

			// Text questions get one Font Awesome glyph, and every other type gets another.
			if (mProgramQuestions.ElementAt(position).Type == ProgramQuestionType.Text)
				mImgIcon.Text = "\uf080";
			else
				mImgIcon.Text = "\uf0e6";
			var currentquestion = mProgramQuestions.ElementAt(position);

			// A one-argument call binds to the single-parameter LoadResponsesAsync overload,
			// because C# prefers a candidate that needs no default arguments. That overload is
			// async void, so GetView continues before the cache is filled.
			if (!questionResponsesCache.ContainsKey(currentquestion.id))
			{
				LoadResponsesAsync(currentquestion.id);
			}

			// The check is drawn only for a cached, non-null response. Otherwise pqCheck keeps
			// whatever the layout defines.
			if (questionResponsesCache.TryGetValue(currentquestion.id, out var cachedResponse) && cachedResponse != null)
			{
				mTxtPrgmQuestioncheck.Text = "\uf058";
				mTxtPrgmQuestioncheck.SetTypeface(FontFactory.GetFontAwesome(parent.Context), TypefaceStyle.Normal);
				mTxtPrgmQuestioncheck.TextSize= 16;
				mTxtPrgmQuestioncheck.SetTextColor(Color.Black);
			}
			

			return view;
		}
		/// <summary>
		/// Runs the query off the UI thread, then stores the result under the question id even when
		/// it is null. A question without a response is therefore still marked as loaded and is not
		/// queried again from GetView.
		/// </summary>
		public async void LoadResponsesAsync(int _programQuestionId = 0)
		{
			var data = await Task.Run(() => { return (ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramQuestionResponse(ProgramId, _programQuestionId)); });
			questionResponsesCache[_programQuestionId] = data;
		}
		/// <summary>
		/// An id of 0 loads every question not yet cached, one query after another. Any other id
		/// loads just that question, if it is uncached. Unlike the first overload, this one stores
		/// only non-null results, so missing responses are tried again on the next call.
		/// </summary>
		public async void LoadResponsesAsync(int _programQuestionId = 0, bool b = true)
		{
			if (_programQuestionId == 0)
			{
				foreach (var question in mProgramQuestions)
				{
					if (!questionResponsesCache.ContainsKey(question.id))
					{
						var data = await Task.Run(() => { return (ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramQuestionResponse(ProgramId, question.id)); });

						if (data != null)
						{
							questionResponsesCache[question.id] = data;
						}
					}
				}
			}
			else if (!questionResponsesCache.ContainsKey(_programQuestionId))
			{
				var data = await Task.Run(() => { return (ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramQuestionResponse(ProgramId, _programQuestionId)); });

				if (data != null)
				{
					questionResponsesCache[_programQuestionId] = data;
				}
			}
		}
		/// <summary>
		/// Reloads one question through the single-parameter overload, which has no cache check and
		/// so overwrites an existing entry.
		/// </summary>
		public void RefreshResponses(int _programQuestionId)
		{
			LoadResponsesAsync(_programQuestionId);
		}
	}
}
