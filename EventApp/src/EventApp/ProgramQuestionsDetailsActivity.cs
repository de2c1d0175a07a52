/*
 * Android screen that shows the details of one program question inside a fragment. It reads the
 * question and program ids from the launching intent, finds the current event to brand the status
 * bar, loads the question from the local program database, and places the fragment built by
 * ProgramQuestionsFactory into the root frame. Pressing back brings the program details slide task
 * forward and closes this screen with a slide animation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait,
       Theme = "@style/Theme.MyAppTheme",
       WindowSoftInputMode = SoftInput.StateHidden, Exported = false)]
    public class ProgramQuestionsDetailsActivity : AppCompatActivity
    {
        FrameLayout mFrmRootLayout;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Window features have to be requested before SetContentView installs the layout.
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.VtProgramQuestionDetails);

            // Any exception thrown while loading or showing the question is caught and ignored, so
            // the screen keeps only its empty layout.
            try
            {
                Intent intent = this.Intent;
                // A missing extra yields -1, which is passed on to the lookup and fragment
                // unchanged.
                int selectedQuestionId = intent.GetIntExtra("ProgramQuestionId", -1);
                int programId= intent.GetIntExtra("ProgramId", -1);

                mFrmRootLayout = FindViewById<FrameLayout>(Resource.Id.frmRootLayout);

                // Blocks on both async calls: the stored app id selects the event id.
                int intEventId = SecureStorageWrapper.GetEventId(SecureStorageWrapper.GetCurrentAppId().Result).Result;
                var SelEvent = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(intEventId).Result;
                Util.StatusBarColor(this, SelEvent.CustomBrandingTheme, false);

                var description = RenleDex.Standard.DB.ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramQuestion(intEventId,selectedQuestionId);

                var factory = new HelperClasses.ProgramQuestionsFactory(this);
                SupportFragmentManager.BeginTransaction().Replace(mFrmRootLayout.Id, factory.GetProgramQuestionsFragment(description, programId)).Commit();
            }
            catch (Exception) { }
        }

        public override void OnBackPressed()
        {
            ActivityManager mngr = (ActivityManager)ApplicationContext.GetSystemService(Activity.ActivityService);
            // Uses the task id kept statically by ProgramDetailsSlideActivity, raised before this
            // activity finishes.
            mngr.MoveTaskToFront(ProgramDetailsSlideActivity.MyTaskId, 0);
            base.OnBackPressed();
            // Called after base.OnBackPressed so the animation applies to this finishing
            // transition.
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            // Wraps the base context with LocaleHelper's locale before the activity uses it.
            Android.Content.Context context = EventApp.HelperClasses.LocaleHelper.onAttach(@base);
            base.AttachBaseContext(context);

        }
    }
}
