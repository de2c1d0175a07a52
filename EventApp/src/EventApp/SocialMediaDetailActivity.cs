/*
 * Lists the titles of one feed's stored items and opens a detail screen for the tapped item. The
 * feed id, heading, source and type come from string extras. Items are read once from the local
 * SQL store by feed id, and the list shows their titles in the same order, so a list position
 * indexes items directly. The feed type decides which detail screen opens and which item fields
 * travel with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;

namespace EventApp
{
    /// <summary>
    /// The items of one social-media feed, as SocialMediaActivity opens it (extras Title,
    /// SocialMediaFeedId, SocialMediaSource, SocialMediaFeedType): a tweet opens
    /// SocialMediaTwitterDetailPageActivity, any other item SocialMediaNewsFeedDetailActivity.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Exported = false)]
    public class SocialMediaDetailActivity : Activity
    {
        TextView txtBackArrow, txtHeading, lblSource, emptyList;
        ListView listView;
        string feedType;
        /// <summary>
        /// Starts empty so that it is never null, and is replaced by the store's items in OnCreate.
        /// </summary>
        List<NewsRSSFeeds> items = new List<NewsRSSFeeds>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Requested before SetContentView, as Android requires for window features.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.SocialMediaDetailLayout);

            txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
            txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
            lblSource = FindViewById<TextView>(Resource.Id.lblSocialMediaSource);
            listView = FindViewById<ListView>(Resource.Id.listView);
            emptyList = FindViewById<TextView>(Resource.Id.emptyList);

            feedType = Intent.GetStringExtra("SocialMediaFeedType");
            txtBackArrow.Text = "\uf104";
            txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtHeading.Text = Intent.GetStringExtra("Title");
            txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            lblSource.Text = Intent.GetStringExtra("SocialMediaSource");
            txtBackArrow.Click += (sender, e) => OnBackPressed();

            // A missing or non-numeric id leaves feedId at 0.
            int.TryParse(Intent.GetStringExtra("SocialMediaFeedId"), out int feedId);
            items = SQLClient.getInstance().GetNewsFeedItems(feedId);
            // Titles are taken in the order of items, so list positions line up with items.
            listView.Adapter = new ArrayAdapter<string>(this, Resource.Layout.spinner_item, items.Select(x => x.Title).ToList());
            // The list itself shows emptyList when there are no titles.
            listView.EmptyView = emptyList;
            listView.ItemClick += OnListItemClick;
        }

        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            NewsRSSFeeds item = items[e.Position];
            Android.Content.Intent intent;
            // The match ignores case, so "twitter" also matches; a null type goes to the news-feed
            // screen.
            if (string.Equals(feedType, "Twitter", StringComparison.OrdinalIgnoreCase))
            {
                intent = new Android.Content.Intent(this, typeof(SocialMediaTwitterDetailPageActivity));
                intent.PutExtra("profileImageUrl", item.ProfileImageUrl);
                intent.PutExtra("profileName", item.ProfileName);
                intent.PutExtra("screenName", item.ScreenName);
            }
            else
            {
                intent = new Android.Content.Intent(this, typeof(SocialMediaNewsFeedDetailActivity));
                intent.PutExtra("FeedType", feedType);
                intent.PutExtra("link", item.Link);
                intent.PutExtra("itemDescription", item.Description);
            }
            // Title and date are sent for both kinds of item.
            intent.PutExtra("itemTitle", item.Title);
            intent.PutExtra("itemPubDate", item.PubDate);
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.slide1, Resource.Animation.slide2);
        }

        public override void OnBackPressed()
        {
            // The transition is set right after Finish, so it applies to this screen closing.
            Finish();
            OverridePendingTransition(Resource.Animation.open_main, Resource.Animation.close_next);
        }

        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            // The activity works with the context that LocaleHelper.onAttach returns in place of
            // the one it was given.
            base.AttachBaseContext(LocaleHelper.onAttach(@base));
        }
    }
}
