/*
 * Shows a bottom-sheet dialog where the user picks a feed filter (all, answered, unanswered) and a
 * sort order (default, published), keeping the choice on the hosting DialogActivity. Each radio
 * change is written to the activity's FilterSelectedIndex or SortSelectedIndex as soon as it
 * happens. The indexes present when the views were built are saved, so the cross button can
 * restore them; Reset sets both to zero, and Apply keeps the current ones. All three buttons end
 * in onBottomSheetClosed, which detaches the button handlers, dismisses the sheet and raises
 * BottomSheetClosed. Apply and Reset take their colors from the current event's branding theme,
 * which is read from local storage.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using Google.Android.Material.BottomSheet;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System;

namespace EventApp.DialogueViews
{
    public class BottomSheetFragment : BottomSheetDialogFragment
    {
        /// <summary>
        /// Raised on every close path with empty args, so subscribers read the chosen indexes from
        /// the host activity.
        /// </summary>
        public event EventHandler BottomSheetClosed;
        TextView HeaderTextView;
        Button ApplyButton, ResetButton;
        ImageView CrossButton;
        DialogActivity Ctx;
        RadioGroup FilterRadioGroup, SortRadioGroup;
        RadioButton AllRadioButton, AnsweredRadioButton, UnansweredRadioButton, PublishedRadioButton, DefaultRadioButton;
        /// <summary>
        /// Filter and sort indexes as they were when the views were built; the cross button puts
        /// these back, which undoes any change made while the sheet was open.
        /// </summary>
        int TempFilterIndex, TempSortIndex;

        public BottomSheetFragment()
        {
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            // Ctx is set only for a DialogActivity host, and InitViews and every click handler
            // read it, so the sheet needs that host.
            if (context is DialogActivity)
            {
                Ctx = (DialogActivity)context;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.activity_feed_filter_bottom_sheet, container, false);
            InitViews(view);
            return view;
        }
        private void InitViews(View view)
        {

            FilterRadioGroup = view.FindViewById<RadioGroup>(Resource.Id.FilterRadioGroup);
            SortRadioGroup = view.FindViewById<RadioGroup>(Resource.Id.SortRadioGroup);

            AllRadioButton = view.FindViewById<RadioButton>(Resource.Id.allPostRadioBtn);
            AnsweredRadioButton = view.FindViewById<RadioButton>(Resource.Id.answersRadioBtn);
            UnansweredRadioButton = view.FindViewById<RadioButton>(Resource.Id.unansweredRadioBtn);

            DefaultRadioButton = view.FindViewById<RadioButton>(Resource.Id.defaultRadioBtn);
            PublishedRadioButton = view.FindViewById<RadioButton>(Resource.Id.publishedRadioBtn);
            TempFilterIndex = Ctx.FilterSelectedIndex;
            TempSortIndex = Ctx.SortSelectedIndex;

            // Selections go to the host at once, so Apply has nothing left to save.
            FilterRadioGroup.CheckedChange += (sender, e) =>
            {
                // CheckedId is -1 when the group is cleared, and in that case the stored index is
                // left unchanged.
                if (e.CheckedId != -1)
                {
                    var radioButton = FilterRadioGroup.FindViewById(e.CheckedId);
                    // The index is the button's position among the group's children, and SetChecks
                    // maps 1 to Answered and 2 to Unanswered, so the layout order must match; for
                    // example, the third child gives 2.
                    Ctx.FilterSelectedIndex = FilterRadioGroup.IndexOfChild(radioButton);
                }
            };

            SortRadioGroup.CheckedChange += (sender, e) =>
            {
                if (e.CheckedId != -1)
                {
                    var radioButton = SortRadioGroup.FindViewById(e.CheckedId);
                    Ctx.SortSelectedIndex = SortRadioGroup.IndexOfChild(radioButton);
                }
            };

            ApplyButton = view.FindViewById<Button>(Resource.Id.btnApply);
            ResetButton = view.FindViewById<Button>(Resource.Id.btnReset);
            CrossButton = view.FindViewById<ImageView>(Resource.Id.crossBtn);
            HeaderTextView = view.FindViewById<TextView>(Resource.Id.headerTextView);

            // Blocks on .Result until the app id, event id and event record are read; with no
            // event record, the buttons keep their layout colors.
            int eventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
            AllEvents eventDetails = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(eventId).Result;
            if (eventDetails != null)
            {
                ApplyButton.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.CTAFontColor));
                ApplyButton.Background.SetTint(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.CTABackgroundColor));
                ResetButton.SetTextColor(Android.Graphics.Color.ParseColor(eventDetails.CustomBrandingTheme.CTABackgroundColor));
            }
            ButtonClick();
        }
        /// <summary>
        /// Checks the button that matches each stored index: any filter index other than 1 or 2
        /// falls back to All, and any sort index other than 1 falls back to Default. Setting
        /// Checked fires CheckedChange, which writes the same index back.
        /// </summary>
        private void SetChecks()
        {
            if (Ctx.FilterSelectedIndex == 1)
            {
                AnsweredRadioButton.Checked = true;
            }
            else if (Ctx.FilterSelectedIndex == 2)
            {
                UnansweredRadioButton.Checked = true;
            }
            else
            {
                AllRadioButton.Checked = true;
            }

            if (Ctx.SortSelectedIndex == 1)
            {
                PublishedRadioButton.Checked = true;
            }
            else
            {
                DefaultRadioButton.Checked = true;
            }
        }

        private void ButtonClick()
        {
            CrossButton.Click += CrossButton_Click;
            ResetButton.Click += ResetButton_Click;
            ApplyButton.Click += ApplyButton_Click;
        }

        /// <summary>
        /// Detaches exactly the handlers that ButtonClick attached, before the sheet is dismissed.
        /// </summary>
        private void RemoveClick()
        {
            CrossButton.Click -= CrossButton_Click;
            ResetButton.Click -= ResetButton_Click;
            ApplyButton.Click -= ApplyButton_Click;
        }

        /// <summary>
        /// Index 0 selects All and Default, which are the choices SetChecks treats as the fallback.
        /// </summary>
        private void ResetButton_Click(object sender, EventArgs e)
        {
            Ctx.FilterSelectedIndex = 0;
            Ctx.SortSelectedIndex = 0;
            onBottomSheetClosed();
        }

        private void CrossButton_Click(object sender, EventArgs e)
        {
            Ctx.FilterSelectedIndex = TempFilterIndex;
            Ctx.SortSelectedIndex = TempSortIndex;
            onBottomSheetClosed();
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            onBottomSheetClosed();
        }

        public override int Theme
        {
            get
            {
                return Resource.Style.MyTheme;
            }
        }

        /// <summary>
        /// The order is detach handlers, dismiss, then raise BottomSheetClosed, so subscribers run
        /// after the sheet is already closing and see the final indexes.
        /// </summary>
        public void onBottomSheetClosed()
        {
            RemoveClick();
            Dismiss();
            BottomSheetClosed(this, EventArgs.Empty);
        }

        /// <summary>
        /// SetChecks runs here rather than in InitViews, so the radios match the host's indexes
        /// each time the sheet resumes; it then sends a hover-enter accessibility event from the
        /// header.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            SetChecks();
            HeaderTextView.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewHoverEnter);
        }

        /// <summary>
        /// Destruction runs the same close sequence, so BottomSheetClosed is also raised when the
        /// sheet is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            onBottomSheetClosed();
        }
    }
}
