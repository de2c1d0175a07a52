/*
 * Holds one profile row showing a group selection question's title and its chosen answer. The
 * answer text is looked up in the local database by option id, and a tap on the answer area
 * reports the row position to the adapter.
 */
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;

namespace Ixvovik.Android.Adapter.ViewHolder
{
    internal class GroupSelectionProfileListingHolder : RecyclerView.ViewHolder
    {
        private List<GroupSelections> groupSelectionQuestionList;
        private Action<int> onClick;
        public global::Android.Widget.TextView QuestionTitle { get; internal set; }

        public global::Android.Widget.TextView QuestionOptionText { get; internal set; }

        public global::Android.Widget.ImageView EditIcon { get; internal set; }

        public ConstraintLayout AnswredParentConstraintLayout { get; internal set; }

        public GroupSelectionProfileListingHolder(View itemView, Action<int> listener) : base(itemView)
        {
            QuestionTitle = itemView.FindViewById<global::Android.Widget.TextView>(Resource.Id.listProfileViewQuestion);
            QuestionOptionText = itemView.FindViewById<global::Android.Widget.TextView>(Resource.Id.listProfileViewQuestionOption);
            EditIcon = itemView.FindViewById<global::Android.Widget.ImageView>(Resource.Id.listProfileViewQuestionEditIcon);
            AnswredParentConstraintLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.listProfileViewQuestionOptionLayout);
            // Position is read when the tap happens, so a recycled holder reports its current row.
            AnswredParentConstraintLayout.Click += (sender, e) => { listener(Position); };
        }

        public void BindText(GroupSelections groupSelections)
        {
            // A null question leaves the views with whatever a previous binding put there.
            if (groupSelections != null)
            {
                QuestionTitle.Text = groupSelections.Title;
                // An option id of 0 means the question is unanswered, so the placeholder is shown
                // in the hint colour.
                if (groupSelections.AnswredOptionId != 0)
                {
                    GroupSelectionOptions groupSelectionOptions = GroupSelectionSQLClient.GetInstance(Util.DBManagerParams).GetQuestionOption(groupSelections.AnswredOptionId);
                    // An answer whose option has since been deleted is shown like an unanswered
                    // question.
                    if (groupSelectionOptions.IsDeleted)
                    {
                        QuestionOptionText.Text = ItemView.Context.GetString(Resource.String.list_item_select);
                        QuestionOptionText.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.group_selection_hint_text));
                    }
                    else
                    {
                        QuestionOptionText.Text = groupSelectionOptions.ResponseOptionTitle;
                        QuestionOptionText.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.black));
                    }
                }
                else
                {
                    QuestionOptionText.Text = ItemView.Context.GetString(Resource.String.list_item_select);
                    QuestionOptionText.SetTextColor(Util.GetColorEx(ItemView.Context, Resource.Color.group_selection_hint_text));
                }
            }
        }
    }
}
