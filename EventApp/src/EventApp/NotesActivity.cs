using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// The participant's own notes for the current event, latest first, each with its date, time
    /// and whether it was opened since it was saved. A row opens the note in AddNotesActivity
    /// ("NoteId_" as a string); the add button opens an empty one. The list is read again each
    /// time the screen comes back, since AddNotesActivity saves as it closes.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class NotesActivity : DrawerBaseActivity
    {
        TextView lblMainHeaderTitle, txtBackArrow, txtAddNote, emptyList;
        ListView NotesListView;
        RelativeLayout RelativeTopNav;
        List<Models.Notes> notes = new List<Models.Notes>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NotesLayout);
            Util.StatusBarColor(this, customBranding);
            // Extras and preferences are loaded off the UI thread, as on the other menu screens;
            // the views are looked up afterwards on the UI thread.
            Task.Run(async () =>
            {
                await GetValuesFromIntentOrPrefsAsync();
                if (_currentEventInfo != null)
                {
                    eventCode = _currentEventInfo.EventCode;
                    customBranding = _currentEventInfo.CustomBrandingTheme;
                }
                RunOnUiThread(() =>
                {
                    txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
                    lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
                    txtAddNote = FindViewById<TextView>(Resource.Id.txtAddNote);
                    NotesListView = FindViewById<ListView>(Resource.Id.NotesListView);
                    emptyList = FindViewById<TextView>(Resource.Id.emptyList);
                    RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);

                    txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtAddNote.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                    emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                    txtBackArrow.Text = "\uf0c9";
                    txtAddNote.Text = "\uf067";
                    if (_currentEventInfo != null)
                    {
                        RelativeTopNav.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                        txtBackArrow.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                        txtAddNote.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                        lblMainHeaderTitle.SetTextColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                        lblMainHeaderTitle.Text = EventHelper.GetBaseMenuName(_currentEventInfo.CustomMenuItemTranslations, CustomMenuItemType.NotesMenuTitleKey) ?? Resources.GetString(Resource.String.notes);
                    }
                    else
                    {
                        lblMainHeaderTitle.Text = Resources.GetString(Resource.String.notes);
                    }
                    emptyList.Text = Resources.GetString(Resource.String.notes_empty);

                    txtBackArrow.Click += (sender, e) => { OpenDrawer(); };
                    // A new note: AddNotesActivity takes no extra.
                    txtAddNote.Click += (sender, e) =>
                    {
                        StartActivity(new Intent(this, typeof(AddNotesActivity)));
                        OverridePendingTransition(Resource.Animation.push_up_in, Resource.Animation.push_up_out);
                    };
                    NotesListView.ItemClick += (sender, e) =>
                    {
                        var intent = new Intent(this, typeof(AddNotesActivity));
                        intent.PutExtra("NoteId_", notes[e.Position].Id.ToString());
                        StartActivity(intent);
                        OverridePendingTransition(Resource.Animation.push_up_in, Resource.Animation.push_up_out);
                    };

                    LoadNotes();
                    Menu_Open();
                });
            });
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Before the views are found (the first resume) the list is loaded by OnCreate.
            if (NotesListView != null)
            {
                LoadNotes();
            }
        }

        /// <summary>
        /// Reads the participant's notes of the event and shows them, or the empty label when there
        /// are none.
        /// </summary>
        void LoadNotes()
        {
            notes = SQLClient.getInstance().GetNotes(_eventId, participantId);
            NotesListView.Adapter = new NotesAdapter(this, notes);
            NotesListView.Visibility = notes.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
            emptyList.Visibility = notes.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// A row per note: date, time, the note's text and, until it is opened, the unread label.
        /// </summary>
        class NotesAdapter : BaseAdapter<Models.Notes>
        {
            readonly Activity context;
            readonly List<Models.Notes> items;

            public NotesAdapter(Activity context, List<Models.Notes> items)
            {
                this.context = context;
                this.items = items;
            }

            public override Models.Notes this[int position] => items[position];

            public override int Count => items.Count;

            public override long GetItemId(int position) => items[position].Id;

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var note = items[position];
                View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.notes_row, null);
                var txtNoteDate = view.FindViewById<TextView>(Resource.Id.txtNoteDate);
                var txtNoteTime = view.FindViewById<TextView>(Resource.Id.txtNoteTime);
                var txtNoteText = view.FindViewById<TextView>(Resource.Id.txtNoteText);
                var txtNoteUnread = view.FindViewById<TextView>(Resource.Id.txtNoteUnread);
                txtNoteDate.Text = DateTimeStandardFormatsHelper.Instance.GetNotesListDate(note.NoteDateTime);
                txtNoteTime.Text = DateTimeStandardFormatsHelper.Instance.GetNotesListTime(note.NoteDateTime);
                txtNoteText.Text = note.NoteDescription;
                txtNoteText.SetTypeface(FontFactory.GetFontMedium(context), TypefaceStyle.Normal);
                txtNoteUnread.Text = context.Resources.GetString(Resource.String.str_unread);
                txtNoteUnread.Visibility = note.IsRead ? ViewStates.Gone : ViewStates.Visible;
                return view;
            }
        }
    }
}
