/*
 * Link span whose click opens the target according to its kind. Mailto links go to an email app,
 * tel links to the dialer, links ending in .pdf to a PDF viewer when the network is up, and
 * anything else to the in-app WebviewActivity. The static UrlDictionary, shared by every span, can
 * supply a span's real target by its start offset in place of the span's own URL. The link is also
 * drawn without an underline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

namespace EventApp.HelperClasses
{
    public class UrlsLinkSpan : URLSpan
    {
        private Context _context;
        /// <summary>
        /// Keyed by span start offset. While it holds any entry, each span reads its target only
        /// from here.
        /// </summary>
        public static Dictionary<int, string> UrlDictionary = new Dictionary<int, string>();
        public UrlsLinkSpan(Context context, string url) : base(url)
        {
            _context = context;
        }

        /// <summary>
        /// Start offset used as the UrlDictionary key. It stays 0 when the two-argument constructor
        /// is used.
        /// </summary>
        int spanStart;

        public UrlsLinkSpan(Context context, string url, int spanStart) :
            this(context, url)
        {
            this.spanStart = spanStart;
        }

        public override void OnClick(View view)
        {
            try
            {
                string pepperedUrl = string.Empty;
                // When the dictionary has entries, only the entry at spanStart is taken and the
                // span's own URL is not consulted.
                if (UrlDictionary.Any())
                {
                    foreach (var key in UrlDictionary.Keys)
                    {
                        if (UrlDictionary.ContainsKey(spanStart))
                        {
                            pepperedUrl = UrlDictionary[spanStart];
                            break;
                        }
                    }
                }
                else
                {
                    pepperedUrl = this.URL;
                }

                if (pepperedUrl.StartsWith("mailto:"))
                {
                    // Drops the 7-character "mailto:" prefix, so "mailto:name" becomes "name".
                    // That value goes in as the recipient extra and is rebuilt into the data URI.
                    pepperedUrl = pepperedUrl.Remove(0, 7);
                    var intent1 = new Intent(Intent.ActionSendto);
                    intent1.SetType("message/rfc822");
                    intent1.PutExtra(Intent.ExtraEmail, pepperedUrl);
                    intent1.SetData(Android.Net.Uri.Parse("mailto:" + pepperedUrl));
                    intent1.AddFlags(ActivityFlags.NewTask);
                    intent1.AddFlags(ActivityFlags.FromBackground);
                    try
                    {
                        //Start the email client.
                        _context.StartActivity(intent1);
                    }
                    catch (ActivityNotFoundException)
                    {
                    }
                }
                else if (pepperedUrl.StartsWith("tel:"))
                {
                    // Drops the 4-character "tel:" prefix before rebuilding the URI. ActionDial
                    // only fills in the dialer and does not place the call.
                    pepperedUrl = pepperedUrl.Remove(0, 4);
                    Intent intent1 = new Intent(Intent.ActionDial);
                    intent1.SetData(Android.Net.Uri.Parse("tel:" + pepperedUrl));
                    _context.StartActivity(intent1);
                }
                else if (pepperedUrl.EndsWith(".pdf"))
                {
                    // The PDF URL is handed to an external viewer only when ActiveNetworkInfo
                    // reports a connected network. Otherwise a localized no-internet toast is
                    // shown.
                    var ninfo = ((ConnectivityManager)_context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                    if (ninfo != null && ninfo.IsConnected)
                    {
                        try
                        {
                            var intent = new Intent(Intent.ActionView);
                            intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.ClearTop);
                            intent.SetDataAndType(Android.Net.Uri.Parse(pepperedUrl), "application/pdf");
                            _context.StartActivity(intent);
                        }
                        catch (Exception)
                        {
                            // Any failure to start a viewer, not only a missing app, ends up in
                            // this toast.
                            Toast.MakeText(_context, "No PDF Viewer installed in phone", ToastLength.Short).Show();
                        }


                    }
                    else
                    {
                        Toast.MakeText(_context, _context.Resources.GetString(Resource.String.nInternetIsNotAvailabele), ToastLength.Short).Show();

                    }
                }
                else
                {
                    Intent intent = new Intent(_context, typeof(WebviewActivity));
                    intent.PutExtra("textUrl", pepperedUrl);
                    _context.StartActivity(intent);
                }

                ((Android.App.Activity)_context).OverridePendingTransition(Resource.Animation.slide_in_bottom, Resource.Animation.slide_out_bottom);
            }
            catch (Exception ex)
            {
                // Failures in any branch, including the Activity cast for the slide transition,
                // are shown as a short toast of the exception message.
                Toast.MakeText(_context, ex.Message, ToastLength.Short).Show();
            }
        }


        //This is for removing underline from link
        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);
            ds.UnderlineText = false;
        }
    }


}
