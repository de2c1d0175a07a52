/*
 * Maps a dialogue item's DialogueType string to the fragment that presents it, passing the item to
 * the fragment's constructor.
 */
using AndroidX.Fragment.App;
using EventApp.DialogueViews;
using EventApp.Models;


namespace EventApp.HelperClasses
{
    public class DialogueFactory
    {
        public DialogueFactory()
        {
        }

        /// <summary>
        /// A new fragment is created on every call.
        /// </summary>
        public Fragment GetDialogFragment(DialogueItemModel Dialogueitem)
        {
            Fragment dialogFragment = null;
            
            // Matching is exact and case-sensitive, and any unlisted type, including null, leaves
            // the result null, so callers must check before showing it.
            switch (Dialogueitem.DialogueType)
            {
                case "ScalingAction":

                    dialogFragment = new ScalingDialogDetailFragment(Dialogueitem);

                    break;
                case "RankingAction":
                    dialogFragment = new RankingDialogDetailFragment(Dialogueitem);
                    break;
                // Both text types share the text-responses fragment.
                case "TextAction":

                    dialogFragment = new CommonDialogTextResponsesFragment(Dialogueitem);

                    break;
                case "TextMultipleAnswersOption":

                    dialogFragment = new CommonDialogTextResponsesFragment(Dialogueitem);

                    break;
                // ChoiceAction, MultipleChoiceAction and CorrectAnswerChoice all use the listing
                // fragment.
                case "ChoiceAction":
                    dialogFragment = new CommonDialogListingFragment(Dialogueitem);
                    break;
                case "MultipleChoiceAction":
                    dialogFragment = new CommonDialogListingFragment(Dialogueitem);
                    break;
                // NoAction items get the information fragment.
                case "NoAction":
                    dialogFragment = new DialogInformationFragment(Dialogueitem);
                    break;
                case "CorrectAnswerChoice":
                    dialogFragment = new CommonDialogListingFragment(Dialogueitem);
                    break;
            }
            
            return dialogFragment;
        }
    }
}
