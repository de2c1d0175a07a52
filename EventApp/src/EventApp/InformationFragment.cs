/*
 * Shows one information item, looked up by id in the local database. SetDataAsync loads itemDetail
 * in the background, and a continuation on the caller's context picks one of three layouts: an
 * embedded web page, a PDF preview rendered from its first page, or a detail view with header,
 * video placeholder, linked participants, media, description, address and linked programs.
 * OnCreateView calls InitAllViews before SetDataAsync because the continuation uses the views
 * found there. The static VMPLAYINGID and the floating player's status event keep the play and Now
 * Playing labels in step. OnStop closes the PDF renderer state.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Pdf;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using Bumptech.Glide;
using Java.IO;
using RenleDex.Standard.DB;
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;
using RenleDex.Standard.Model.Programs;
using RenleDex.Standard.HelperClasses;
using EventApp.Adapter;
using EventApp.HelperClasses;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using static RenleDex.Standard.HelperClasses.VirtualMeetingStatusHelper;
using static EventApp.Core.Utils;
using static EventApp.Core.HelperClasses.TimeZoneHelper;
using File = Java.IO.File;
using Stream = System.IO.Stream;
using Uri = Android.Net.Uri;
using VirtualMeetingItemStatus = RenleDex.Standard.Model.Programs.VirtualMeetingItemStatus;
using VirtualMeetingType = RenleDex.Standard.HelperClasses.VirtualMeetingType;

namespace EventApp
{
    /// <summary>
    /// Fragment for a single information item. Its views are filled once per created view, and
    /// click handlers read the shared itemDetail field.
    /// </summary>
    public class InformationFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// The item id kept as a string so it can be written to and read back from the
        /// saved-instance bundle under KEY_CONTENT. CategoryItemId is always parsed from it. The
        /// default "???" is not numeric, so TryParse leaves CategoryItemId at 0 and SetDataAsync
        /// loads nothing.
        /// </summary>
        private string mContent = "???";
        private const string KEY_CONTENT = "InformationFragment:Content";
        /// <summary>
        /// Callback type invoked from OnActivityCreated through the public
        /// onFragmentActivityCreated field.
        /// </summary>
        public delegate void OnFragmentActivityCreated();
        TextView txtLinkedPrograms;
        TextView txtDescription;
        TextView InformationHeaderTitle;
        TextView pdfIcon;

        TextView TxtPlayIcon;
        TextView TxtNowPlaying;
        RelativeLayout webViewRelativeLayout;
        RelativeLayout LytForExternalUrl;
        RelativeLayout pdfRelativeLayout;
        LinearLayout pdfPlaceholderLoaderLayout;
        WebView InformationWebView;
        ImageView imgViewBack, imgViewForward, imgRefresh;
        ImageView pdfImage;
        ImageView pdfPlaceholder;
        RelativeLayout pdfImageLayout;
        TextView pdfLblTxt, pdfLblSubTxt;
        TextView pdfPlaceholderText;
        ConstraintLayout _informationHeaderTitleParent;
        ConstraintLayout _informationIconView;
        TextView txtGlobeIcon;
        ConstraintLayout LytForNormal, infoDetailIcon, linInfoAddress,linearMediaImages,linearParticipantLayout;
        ConstraintLayout InfoVideoPlaceholderParent, fullImageConstraintlayout;

        /// <summary>
        /// The media grid and the linked participant grid. Both are looked up only in the detail
        /// branch of SetDataAsync.
        /// </summary>
        private GridViewNoScroll gridview, gridParticipantView;
        private NonScrollableListView LinkedProgramListView;

        public OnFragmentActivityCreated onFragmentActivityCreated;

        /// <summary>
        /// Rebuilt from LinkedProgramsItems on the UI thread each time linked programs are
        /// processed, holding each program id with its link title.
        /// </summary>
        List<LinkedProgramBaseClass> LinkItems = new List<LinkedProgramBaseClass>();
        /// <summary>
        /// The item's own LinkedPrograms list. Its ProgramId values decide which local programs end
        /// up in intersectedPrograms.
        /// </summary>
        List<LinkedProgram> LinkedProgramsItems = new List<LinkedProgram>();

        string _authToken = string.Empty;
        /// <summary>
        /// Local programs whose ids appear among the item's linked programs, sorted by start date
        /// and then by title. Row i of the linked program list is built from element i, so
        /// OnListItemClick indexes it by click position.
        /// </summary>
        List<ProgramItems> intersectedPrograms = new List<ProgramItems>();
        /// <summary>
        /// Participants whose ids are listed on the item, in the order of the participants list.
        /// The grid adapter's view models are built in the same order, so a grid position indexes
        /// this list directly.
        /// </summary>
        List<Participant> linkedParticipants= new List<Participant>();
        /// <summary>
        /// Assigned on a pool thread inside SetDataAsync and null until that load completes.
        /// OnResume and the play handler check for null before using it.
        /// </summary>
        CustomCategoryItem itemDetail;
        /// <summary>
        /// The PDF state opened by RenderAndCachePdfImage: a read-only descriptor on the downloaded
        /// file, a renderer over it, and the page opened from it. OnStop closes them in the order
        /// page, renderer, descriptor.
        /// </summary>
        ParcelFileDescriptor parcelFileDescriptor;
        PdfRenderer pdfRenderer;
        PdfRenderer.Page currentPage;

        /// <summary>
        /// Separator views that are shown or hidden together with the section they divide in the
        /// detail layout.
        /// </summary>
        View ViewMedia, ViewRelatedInformation, addressLine, 
            descriptionLine, linkedParticipantsLine, speakerline, linkedinfoline;

        TextView speakerJobTitle, speakerCompany;

        TextView InformationTitleWithLink;

        ImageView InfoImgPlaceHolder, fullImageView,informationIconImage;
        /// <summary>
        /// Kept as a field so OnRequestPermissionsResult can resume the chrome client's pending
        /// file operation after the user answers the permission prompt.
        /// </summary>
        MyWebChromeClient mWebChromeClient;
        /// <summary>
        /// Set to true by MonkeyWebViewClient when a page starts and to false when it finishes. The
        /// refresh button reads it to choose between stopping and reloading.
        /// </summary>
        bool webPageLoading;
        /// <summary>
        /// Copied from UserVisibleHint when the web branch is set up.
        /// </summary>
        public bool IsPageVisible;
        ImageView infodetailsIconImage;
        int _eventId;
        int _appId;
        int CategoryItemId;
        /// <summary>
        /// Passed to the local program query so that only programs for these participant groups can
        /// appear as linked programs.
        /// </summary>
        string _participantGroups;

        TextView txtStreetAddress;
        /// <summary>
        /// Provides the branding colors, the EnableProgram switch and the IANA time zone used by
        /// this page. OnCreateView reloads it from the database when the fragment was recreated
        /// without arguments.
        /// </summary>
        AllEvents _currentEventInfo;

        /// <summary>
        /// Static, so it is shared by every instance. It holds the id of the item last started in
        /// the floating player. TxtPlayIcon_Click sets it, any player status event clears it to 0,
        /// and OnResume compares it with itemDetail.Id to show the Now Playing label.
        /// </summary>
        static int VMPLAYINGID;
        Participant myParticipantInfo;
        public ApplicationInformation _applicationInfo;
        /// <summary>
        /// Candidate list for linked participants. When it is null or empty, the linked participant
        /// grid is never filled.
        /// </summary>
        List<Participant> participants;
        /// <summary>
        /// Used when the platform recreates the fragment. All fields keep their defaults, so _appId
        /// is 0 and OnCreateView reloads the app, event and token from storage, while the item id
        /// comes back from the saved bundle.
        /// </summary>
        public InformationFragment()
        {

        }

        /// <summary>
        /// The content argument is the item id. It is stored as text so OnSaveInstanceState can
        /// keep it. For example, content 42 becomes mContent "42" and CategoryItemId 42. The other
        /// arguments are stored as given for use by the views and click handlers.
        /// </summary>
        public InformationFragment(int content, int appId, int eventId, AllEvents eventInfo, string participantGroups, Participant participantInfo,string _authToken, List<Participant> participants)
        {
            mContent = content.ToString();
            int.TryParse(mContent, out CategoryItemId);
            _appId = appId;
            _eventId = eventId;
            _currentEventInfo = eventInfo;
            _participantGroups = participantGroups;
            myParticipantInfo = participantInfo;
            this._authToken = _authToken;
            this.participants = participants;
        }

        /// <summary>
        /// Writes the item id so OnCreateView can restore it after the fragment is recreated.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(KEY_CONTENT, mContent);
        }

        /// <summary>
        /// Builds the page view. It restores the id, inflates the layout, reloads context values
        /// when no app id is known, finds the shared views and starts the data load. Any exception
        /// is swallowed, so the returned view may be only partly set up, or null if inflation
        /// itself threw.
        /// </summary>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            View v = null;
            try
            {
                // A saved id takes precedence over the one given to the constructor.
                if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(KEY_CONTENT))
                {
                    mContent = savedInstanceState.GetString(KEY_CONTENT, string.Empty);
                    int.TryParse(mContent, out CategoryItemId);
                }

                if (v == null)
                {
                    v = inflater.Inflate(Resource.Layout.InformationSlideCustomLayout, container, false);
                  
                    // An app id of 0 or less marks a fragment created through the parameterless
                    // constructor. The values are then read back with blocking .Result calls on
                    // the calling thread before any view is filled.
                    if (_appId <= 0)
                    {
                        _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                        _eventId = SecureStorageWrapper.GetEventId(_appId).Result;
                        _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId,"AuthToken")).Result;
                        _applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "").Result;
                        _currentEventInfo = ((RenleDexSQLClient)EventSQLClient.GetInstance(Util.DBManagerParams)).GetRecordById<AllEvents>(_eventId,"").Result;
                    }

                    // InitAllViews must run first. The SetDataAsync continuation reads
                    // LytForNormal, LytForExternalUrl and the web and PDF views it assigns.
                    InitAllViews(v);
                    SetDataAsync(v);
                }
            }
            catch (Exception)
            {
            }


            return v;
        }

        /// <summary>
        /// Loads itemDetail on a pool thread, then fills the view in a continuation scheduled on
        /// the caller's synchronization context. When called from OnCreateView, that is the UI
        /// thread. An "ExternalUrl" item with a URL gets the web or PDF layout, and every other
        /// item gets the detail layout. If the load fails or returns null, itemDetail stays null
        /// and the inflated layout is left as it is.
        /// </summary>
        public void SetDataAsync(View v)
        {
            // An id of 0 means no numeric id was given or restored, so nothing is loaded.
            if (CategoryItemId!=0)
            {
                Task.Run(async () =>
                {
                    itemDetail = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<CustomCategoryItem>(CategoryItemId, "").ConfigureAwait(true);
                }).ContinueWith(task =>
                {
                    // The continuation runs even when the load task faulted, so this null check is
                    // the only guard against a failed load.
                    if (itemDetail != null)
                    {
                        if (ExtensionHelper.IsValidString(itemDetail.ContentUrl) && itemDetail.ContentType.Equals("ExternalUrl"))//itemDetail is ExternalUrl item type information)
                        {
                            if (!itemDetail.ContentUrl.ToLower().Contains(".pdf"))
                            {
                                LytForNormal.Visibility = ViewStates.Gone;
                                LytForExternalUrl.Visibility = ViewStates.Visible;

                                webViewRelativeLayout.Visibility = ViewStates.Visible;
                                pdfRelativeLayout.Visibility = ViewStates.Gone;
                                IsPageVisible = UserVisibleHint;

                                // Configures the WebView, loads the URL when it is http or https,
                                // and attaches the clients that update the back, forward and
                                // refresh icons.
                                SetWebView(InformationWebView, itemDetail.ContentUrl);


                                // These handlers are added each time this continuation runs, on
                                // views that belong to the current inflated layout.
                                imgViewBack.Click += (sender, e) =>
                                {
                                    if (InformationWebView.CanGoBack())
                                        InformationWebView.GoBack();
                                };


                                imgViewForward.Click += (sender, e) =>
                                {
                                    if (InformationWebView.CanGoForward())
                                        InformationWebView.GoForward();
                                };
                                txtGlobeIcon.Click += delegate
                                {
                                    //We will check if url has url param then we will share the exact url link

                                    if (System.Uri.TryCreate(itemDetail.ContentUrl, UriKind.Absolute, out System.Uri uri) && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps))
                                    {
                                        var nvc = HttpUtility.ParseQueryString(uri.Query);
                                        if (nvc["url"] != null)
                                        {
                                            itemDetail.ContentUrl = nvc["url"];//get url value..
                                        }
                                    }
                                    // The chooser offers the plain-text share targets, plus a view
                                    // intent for the same address as an extra initial choice so
                                    // the link can also be opened directly.
                                    var shareIntent = new Intent(Intent.ActionSend);
                                    shareIntent.PutExtra(Intent.ExtraText, itemDetail.ContentUrl);
                                    shareIntent.SetType("text/plain");
                                    var intent = new Intent(Intent.ActionView, Uri.Parse(itemDetail.ContentUrl));
                                    var chooserIntent = Intent.CreateChooser(shareIntent, "Share");
                                    chooserIntent.PutExtra(Intent.ExtraInitialIntents, new[] { intent });
                                    StartActivity(chooserIntent);
                                };
                                // While a page is loading the button stops it, and otherwise it
                                // reloads. The icon for each state is set by MonkeyWebViewClient.
                                imgRefresh.Click += (sender, e) =>
                                {
                                    if (webPageLoading)
                                        InformationWebView.StopLoading();
                                    else
                                        InformationWebView.Reload();

                                };
                            }
                            else if (itemDetail.ContentUrl.ToLower().Contains(".pdf"))
                            {

                                // PDF branch. The loader animation and "Loading preview..." stay
                                // visible until a preview image is shown.
                                pdfImage = v.FindViewById<ImageView>(Resource.Id.pdfImage);
                                pdfPlaceholder = v.FindViewById<ImageView>(Resource.Id.pdfPlaceholder);
                                pdfPlaceholderText = v.FindViewById<TextView>(Resource.Id.pdfPlaceholderText);
                                pdfPlaceholderLoaderLayout.Visibility = ViewStates.Visible;

                                LytForNormal.Visibility = ViewStates.Gone;
                                LytForExternalUrl.Visibility = ViewStates.Visible;
                                webViewRelativeLayout.Visibility = ViewStates.Gone;
                                pdfRelativeLayout.Visibility = ViewStates.Visible;

                                Glide.With(Context).Load(Resource.Drawable.pdfloader).Into(pdfPlaceholder);
                                pdfPlaceholderText.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                                pdfPlaceholderText.Text = "Loading preview...";


                                pdfIcon = v.FindViewById<TextView>(Resource.Id.pdfIcon);
                                pdfIcon.SetTextColor(Color.ParseColor("#888888"));
                                pdfIcon.Text = "\uf1c1";

                                pdfIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
                                pdfLblTxt = v.FindViewById<TextView>(Resource.Id.pdfLblTxt);
                                pdfLblTxt.SetTypeface(FontFactory.GetFontMedium(Activity), TypefaceStyle.Normal);
                                pdfLblTxt.Text = Resources.GetString(Resource.String.openpdfTitle);

                                pdfLblSubTxt = v.FindViewById<TextView>(Resource.Id.pdfLblSubTxt);
                                pdfLblSubTxt.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                                pdfLblSubTxt.Text = Resources.GetString(Resource.String.openpdfLabel);

                                // Same cache path that RenderAndCachePdfImage writes, named from
                                // the item id, for example 42 becomes "42.Webp". A preview left by
                                // an earlier render is displayed at once while a fresh render is
                                // started.
                                File pdfFile = new File(Context.CacheDir, CategoryItemId.ToString()+".Webp");
                                if (pdfFile != null)
                                {
                                    pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                                    Glide.With(this).Load(pdfFile).Into(pdfImage);

                                    // render image
                                    RenderAndCachePdfImage(Context, itemDetail.ContentUrl);
                                }
                                pdfImageLayout.Click += delegate
                                {
                                    try
                                    {
                                        Intent intent = new Intent(Intent.ActionView);
                                        string[] url = itemDetail.ContentUrl.Split("url=");
                                        string closePdfUrl = url[0];
                                        if (!closePdfUrl.ToLower().Contains(".pdf"))
                                            closePdfUrl = url[1];
                                        var uri = Uri.Parse(closePdfUrl);
                                        intent.SetFlags(ActivityFlags.ClearTop);
                                        Intent chooser = Intent.CreateChooser(intent, "Open Pdf");
                                        intent.SetDataAndType(uri, "application/pdf");
                                        chooser.PutExtra(Intent.ExtraInitialIntents, intent);
                                        StartActivity(chooser);
                                    }
                                    catch (ActivityNotFoundException)
                                    {
                                        Toast.MakeText(Context, "Error in opening the file", ToastLength.Long).Show();
                                    }

                                };

                            }
                        }
                        else
                        {
                            #region speaker

                            // Detail branch. Its views are looked up here rather than in
                            // InitAllViews because only this layout uses them.
                            speakerJobTitle = v.FindViewById<TextView>(Resource.Id.SpeakerTittle);
                            speakerCompany = v.FindViewById<TextView>(Resource.Id.SpeakerCompany);
                            InformationTitleWithLink = v.FindViewById<TextView>(Resource.Id.InformationHeaderTitleWitLinkIcon);
                            InformationHeaderTitle = v.FindViewById<TextView>(Resource.Id.InformationHeaderTitle);
                            _informationHeaderTitleParent = v.FindViewById<ConstraintLayout>(Resource.Id.InformationHeaderTitleParent);

                            fullImageConstraintlayout = v.FindViewById<ConstraintLayout>(Resource.Id.fullImageConstraintlayout);
                            fullImageView = v.FindViewById<ImageView>(Resource.Id.fullImageView);

                            speakerline = v.FindViewById<View>(Resource.Id.seprator1);
                            txtLinkedParticipant = v.FindViewById<TextView>(Resource.Id.txtLinkedParticipant);
                            LytForNormal.Visibility = ViewStates.Visible;
                            // A dark primary background color is used directly as the section
                            // background. Otherwise the primary font color is used.
                            if (Util.IsColorDark(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                            {
                                LytForNormal.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor));
                            }
                            else
                            {
                                LytForNormal.SetBackgroundColor(Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor));
                            }
                            linkedinfoline = v.FindViewById<View>(Resource.Id.seprator3);
                            LytForExternalUrl.Visibility = ViewStates.Gone;



                            infodetailsIconImage = v.FindViewById<ImageView>(Resource.Id.infodetailsIconImage);
                            _informationIconView = v.FindViewById<ConstraintLayout>(Resource.Id.informationIconView);
                            informationIconImage = v.FindViewById<ImageView>(Resource.Id.informationIconImage);
                            txtDescription = v.FindViewById<TextView>(Resource.Id.txtDescription);
                            txtLinkedPrograms = v.FindViewById<TextView>(Resource.Id.txtLinkedPrograms);
                            LinkedProgramListView = v.FindViewById<NonScrollableListView>(Resource.Id.LinkedProgramListView);

                            linearMediaImages = v.FindViewById<ConstraintLayout>(Resource.Id.linearMediaImages);

                            infoDetailIcon = v.FindViewById<ConstraintLayout>(Resource.Id.infoDetailIcon);
                            descriptionLine = v.FindViewById<View>(Resource.Id.seprator2);
                            addressLine = v.FindViewById<View>(Resource.Id.seprator30);


                            linkedParticipantsLine = v.FindViewById<View>(Resource.Id.seprator10);
                            linearParticipantLayout = v.FindViewById<ConstraintLayout>(Resource.Id.linearParticipantLayout);

                            linInfoAddress = v.FindViewById<ConstraintLayout>(Resource.Id.linInformationAddress);
                            txtStreetAddress = v.FindViewById<TextView>(Resource.Id.addressTitle);
                            ViewMedia=v.FindViewById<View>(Resource.Id.seprator6);
                            ViewRelatedInformation = v.FindViewById<View>(Resource.Id.ViewRelatedInformation);
                            TxtPlayIcon = v.FindViewById<TextView>(Resource.Id.TxtPlayIcon);
                            TxtNowPlaying = v.FindViewById<TextView>(Resource.Id.TxtNowPlaying);
                            TxtPlayIcon.Text = "\uf144";                            TxtPlayIcon.SetTextColor(Color.White); TxtPlayIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
                            TxtNowPlaying.SetTypeface(FontFactory.GetFontRegular(Context), TypefaceStyle.Normal);
                            InfoVideoPlaceholderParent = v.FindViewById<ConstraintLayout>(Resource.Id.InfoVideoPlaceholderParent);
                            InfoImgPlaceHolder = v.FindViewById<ImageView>(Resource.Id.InfoImgPlaceHolder);

                            TxtPlayIcon.Click += TxtPlayIcon_Click;

                            #endregion
                            #region setData
                            // Parallel arrays indexed like CustomCategoryMedias, so a grid click
                            // position selects the same media item in each of them.
                            string[] mThumbIds = new string[itemDetail.CustomCategoryMedias.Count];
                            string[] originalUrl = new string[itemDetail.CustomCategoryMedias.Count];
                            bool[] IsImage = new bool[itemDetail.CustomCategoryMedias.Count];
                            bool[] IsVideo = new bool[itemDetail.CustomCategoryMedias.Count];
                            List<string> mMediaTitle = new List<string>();

                            // A "Normal" item with a URL shows the link-styled title. Tapping its
                            // header opens the URL in WebviewActivity through LinkIcon_Click. Any
                            // other item gets a plain, non-clickable title.
                            if (itemDetail.ContentType == "Normal" && !string.IsNullOrEmpty(itemDetail.ContentUrl))
                            {
                                //If Information content type is information with link
                                InformationHeaderTitle.Visibility = ViewStates.Gone;
                                InformationTitleWithLink.Visibility = ViewStates.Visible;
                                InformationTitleWithLink.Text = itemDetail.Name;
                                _informationHeaderTitleParent.SetBackgroundResource(Resource.Drawable.bgNormalInformationTypeWithLink);
                                _informationHeaderTitleParent.Clickable = true;
                                _informationHeaderTitleParent.Click += LinkIcon_Click;

                            }
                            else
                            {
                                _informationHeaderTitleParent.Clickable = false;
                                //If Information content type is information
                                InformationHeaderTitle.Visibility = ViewStates.Visible;
                                InformationTitleWithLink.Visibility = ViewStates.Gone;
                                InformationHeaderTitle.Text = itemDetail.Name;
                            }
                            // When a job title is present, the speaker separator below the header
                            // is hidden.
                            if (ExtensionHelper.IsValidString(itemDetail.JobTitle))
                            {
                                speakerJobTitle.Visibility = ViewStates.Visible;
                                speakerline.Visibility = ViewStates.Gone;
                                speakerJobTitle.Text = itemDetail.JobTitle;
                            }
                            if (ExtensionHelper.IsValidString(itemDetail.Company))
                            {
                                speakerCompany.Visibility= ViewStates.Visible;
                                speakerCompany.Text = itemDetail.Company;
                            }
                            // Any non-empty VirtualMeetingType skips the icon setup in
                            // SetImageToProgramItem. Only VirtualMeetingType.Mux then gets the
                            // video placeholder with a poster and play label, so other meeting
                            // types show neither.
                            if (ExtensionHelper.IsValidString(itemDetail.VirtualMeetingType))
                            {
                                if (itemDetail.MeetingType == VirtualMeetingType.Mux)
                                {
                                    // Uses the VOD poster when there is one, and falls back to the
                                    // videobg drawable otherwise.
                                    if (itemDetail.VirtualMeetingDetails?.VODDetails?.VideoPosterUrl != null && ExtensionHelper.IsValidString(itemDetail.VirtualMeetingDetails?.VODDetails?.VideoPosterUrl))
                                    {
                                        Glide.With(this).Load(itemDetail.VirtualMeetingDetails.VODDetails.VideoPosterUrl).Placeholder(Resource.Drawable.transperent).Into(InfoImgPlaceHolder);

                                    }
                                    else
                                    {
                                        Glide.With(this).Load(Resource.Drawable.videobg).Placeholder(Resource.Drawable.transperent).Into(InfoImgPlaceHolder);
                                    }
                                    infodetailsIconImage.Visibility = ViewStates.Gone;
                                    _informationIconView.Visibility = ViewStates.Gone;
                                    infoDetailIcon.Visibility = ViewStates.Gone;
                                    InfoVideoPlaceholderParent.Visibility = ViewStates.Visible;
                                    InfoImgPlaceHolder.Visibility = ViewStates.Visible;
                                    TxtPlayIcon.Visibility = ViewStates.Visible;
                                    // Now Playing is held invisible here. OnResume shows it once
                                    // VMPLAYINGID matches this item.
                                    TxtNowPlaying.Visibility = ViewStates.Invisible;
                                }
                            }
                            else
                            {
                                SetImageToProgramItem(itemDetail);

                            }
                            // Linked participant ids are split on runs of characters that are
                            // neither word characters nor hyphens. For example, "12, 15;20" yields
                            // "12", "15" and "20", which are matched against each participant's Id
                            // as text. The filtering runs on a pool thread, and the grid is built
                            // in a continuation on the UI context.
                            if (!string.IsNullOrEmpty(itemDetail.LinkedParticipantsIdsString))
                            {
                                List<EventApp.Adapter.LinkedParticipantViewModel> linkedParticipantViewModels=new List<LinkedParticipantViewModel>();

                                if (participants?.Any()==true)
                                {
                                    Task.Run(async () =>
                                    {
                                        //Get all linked Attendees records
                                        var linkedIds = Regex.Split(itemDetail.LinkedParticipantsIdsString, @"[^\w-]+");
                                        // The result keeps the order of the participants list, not
                                        // the order of the ids in the string.
                                        linkedParticipants = participants.Where(x => linkedIds.Contains(x.Id.ToString())).ToList();

                                        foreach (var item in linkedParticipants)
                                        {
                                            linkedParticipantViewModels.Add(new LinkedParticipantViewModel
                                            {
                                                IconUrl = item.IconUrl,
                                                CompanyAndTitle = GetCompanyAndTitleString(item),
                                                FirstName = item.FirstName,
                                                LastName = item.LastName,
                                               ParticipantId=item.Id
                                            });
                                        }
                                    }).ContinueWith(task =>
                                    {
                                        linkedParticipantsLine.Visibility = ViewStates.Visible;
                                        linearParticipantLayout.Visibility = ViewStates.Visible;
                                        gridParticipantView = v.FindViewById<GridViewNoScroll>(Resource.Id.gridParticipantView);
                                        gridParticipantView.Adapter = new ParticipantGridViewAdapter(Context, linkedParticipantViewModels, _currentEventInfo);
                                        // The clicked position indexes linkedParticipants, which
                                        // holds the same entries in the same order as the
                                        // adapter's view models. The participant detail screen
                                        // gets the app, event, token and that participant's id.
                                        gridParticipantView.ItemClick += (sender, args) =>
                                        {
                                            var intent = new Intent(Activity, typeof(ParticipantDetailsSlideActivity));
                                            Util.PutObject(intent, "applicationInfo", _applicationInfo);
                                            Util.PutObject(intent, "_currentEventInfo", _currentEventInfo);
                                            intent.PutExtra("_appId", _appId);
                                            intent.PutExtra("_eventId", _eventId);
                                            intent.PutExtra("_authToken", _authToken);
                                            intent.PutExtra("IndexId", 0);
                                            intent.PutExtra("ParticipantId", linkedParticipants[args.Position].Id);
                                            intent.PutExtra("SlideType", "WithOutSearch");
                                            intent.PutExtra("comeFrom", "LinkedParticipantClick");
                                            Activity.StartActivity(intent);
                                            Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);

                                        };
                                    }, TaskScheduler.FromCurrentSynchronizationContext());

                                }
                              
                            }
                            else
                            {
                                linkedParticipantsLine.Visibility = ViewStates.Gone;
                                linearParticipantLayout.Visibility = ViewStates.Gone;
                            }
                            //If CustomCategoryMedias is Not Empty
                            if (itemDetail.CustomCategoryMedias?.Any() == true)
                            {
                                linearMediaImages.Visibility = ViewStates.Visible;
                                ViewMedia.Visibility = ViewStates.Visible;

                                for (int i = 0; i < itemDetail.CustomCategoryMedias.Count; ++i)
                                {
                                    mThumbIds[i] = itemDetail.CustomCategoryMedias[i].ThumbUrl;
                                    originalUrl[i] = itemDetail.CustomCategoryMedias[i].Url;
                                    IsImage[i] = itemDetail.CustomCategoryMedias[i].IsImage;
                                    IsVideo[i] = itemDetail.CustomCategoryMedias[i].IsVideo;
                                    mMediaTitle.Add(itemDetail.CustomCategoryMedias[i].Title);
                                }

                                gridview = v.FindViewById<GridViewNoScroll>(Resource.Id.gridview);

                                gridview.Adapter = new MediaFilesGridAdapter(Context, mMediaTitle, mThumbIds.ToList<string>());

                                gridview.ItemClick += (sender, args) =>
                                {
                                    if (IsImage[args.Position])
                                    {
                                        var intent = new Intent(Context, typeof(MediaFullViewActivity));
                                        intent.PutExtra("imageurl", itemDetail.CustomCategoryMedias[args.Position].Url);
                                        intent.PutExtra("imageTitle", itemDetail.CustomCategoryMedias[args.Position].Title);
                                        StartActivity(intent);
                                    }
                                    else if (IsVideo[args.Position])
                                    {
                                        if (isinpicturemode)
                                        {
                                            Toast.MakeText(Context,"Close video in picture in picture mode in order to play this media",ToastLength.Long).Show();
                                            return;
                                        }
                                        else
                                        {
                                            Intent intent = new Intent(Intent.ActionView);
                                            Uri copyClipUri = Uri.Parse(originalUrl[args.Position]);
                                            intent.SetDataAndType(copyClipUri, "video/*");
                                            StartActivity(intent);
                                        }
                                       
                                    }

                                    Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);

                                };

                            }
                            else
                            {
                                linearMediaImages.Visibility = ViewStates.Gone; ViewMedia.Visibility = ViewStates.Gone;
                            }



                            string descriptionData = string.Empty;

                            // Windows line breaks become <br> before the text is rendered as HTML.
                            // Phone numbers and emails are marked, and LinkMovementMethod makes
                            // the resulting links tappable.
                            descriptionData = itemDetail.Description.Replace("\r\n", "<br>");

                            Util.SetTextViewHTML(txtDescription, this.Context, Core.Utils.MarkPhoneAndEmails(descriptionData));
                            txtDescription.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                            // The address row appears only when both Address and City are valid,
                            // shown as "Address, City". The map icon and tap are added only when
                            // both coordinates differ from 0. For example, Latitude 0 with
                            // Longitude 10 shows the address with no map link.
                            if (ExtensionHelper.IsValidString(itemDetail.Address) && ExtensionHelper.IsValidString(itemDetail.City))
                            {
                                txtStreetAddress.Text = itemDetail.Address + ", " +itemDetail.City;
                                addressLine.Visibility = ViewStates.Visible;
                                linInfoAddress.Visibility = ViewStates.Visible;
                                if (!String.IsNullOrEmpty(itemDetail.Longitude.ToString()) && !string.IsNullOrEmpty(itemDetail.Latitude.ToString()) && itemDetail.Longitude.ToString() != "0" && itemDetail.Latitude.ToString() != "0")
                                {
                                    var drawable = ContextCompat.GetDrawable(Activity, Resource.Drawable.map18x18);
                                    txtStreetAddress.SetCompoundDrawablesWithIntrinsicBounds(null, null, drawable, null);
                                    txtStreetAddress.CompoundDrawablePadding = 6;
                                    txtStreetAddress.Click += delegate
                                    {
                                        var intent = new Intent(Activity, typeof(MapActivity));
                                        var passMashupHotel = new Bundle();
                                        // MapActivity gets the coordinates, address and item name
                                        // through these bundle keys.
                                        passMashupHotel.PutDouble("Longitude", itemDetail.Longitude);
                                        passMashupHotel.PutDouble("Latitude", itemDetail.Latitude);
                                        passMashupHotel.PutString("Address", itemDetail.Address);
                                        passMashupHotel.PutString("Title", itemDetail.Name);
                                        intent.PutExtras(passMashupHotel);
                                        StartActivity(intent);
                                        Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);

                                    };
                                }
                                else
                                {
                                    txtStreetAddress.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
                                }
                            }
                            else
                            {
                                txtStreetAddress.Text = itemDetail.Address;
                                linInfoAddress.Visibility = ViewStates.Gone;
                                txtStreetAddress.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
                                addressLine.Visibility = ViewStates.Gone;
                            }
                           
                            // The description separator follows whether the description text is
                            // valid, independent of the address row.
                            descriptionLine.Visibility = ExtensionHelper.IsValidString(itemDetail.Description) ? ViewStates.Visible : ViewStates.Gone;

                            // The fragment subscribes to player status changes so that the Now
                            // Playing label follows the floating player, until its view is destroyed.
                            VideoPlayerFloatingActivity.VideoPlayingStatus += HandleVisibilityForNowPlaying;
                            
                            #region linkedPrograms
                            // All linked program views start hidden. UpdateProgramListView shows
                            // them once there is at least one matching program.
                            LinkedProgramListView.Visibility = ViewStates.Gone;
                            txtLinkedPrograms.Visibility = ViewStates.Gone;
                            linkedinfoline.Visibility = ViewStates.Gone;
                            ViewRelatedInformation.Visibility = ViewStates.Gone;


                            LinkedProgramsItems = itemDetail.LinkedPrograms;
                            // Linked programs are listed only when the item has some and the event
                            // has programs enabled.
                            if (LinkedProgramsItems?.Any() == true && _currentEventInfo.EnableProgram)
                            {

                                Task.Run(() =>
                                {

                                    // The local query runs on a pool thread. The list and the
                                    // views are then updated in RunOnUiThread.
                                    List<ProgramItems> Programs = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramListWithoutChildrenForParticipantGroups(_eventId,_participantGroups);

                                    List<int> ProgramIds = LinkedProgramsItems.Select(x => x.ProgramId).ToList();
                                    intersectedPrograms = Programs.Where(x => ProgramIds.Contains(x.Id)).OrderBy(x => x.StartDate).ThenBy(x => x.Title).ToList();


                                    Activity.RunOnUiThread(async () =>
                                    {
                                        // LinkItems is cleared before being refilled, so repeated
                                        // runs do not duplicate entries.
                                        LinkItems.Clear();
                                        foreach (var item in LinkedProgramsItems)
                                        {
                                            LinkItems.Add(new LinkedProgramBaseClass { Id = item.ProgramId, LinkedProgramTitle = item.Title });
                                        }
                                    // This runs when some linked program is missing from the local
                                    // program list: the result is empty, or it has fewer entries
                                    // than the linked ids. The programs are then fetched from the
                                    // API, and the local query is run again if the fetch returns a
                                    // result. The request is awaited, so the UI thread is not
                                    // blocked while it completes.
                                    if (intersectedPrograms == null || intersectedPrograms.Count == 0 || intersectedPrograms.Count != ProgramIds.Count)
                                        {
                                            if (Networking.IsNetworkAvailable(Context))
                                            {
                                                try
                                                {
                                                    // A non-null result from GetPrograms is the only
                                                    // condition for running the same local query again.
                                                    // A null result leaves intersectedPrograms as it
                                                    // was.
                                                    if (await Task.Run(async () =>
                                                    {
                                                        return await ProgramsAPI.GetInstance(Util.DBManagerParams).GetPrograms(_authToken, Convert.ToString(_eventId));
                                                    }) != null)
                                                    {
                                                        Programs = ProgramSQLClient.GetInstance(Util.DBManagerParams).GetProgramListWithoutChildrenForParticipantGroups(_eventId, _participantGroups);
                                                        ProgramIds = LinkedProgramsItems.Select(x => x.ProgramId).ToList();
                                                        intersectedPrograms = Programs.Where(x => ProgramIds.Contains(x.Id)).OrderBy(x => x.StartDate).ThenBy(x => x.Title).ToList();
                                                        if (intersectedPrograms.Any())
                                                        {
                                                            UpdateProgramListView();
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Fetch failures are only logged, and the local
                                                    // result, if any, is still shown below.
                                                    System.Console.WriteLine($"Error fetching programs: {ex.Message}");
                                                    ex.Print(false);
                                                }
                                            }
                                            else
                                            {
                                                Toast.MakeText(this.Context, Resources.GetString(Resource.String.InterNetConnectioNotAvailable), ToastLength.Short).Show();

                                            }
                                        }
                                        // The click handler is added only when there are rows to
                                        // click. UpdateProgramListView may already have run inside
                                        // the fetch path, in which case the adapter is set again
                                        // with the same list.
                                        if (intersectedPrograms?.Any() == true)
                                        {
                                            UpdateProgramListView();
                                            LinkedProgramListView.ItemClick += OnListItemClick;

                                        }

                                        
                                    });
                                   
                                });

                            }
                            #endregion

                            #endregion
                        }


                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());


            }


        }

        /// <summary>
        /// Builds the list adapter from parallel lists projected from intersectedPrograms in its
        /// sorted order: title, icon, start, end and the end-time flag. Position i in the list
        /// therefore matches intersectedPrograms[i]. It then shows the list, its heading and both
        /// separators.
        /// </summary>
        private void UpdateProgramListView()
        {
            LinkedProgramListView.Adapter = new MediaListAdapter(Context, intersectedPrograms.Select(x => x.Title).ToList(), intersectedPrograms.Select(x => x.IconUrl).ToList(), intersectedPrograms.Select(x => x.StartDate).ToList(), intersectedPrograms.Select(x => x.EndDate).ToList(),_eventId, intersectedPrograms.Select(x=>x.HideEndTimeDuration).ToList(), _currentEventInfo, true);


            linkedinfoline.Visibility = ViewStates.Visible;
            LinkedProgramListView.Visibility = ViewStates.Visible;
            txtLinkedPrograms.Visibility = ViewStates.Visible;
            ViewRelatedInformation.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Opens the item's ContentUrl in WebviewActivity with a slide-in transition. It is
        /// attached only to items of type "Normal" that have a URL.
        /// </summary>
        private void LinkIcon_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(Context, typeof(WebviewActivity));
            intent.PutExtra("textUrl", itemDetail.ContentUrl);
            Context.StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
        }

        /// <summary>
        /// Finds the views used by both the web and the PDF layouts and sets the globe icon's font
        /// and glyph. Being async void, it returns to OnCreateView at the await, so SetDataAsync
        /// starts before _applicationInfo has been read from the database.
        /// </summary>
        private async void InitAllViews(View v)
        {
            LytForNormal = v.FindViewById<ConstraintLayout>(Resource.Id.LytForNormal);
            LytForExternalUrl = v.FindViewById<RelativeLayout>(Resource.Id.LytForExternalUrl);
            pdfRelativeLayout = v.FindViewById<RelativeLayout>(Resource.Id.pdfRelativeLayout);
            webViewRelativeLayout = v.FindViewById<RelativeLayout>(Resource.Id.webViewRelativeLayout);
            pdfImageLayout = v.FindViewById<RelativeLayout>(Resource.Id.pdfImageLayout);
            pdfPlaceholderLoaderLayout = v.FindViewById<LinearLayout>(Resource.Id.pdfPlaceholderLoaderLayout);

            InformationWebView = v.FindViewById<WebView>(Resource.Id.webView1);
            imgViewBack = v.FindViewById<ImageView>(Resource.Id.imgViewBack);
            imgViewForward = v.FindViewById<ImageView>(Resource.Id.imgViewForward);
            imgRefresh = v.FindViewById<ImageView>(Resource.Id.imgRefresh);

            txtGlobeIcon = v.FindViewById<TextView>(Resource.Id.txtGlobeIcon);
            txtGlobeIcon.SetTypeface(FontFactory.GetFontAwesome(Activity), TypefaceStyle.Normal);
            txtGlobeIcon.Text = "\uf08e";
            _applicationInfo = await RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "");

        }

        /// <summary>
        /// Sends the view event for this item on a pool thread. The returned task is not awaited,
        /// so the caller continues at once.
        /// </summary>
        private void TrackAnalytics()
        {
            Task.Run(() =>
            {
                AnalyticsClient.Instance.TrackInfoView(CategoryItemId, _authToken, _appId);
            });
        }
        /// <summary>
        /// Refreshes the video placeholder when the page resumes. When this item is the one last
        /// started in the floating player, it shows the default video background with Now Playing
        /// instead of the play icon. Otherwise it reloads the poster, if one exists. Exceptions are
        /// caught and logged.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            try
            {
                if (itemDetail != null)
                {
                    if (itemDetail.Id == VMPLAYINGID)
                    {
                        Glide.With(Context).Load(Resource.Drawable.videobg).Placeholder(Resource.Drawable.transperent).Into(InfoImgPlaceHolder);
                        TxtNowPlaying.Visibility = ViewStates.Visible;
                        TxtPlayIcon.Visibility = ViewStates.Invisible;

                    }
                    else
                    {
                        if (itemDetail.VirtualMeetingDetails?.VODDetails?.VideoPosterUrl != null && ExtensionHelper.IsValidString(itemDetail.VirtualMeetingDetails?.VODDetails?.VideoPosterUrl))
                        {
                            Glide.With(Context).Load(itemDetail.VirtualMeetingDetails.VODDetails.VideoPosterUrl).Placeholder(Resource.Drawable.transperent).Into(InfoImgPlaceHolder);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                string exceptionString = "InformationFragment OnResume crashed "+ex.Message;
                System.Console.WriteLine(exceptionString);
                Toast.MakeText(Context, exceptionString, ToastLength.Short);
            }
        }

        /// <summary>
        /// Handler for the floating player's status event, subscribed in SetDataAsync. Every event
        /// clears the shared VMPLAYINGID. When EntityId matches this item, for example id 57 and
        /// EntityId "57", the play icon returns and, for a VirtualMeetingType.Mux item with a live
        /// activity, the poster or default background is reloaded.
        /// </summary>
        private void HandleVisibilityForNowPlaying(string EntityId)
        {
            VMPLAYINGID = 0;
            if (ExtensionHelper.IsValidString(EntityId))
            {
                if (itemDetail.Id.ToString().Equals(EntityId))
                {
                    TxtNowPlaying.Visibility = ViewStates.Invisible;
                    TxtPlayIcon.Visibility = ViewStates.Visible;

                    if (itemDetail.MeetingType.Equals(VirtualMeetingType.Mux) && Activity!=null && !Activity.IsDestroyed)
                    {

                        Glide.With(Context).Load(Resource.Drawable.videobg).Placeholder(Resource.Drawable.transperent).Into(InfoImgPlaceHolder);
                        if (itemDetail.VirtualMeetingDetails?.VODDetails?.VideoPosterUrl != null && ExtensionHelper.IsValidString(itemDetail.VirtualMeetingDetails?.VODDetails?.VideoPosterUrl))
                        {
                            Glide.With(Context).Load(itemDetail.VirtualMeetingDetails.VODDetails.VideoPosterUrl).Placeholder(Resource.Drawable.transperent).Into(InfoImgPlaceHolder);
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Web client for the embedded page. It swaps the back, forward and refresh icons to match
        /// the navigation and loading state, and records the loading state on the owning fragment.
        /// </summary>
        private class MonkeyWebViewClient : Android.Webkit.WebViewClient
        {
            ImageView _imgViewBack, _imgViewForward,_imgRefresh;
            bool loadingfinished;
            Context context;
            InformationFragment frag;
            public MonkeyWebViewClient(Context context, ImageView imgViewBack, ImageView imgViewForward,ImageView imgRefresh,InformationFragment frag)
            {
                _imgViewBack = imgViewBack;
                _imgViewForward = imgViewForward;
                _imgRefresh = imgRefresh;
                this.context = context;
                this.frag = frag;
            }

            /// <summary>
            /// While a page loads, the refresh button shows the close icon, matching the stop
            /// action chosen by the fragment's refresh handler.
            /// </summary>
            public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                try
                {
                    loadingfinished = false;

                    // The visibility flag read here does not affect the icon updates that follow.
                    var fragmentvisible = frag.UserVisibleHint;
                    _imgRefresh.SetImageResource(Resource.Drawable.close);

                    if (view.CanGoBack())
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.back_black_arrow);
                    }
                    else
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.NavArrowLeft);
                    }

                    if (view.CanGoForward())
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.ArrowRight2);
                    }
                    else
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.NavArrowRight);
                    }
                    frag.webPageLoading = true;
                }
                catch (Exception)
                {
                }

            }



            /// <summary>
            /// Restores the refresh icon and clears the loading flag. It then runs a script that
            /// rewrites the page's first viewport meta tag, allowing pinch zoom up to ten times.
            /// </summary>
            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                loadingfinished = true;

                base.OnPageFinished(view, url);
                try
                {
                    var fragmentvisible = frag.UserVisibleHint;
                    _imgRefresh.SetImageResource(Resource.Drawable.refresh_icon);

                    if (view.CanGoBack())
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.back_black_arrow);
                    }
                    else
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.NavArrowLeft);
                    }

                    if (view.CanGoForward())
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.ArrowRight2);
                    }
                    else
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.NavArrowRight);
                    }
                    frag.webPageLoading = false;
                    string content = "javascript:document.getElementsByName('viewport')[0].setAttribute('content', 'initial-scale=1.0,maximum-scale=10.0');";

                    view.LoadUrl(content);
                }
                catch (Exception)
                {
                }


            }



            /// <summary>
            /// Decides which navigations leave the WebView. A URL with "://" that is not http or
            /// https goes to an external app, and is swallowed without launching while the fragment
            /// is not user-visible. Play Store detail links are rewritten to the market scheme.
            /// Returning false keeps every other URL inside the WebView, including ones without
            /// "://" such as "mailto:".
            /// </summary>
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
            {
                bool fragmentvisible = frag.UserVisibleHint;
                if (!(request.Url.ToString().StartsWith("http://") || request.Url.ToString().StartsWith("https://")) && request.Url.ToString().Contains("://"))
                {
                    if (!fragmentvisible)
                    {
                        return true;
                    }

                    var intent = new Intent(Intent.ActionView, request.Url);
                    if (intent.ResolveActivity(context.PackageManager) != null)
                    {
                        context.StartActivity(intent);
                    }
                    else
                    {
                        Toast.MakeText(context, context.Resources.GetString(Resource.String.AppNotInstalled), ToastLength.Short).Show();
                    }

                    return true;
                }
                else if (request.Url.ToString().StartsWith("https://play.google.com/store/apps/details?id"))
                {
                    string Id = request.Url.ToString().Split("?id=")[1].Split("&")[0];
                    string url = "market://details?id=" + Id;
                    var intent = new Intent(Intent.ActionView, Uri.Parse(url));
                    if (intent.ResolveActivity(context.PackageManager) != null)
                    {
                        context.StartActivity(intent);
                    }
                    else
                    {
                        Toast.MakeText(context, context.Resources.GetString(Resource.String.AppNotInstalled), ToastLength.Short).Show();
                    }

                    return true;
                }

                return false;
            }


        }
        #region Video-Player
        /// <summary>
        /// Starts playback for a VirtualMeetingType.Mux item. It needs a network connection and
        /// compares server time, not device time, with the meeting window. VOD and VOD_ENDED
        /// statuses only show a dialog with the text from GetVirtualMeetingDateStringForVOD. Other
        /// statuses close any picture-in-picture player, open the floating player for this item and
        /// record its id in VMPLAYINGID.
        /// </summary>
        async void TxtPlayIcon_Click(object sender, EventArgs e)
        {
            if (itemDetail != null && itemDetail.MeetingType == VirtualMeetingType.Mux)
            {
                if (Networking.IsNetworkAvailable(Context))
                {
                    DateTime date = await APIClient.getInstance().GetCurrentUtc();
                    if (itemDetail.VirtualMeetingDetails != null)
                    {
                        VirtualMeetingItemStatus vmItemStatus = GetVirtualMeetingItemStatus(itemDetail.VirtualMeetingDetails.VirtualMeetingItemStartUTC, date, itemDetail.VirtualMeetingDetails.VirtualMeetingItemEndUTC);

                        if (vmItemStatus.Equals(VirtualMeetingItemStatus.VOD) || vmItemStatus.Equals(VirtualMeetingItemStatus.VOD_ENDED))
                        {
                            var alertDialog = new AndroidX.AppCompat.App.AlertDialog.Builder(Activity);
                            var vMDateString = GetVirtualMeetingDateStringForVOD(vmItemStatus, itemDetail.VirtualMeetingDetails.VirtualMeetingItemStartUTC, date, itemDetail.VirtualMeetingDetails.VirtualMeetingItemEndUTC);
                            var alert = alertDialog.SetTitle("")
                                                    .SetMessage(vMDateString)                                                        .SetPositiveButton("OK", (o, s) => { })
                                                    .Create();

                            alert.Show();
                        }
                        else
                        {
                            // Awaited so the one-second wait after the close broadcast finishes
                            // before the new player activity is started.
                            await KillWindowInPIP();
                            Intent intent = new Intent(Context, typeof(VideoPlayerFloatingActivity));
                            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                            intent.PutExtra("virtualmeetingType", "mux");
                            intent.PutExtra("ComesFrom", MuxVodType.VOD.ToString()); // Pass VOD in this case...
                            intent.PutExtra("EntityId", itemDetail.Id.ToString());
                            intent.PutExtra("virtualmeetinglink", itemDetail.VirtualMeetingLink);
                            intent.PutExtra("hidechromecast", true);
                            // Set before starting the player so that OnResume, when this page
                            // returns, shows Now Playing for this item.
                            VMPLAYINGID = itemDetail.Id;
                            Context.StartActivity(intent);
                        }
                    }
                }
                else
                {
                    Toast.MakeText(Context, "Internet Connection is required", ToastLength.Short).Show();
                }
            }
            else
            {
                Toast.MakeText(Context, "Information Item Object is Null", ToastLength.Long);
            }
        }
        /// <summary>
        /// Only while isinpicturemode is set, it broadcasts the close action and then waits 1000 ms
        /// before returning.
        /// </summary>
        private async Task KillWindowInPIP()
        {
            if (isinpicturemode)
            {
                Intent intent = new Intent("com.renledexevent.killpip");
                Context.SendBroadcast(intent);
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Builds the dialog text for the VOD states. The start time is shown in device local time
        /// or converted to the event's IANA zone, depending on ShowProgramsInLocalTimeZone. For
        /// VOD, text is returned only when the current time is before the start, and both day cases
        /// produce the same string. VOD_ENDED returns its fixed text. Every other case returns an
        /// empty string.
        /// </summary>
        string GetVirtualMeetingDateStringForVOD(VirtualMeetingItemStatus vmItemStatus, DateTime? startTimeUTC, DateTime? currentUTC, DateTime? endTimeUTC)
        {

            if (_currentEventInfo != null)
            {
                // The device zone id has underscores replaced by spaces before conversion, so
                // "America/New_York" is passed as "America/New York".
                var deviceTimeZoneString = TimeZoneInfo.Local.Id.Replace('_', ' ');
                DateTime streamStartDate = ShowProgramsInLocalTimeZone ? startTimeUTC.Value.ToLocalTime() : GetEventTimeZoneDateTime(startTimeUTC.Value.ToLocalTime(), deviceTimeZoneString, _currentEventInfo.IanaTimeZone);
                if (vmItemStatus == VirtualMeetingItemStatus.VOD)
                {
                    if (currentUTC.Value.Ticks < startTimeUTC.Value.Ticks)
                    {
                        DateTime streamEndDate = ShowProgramsInLocalTimeZone ? endTimeUTC.Value.ToLocalTime() : GetEventTimeZoneDateTime(endTimeUTC.Value.ToLocalTime(), deviceTimeZoneString, _currentEventInfo.IanaTimeZone);
                        if (streamEndDate.Day == streamStartDate.Day)
                        {
                            var dateinformation = GetFormattedStreamDateTime(streamStartDate, streamEndDate);
                            return Context.Resources.GetString(Resource.String.VodPlaceholderTxt) + " " + dateinformation;
                        }
                        else
                        {
                            var dateinformation =GetFormattedStreamDateTime(streamStartDate, streamEndDate);
                            return Context.Resources.GetString(Resource.String.VodPlaceholderTxt) + " " + dateinformation;
                        }
                    }
                }
                else if (vmItemStatus == VirtualMeetingItemStatus.VOD_ENDED)
                {
                    return Context.Resources.GetString(Resource.String.VodEndedPlaceholderTxt);
                }
            }
            else
            {
                Toast.MakeText(Context, "Menu Events are null", ToastLength.Short).Show();
            }
            return string.Empty;
        }
        #endregion
            #region speaker
            /// <summary>
            /// Joins a participant's title and company for the grid subtitle. Title "Lead" and
            /// company "Studio" give "Lead - Studio". Only one of them gives that value alone, and
            /// neither gives an empty string.
            /// </summary>
            private string GetCompanyAndTitleString(Participant item)
        {

            if (!String.IsNullOrEmpty(item.Company) && !String.IsNullOrEmpty(item.Title))
                return item.Title + " - " + item.Company;
            else if (String.IsNullOrEmpty(item.Company) && !String.IsNullOrEmpty(item.Title))
                return item.Title;
            else if (String.IsNullOrEmpty(item.Title) && !String.IsNullOrEmpty(item.Company))
                return item.Company;
            else
                return String.Empty;
        }
        TextView txtLinkedParticipant;
        #endregion

        /// <summary>
        /// Passes straight through to the base property. The web client and the external-URL branch
        /// read it to tell whether this page is the one being shown.
        /// </summary>
        public override bool UserVisibleHint
        {
            get
            {
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;

            }
        }

        /// <summary>
        /// Releases the PDF page, renderer and descriptor opened by RenderAndCachePdfImage, in that
        /// order. Any close failure is swallowed so that base.OnStop always runs.
        /// </summary>
        public override void OnStop()
        {
            try
            {
                if (currentPage != null)
                {
                    currentPage.Close();
                }
                if (pdfRenderer != null)
                {
                    pdfRenderer.Close();
                }
                if (parcelFileDescriptor != null)
                {
                    parcelFileDescriptor.Close();
                }

            }
            catch (Exception)
            {

            }
            base.OnStop();
        }

        /// <summary>
        /// The player event set up with the page's data is left with its view.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The event is static, so its handler list keeps this fragment reachable, and its
            // handler able to touch old views, until the handler is removed here.
            VideoPlayerFloatingActivity.VideoPlayingStatus -= HandleVisibilityForNowPlaying;
        }
        /// <summary>
        /// Sets the header image for items without a virtual meeting. It hides all video controls.
        /// An item with an IconUrl shows either a full-width image or a circle-cropped icon,
        /// depending on IsFullImage. An item without one shows the tinted placeholder icon view
        /// instead.
        /// </summary>
        void SetImageToProgramItem(CustomCategoryItem programItem)
        {
            InfoVideoPlaceholderParent.Visibility = ViewStates.Gone;
            InfoImgPlaceHolder.Visibility = ViewStates.Gone;
            TxtPlayIcon.Visibility = ViewStates.Gone;
            TxtNowPlaying.Visibility = ViewStates.Gone;

            if (programItem != null && !string.IsNullOrEmpty(programItem.IconUrl))
            {
                if (itemDetail.IsFullImage)
                {
                    fullImageConstraintlayout.Visibility = ViewStates.Visible;
                    infoDetailIcon.Visibility = ViewStates.Gone;
                    fullImageView.Visibility = ViewStates.Visible;
                    Glide.With(Context).Load(programItem.IconUrl).Into(fullImageView);

                }
                else
                {

                    infodetailsIconImage.Visibility = ViewStates.Visible;
                    _informationIconView.Visibility = ViewStates.Invisible;

                    Glide.With(Context).Load(programItem.IconUrl).CircleCrop().Into(infodetailsIconImage);
                }
            }
            else
            {
                _informationIconView.Visibility = ViewStates.Visible;
                try
                {
                    if (_currentEventInfo != null)
                    {
                        _informationIconView.Visibility = ViewStates.Visible;

                        var backgroundColor = Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor);
                        var fontFamilyColor = Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryFontColor);
                        // On a light primary background, the placeholder is tinted with the font
                        // color. On a dark one, it is tinted with the background color. The glyph
                        // is white in both cases.
                        if (!Util.IsColorDark(backgroundColor))
                        {
                            _informationIconView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(fontFamilyColor);
                            informationIconImage.SetColorFilter(new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcIn));

                        }
                        else
                        {
                            _informationIconView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(backgroundColor);
                            informationIconImage.SetColorFilter(new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcIn));
                        }

                    }
                }
                catch (Exception ex) { System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace); }
                GradientDrawable imgDrawable = new GradientDrawable();
                imgDrawable.SetShape(ShapeType.Oval);

                imgDrawable.SetCornerRadius(100);
                imgDrawable.SetColor(Color.ParseColor(
                    _currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor
                    )
                );
                imgDrawable.SetStroke(1, Android.Graphics.Color.ParseColor(
                    _currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor
                    ));
                if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(_currentEventInfo.CustomBrandingTheme.PrimaryBackgroundColor)))
                {
                    imgDrawable.SetColor(Android.Graphics.Color.ParseColor(
                    _currentEventInfo.CustomBrandingTheme.PrimaryFontColor
                    ));
                    imgDrawable.SetStroke(1, Android.Graphics.Color.ParseColor(
                    _currentEventInfo.CustomBrandingTheme.PrimaryFontColor
                    ));
                }
                infodetailsIconImage.Visibility = ViewStates.Invisible;
            }
        }
        /// <summary>
        /// Downloads the PDF, renders its first page into a bitmap and caches it as "&lt;item
        /// id&gt;.Webp" in the cache directory. The preview is then shown on the UI thread. The
        /// work runs on a pool thread started inside the lock, and the lock is released as soon as
        /// that task is started.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void RenderAndCachePdfImage(Context context, string externalUrl)
        {
            lock (this)
            {
                try
                {
                    Task.Run(async () =>
                    {
                        // The PDF address is chosen the same way as in the open-PDF click handler:
                        // the part before "url=", unless it lacks ".pdf", in which case the part
                        // after.
                        string[] url = externalUrl.Split("url=");
                        if (url != null && url.Count() > 0)
                        {
                            string closePdfUrl = url[0];
                            if (!closePdfUrl.ToLower().Contains(".pdf"))
                                closePdfUrl = url[1];

                            string filename = externalUrl.Split("/").Last();

                            var pdfFileUri = closePdfUrl;
                            var  pdfFileName = new File(context.CacheDir, filename);

                            Java.Net.URLConnection cn = new Java.Net.URL(pdfFileUri).OpenConnection();
                            await cn.ConnectAsync();
                            Stream stream = cn.InputStream;
                            FileOutputStream os = new FileOutputStream(pdfFileName);
                            using (var streamReader = new StreamReader(stream))
                            {
                                using (var memstream = new MemoryStream())
                                {
                                    streamReader.BaseStream.CopyTo(memstream);

                                    byte[] content = memstream.ToArray();
                                  await  os.WriteAsync(content);
                                }
                            }
                            stream.Close();
                            os.Close();
                            parcelFileDescriptor = Android.OS.ParcelFileDescriptor.Open(pdfFileName, Android.OS.ParcelFileMode.ReadOnly);
                            if (parcelFileDescriptor != null)
                            {
                                pdfRenderer = new Android.Graphics.Pdf.PdfRenderer(parcelFileDescriptor);
                                if (pdfRenderer != null)
                                {
                                    // Closes any page left open by an earlier render before a page
                                    // is opened from the new renderer.
                                    if (currentPage != null)
                                    {
                                        currentPage.Close();
                                    }
                                    currentPage = pdfRenderer.OpenPage(0);
                                    // Create a new image bitmap and attach a brand new canvas to it
                                    var image = Bitmap.CreateBitmap(
                            currentPage.Width, currentPage.Height, Bitmap.Config.Argb8888);

                                    // Render the page onto the Bitmap
                                    currentPage.Render(image, null, null, PdfRenderMode.ForDisplay);
                                    var imgFile = new File(context.CacheDir, CategoryItemId.ToString() + ".Webp");


                                    var fileStream = new FileStream(imgFile.Path, FileMode.OpenOrCreate);
                                   // Compressed as WebP at quality 25 to the same path the PDF
                                   // branch of SetDataAsync loads on its next run.
                                   await image.CompressAsync(Bitmap.CompressFormat.Webp, 25, fileStream);
                                    fileStream.Close();

                                    // Activity is checked for null because the fragment may have
                                    // been detached while the download ran.
                                    Activity?.RunOnUiThread(() =>
                                    {
                                        pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;

                                        Glide.With(this).Load(imgFile)
                                            .Into(pdfImage);

                                        imgFile.DeleteOnExit();
                                    });


                                }

                            }
                            // The downloaded PDF is deleted after the renderer was opened. The
                            // descriptor keeps the open file readable until OnStop closes it.
                            pdfFileName.Delete();

                        }
                    });
                }
                catch (Exception)
                {
                    Toast.MakeText(Context, "pdf url not parsed correctly.", ToastLength.Long).Show();
                }
            }
        }

        /// <summary>
        /// Invokes the optional onFragmentActivityCreated callback after the base work, when one
        /// has been assigned.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (onFragmentActivityCreated != null)
            {
                onFragmentActivityCreated.Invoke();
            }
        }

        public void SetWebView(WebView webview, string externalUrl)
        {

            webview.Tag = "webview";
            webview.Settings.JavaScriptEnabled = true;
            webview.Settings.SupportZoom();
            webview.Settings.SetAppCacheEnabled(true);
            webview.Settings.DomStorageEnabled = true;
            webview.ZoomOut();
            webview.ZoomIn();
            webview.Settings.BuiltInZoomControls = true;
            webview.Settings.LoadWithOverviewMode = true;
            webview.Settings.UseWideViewPort = true;
            if ((int)Build.VERSION.SdkInt > 21)
            {
                webview.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
            }
            webview.Settings.SetPluginState(WebSettings.PluginState.On);
            webview.Settings.GetPluginState();
            webview.Settings.AllowFileAccess = true;
            if (externalUrl.StartsWith("http://") || externalUrl.StartsWith("https://"))
            {
                webview.LoadUrl(externalUrl);
            }
            webview.SetWebViewClient(new MonkeyWebViewClient(Activity, imgViewBack, imgViewForward,imgRefresh, this));
            mWebChromeClient = new MyWebChromeClient(Context, this);
            webview.SetWebChromeClient(mWebChromeClient);

        }

        /// <summary>
        /// Opens the details screen for the tapped linked program. If the program is missing from
        /// the local list, it first awaits a program fetch when online. When offline, it shows a
        /// toast and stops. Any exception becomes a toast with its message.
        /// </summary>
        protected async void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                var item = intersectedPrograms[e.Position];

                // The fetch is awaited, but its outcome is not checked, so the details screen is
                // opened with this id either way.
                if (ProgramSQLClient.GetInstance(Util.DBManagerParams).GetItemFromProgramList(item.Id, _eventId) == null)
                {
                    if (Networking.IsNetworkAvailable(Context))
                    {
                        await ProgramsAPI.GetInstance(Util.DBManagerParams).GetPrograms(_authToken, Convert.ToString(_eventId)).ContinueWith(t1 =>
                        {
                        });
                    }
                    else
                    {
                        Toast.MakeText(Context, Resources.GetString(Resource.String.InterNetConnectioNotAvailable), ToastLength.Short).Show();
                        return;
                    }
                }

                var intent = new Intent(Activity, typeof(EventApp.ProgramDetailsSingleActivity));
                intent.PutExtra("ProgramId", item.Id);

                StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Activity, ex.Message, ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Handles the answer to the chrome client's permission request. If no result is Denied,
        /// the stored file-chooser operation resumes with the saved WebView, callback and
        /// parameters. An empty result array also counts as granted. Otherwise the user is sent to
        /// settings with the camera and storage message. Other request codes go to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == MyWebChromeClient.PERMISSION_REQUEST)
            {
                var accessGrated = true;
                foreach (var item in grantResults)
                {
                    if (item == Android.Content.PM.Permission.Denied)
                    {
                        accessGrated = false;
                    }
                }
                if (accessGrated)
                {
                    mWebChromeClient.PerformWebOpertation(mWebChromeClient._webView, mWebChromeClient._filePathCallback, mWebChromeClient._fileChooserParams);
                }
                else
                {
                    //Inform the user why there is no progress by opening the settings
                    SettingHelper.GotoSetting((Android.App.Activity)Context, Resources.GetString(Resource.String.PermissionCameraAndStorage));
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }

        }

        /// <summary>
        /// When the page becomes visible, it fills a missing app id and token from secure storage.
        /// It then sends one view event, but only if the item id and app id are non-zero and the
        /// token is valid. Each call with true sends another event.
        /// </summary>
        public override void SetMenuVisibility(bool menuVisible)
        {
            base.SetMenuVisibility(menuVisible);

            if (menuVisible)
            {
                if (_appId == 0)
                {
                    _appId = SecureStorageWrapper.GetCurrentAppId().Result;
                    _authToken = SecureStorageWrapper.Get(SecureStorageWrapper.GetFormattedKey(_appId,"AuthToken")).Result;
                }
                if (CategoryItemId != 0 && _appId != 0 && ExtensionHelper.IsValidString(_authToken))
                    TrackAnalytics();

            }
        }


    }
}
