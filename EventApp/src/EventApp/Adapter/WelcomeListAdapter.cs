/*
 * Lists the user's subscribed apps, one row each with a name, an icon loaded through Glide, and a
 * delete button. Tapping delete asks for confirmation. On yes, the app list is re-read from the
 * launcher database, and the chosen app's stored preferences, registration and database file are
 * removed. The hosting WelcomeActivity is then told to reload. The adapter itself is the click
 * listener for every row, and it learns which row was tapped from a position tag stored in
 * GetView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using EventApp.CustomAndHud;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using RenleDex.LauncherLib;
using RenleDex.LauncherLib.DB;
using RenleDex.LauncherLib.Models;
using Enum = System.Enum;

namespace EventApp.Adapter
{
    /// <summary>
    /// AllItems backs Count and GetView. The delete path replaces it with a fresh database read
    /// before it uses the position.
    /// </summary>
    class WelcomeListAdapter : ArrayAdapter, IFilterable, View.IOnClickListener
    {
        private LayoutInflater inflater;
        public List<MySubscribedApp> AllItems;
        private Activity _context;

        public override int Count => AllItems.Count;

        public WelcomeListAdapter(Activity context, int txtViewResourceId, List<MySubscribedApp> items) : base(context, txtViewResourceId, items)
        {
            this._context = context;
            inflater = context.LayoutInflater;
            AllItems = items;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the app's name, not the MySubscribedApp object.
            return AllItems.ElementAt(position).Name;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder = null;
            var view = convertView;

            // A recycled row carries its MyViewHolder in Tag, so the FindViewById lookups run only
            // for newly inflated rows.
            if (view != null)
                holder = view.Tag as MyViewHolder;

            if (holder == null)
            {
                holder = new MyViewHolder();
                view = inflater.Inflate(Resource.Layout.welcome_list_layout, null);

                holder.EventListRowLayout = view.FindViewById<LinearLayout>(Resource.Id.EventListRowLayout);
                holder.lblEventTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                holder.imgEvent = view.FindViewById<ImageView>(Resource.Id.imgLogo);
                holder.txtDetailArrow = view.FindViewById<TextView>(Resource.Id.txtDetailArrow);

                view.Tag = holder;
            }

            holder.lblEventTitle.SetTextColor(Util.GetColorEx(_context, Resource.Color.textsubtitlecolor));
            view.Tag = holder;

            holder.txtDetailArrow.SetTypeface(FontFactory.GetFontAwesome(_context), Android.Graphics.TypefaceStyle.Normal);
            holder.txtDetailArrow.SetTextColor(Android.Graphics.Color.ParseColor("#525252"));
            holder.txtDetailArrow.Text = "\uf057";
            holder.txtDetailArrow.Visibility = ViewStates.Visible;
            holder.txtDetailArrow.SetOnClickListener(this);

            holder.lblEventTitle.SetTypeface(FontFactory.GetFontMedium(_context), Android.Graphics.TypefaceStyle.Normal);
            holder.lblEventTitle.Text = AllItems[position].Name;

            try
            {
                // With no icon URL, the default icon is set but hidden, so the row keeps the
                // image's space without drawing it.
                if (string.IsNullOrEmpty(AllItems[position].IconUrl))
                {
                    holder.imgEvent.Visibility = ViewStates.Invisible;
                    holder.imgEvent.SetImageResource(Resource.Drawable.default_app_icon);
                }
                else
                {
                    holder.imgEvent.Visibility = ViewStates.Visible;
                    // Glide shows the default icon while the remote image loads.
                    Glide.With(_context)
                        .Load(AllItems[position].IconUrl)
                        .Placeholder(Resource.Drawable.default_app_icon)
                        .Into(holder.imgEvent);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            
            // The tag key is the view's own Id, and OnClick reads it back with the same key. It is
            // reset on every bind so a recycled row points at its current position.
            holder.txtDetailArrow.SetTag(holder.txtDetailArrow.Id, position);
            return view;
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.txtDetailArrow)
            {
                // The same listener serves every row, so the row comes from this tag rather than
                // from which view was clicked.
                var position = (int)v.GetTag(v.Id);
                Android.App.AlertDialog adDialog = null;
                adDialog = new AlertDialog.Builder((Android.Content.Context)_context).Create();
                adDialog.SetTitle("");
                adDialog.SetMessage(_context.Resources.GetString(Resource.String.DeleteApp_Text));
                // Not cancelable, so the dialog closes only through Yes or No.
                adDialog.SetCancelable(false);

                adDialog.SetButton(_context.Resources.GetString(Resource.String.Yes), (s, args) =>
                {
                    // The progress HUD stays up until the work below ends and dismisses it.
                    CustomAndHudDialog.Shared.Show(_context, _context.Resources.GetString(Resource.String.DeleteAppMessage), -1, CustomAndHudDialog.MaskType.Black);
                    _context.RunOnUiThread(async () =>
                    {
                        // position is applied to this fresh list, not to the list the rows were
                        // drawn from.
                        AllItems = LauncherSQLClient.GetInstance(MobileOS.Android).GetMyAllApps();
                        var appId = AllItems[position].EncryptedAppId;
                        // The global event id is fetched first because DeleteAllPreferencesForApp
                        // needs it along with the numeric app id.
                        var globalEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId),"GlobalEventId"));
                        AndroidSecureStorage.GetInstance().DeleteAllPreferencesForApp(Convert.ToInt32(appId), globalEventId);
                        // The database file and list entry are deleted, and the activity reloaded,
                        // only when the app is removed from My Apps. Either way the dialog and HUD
                        // are closed afterwards.
                        if (LauncherApp.DeleteAppFromMyApps(appId, MobileOS.Android))
                        {
                            DBFactory.DeleteDatabaseFile(appId);
                            AllItems.RemoveAt(position);
                            ((WelcomeActivity)_context).ReloadApps();
                        }
                        adDialog.Hide();
                        adDialog.Cancel();
                        CustomAndHudDialog.Shared.Dismiss();
                    });
                });

                adDialog.SetButton2(_context.Resources.GetString(Resource.String.No), (s, args) =>
                {
                    _context.RunOnUiThread(() =>
                    {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });
                });
                adDialog.Show();
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in a View's Tag.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView lblEventTitle { get; set; }
            public ImageView imgEvent { get; set; }
            public LinearLayout EventListRowLayout { get; set; }
            public TextView txtDetailArrow { get; set; }
        }

    }


}
