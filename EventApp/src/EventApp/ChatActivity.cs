/*
 * Hosts one chat screen in a single fragment container with a left sliding menu that can be
 * dragged open from anywhere on the screen. An integer intent extra picks what is shown: zero or a
 * missing extra gives the participant list, and any other value shows the message list for a
 * participant passed as serialized text under "MODEL".
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Ixvovik.Android.HelperClasses;
using Ixvovik.Android.Models.Chat;
using EventApp.ChatViews;
using EventApp.HelperClasses;
using SlidingMenuSharp;

namespace EventApp
{
    [Activity(Label = "",
        ScreenOrientation = ScreenOrientation.Portrait,
        Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    internal sealed class ChatActivity : BaseActivity
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_single_container);

            SlidingMenu.Mode = MenuMode.Left;
            SlidingMenu.TouchModeAbove = TouchMode.Fullscreen;

            // GetIntExtra returns the default 0 when the extra is absent, so a plain launch
            // without it lands in the participant-list branch.
            var chatFragmentType = Intent.GetIntExtra(nameof(ChatFragmentType), 0);
            if (chatFragmentType == 0)
            {
                // On recreation the fragment manager restores the fragment it already holds, so
                // adding it only when there is no saved state avoids a second copy.
                if (savedInstanceState == null)
                {
                    SupportFragmentManager.BeginTransaction()
                        .Add(Resource.Id.frameLayout, new ChatParticipantListFragment(), ChatParticipantListFragment.TagName)
                        .Commit();
                }
            }
            else
            {
                string model = Intent.GetStringExtra("MODEL");
                // This path always opens the message list with the room-list flag set to true.
                bool isFromRoomList = true;
                // If "MODEL" is missing, nothing is added and the container stays empty.
                if (model != null)
                {
                    ChatParticipantModel selectedParticipant = SerializationHelper.Deserialize<ChatParticipantModel>(model);
                    SupportFragmentManager.BeginTransaction()
                        .Add(Resource.Id.frameLayout, new ChatMessageListFragment(selectedParticipant, isFromRoomList), ChatMessageListFragment.TagName)
                        .Commit();
                }
            }

            IsKeyUpDefaultBehaviour = true;
        }
    }
}
