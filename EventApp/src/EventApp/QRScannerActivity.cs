using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using Microsoft.Maui.Controls;

namespace EventApp
{
    /// <summary>
    /// The camera scanner for QR codes, in one of two modes set by its starter. Check-in
    /// (WebAccess=false): the event's check-in code is sent as a scan, and when the server takes it
    /// the participant is checked in; the screen closes after the answer. Web access
    /// (WebAccess=true): the code on a web page (its GUID) is sent for the module the scanner was
    /// opened for (WebAccessModule, EventId, EventCode, EntityId); when the server takes it,
    /// "OnWebScanSuccess" goes out and the screen closes, so the screen below shows its OK dialog
    /// (Util.IsShowOkDialogOnScannerClose). A refused code is told in a dialog and scanning goes on.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyMaterialAppTheme", Exported = false)]
    public class QRScannerActivity : Activity, Detector.IProcessor
    {
        TextView txtBackIcon, txtHeading;
        SurfaceView cameraPreview;
        BarcodeDetector barcodeDetector;
        CameraSource cameraSource;
        bool webAccess, busy;
        int eventId, entityId, appId;
        string eventCode, webAccessModule, authToken;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.qr_scanner_layout);

            txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
            cameraPreview = FindViewById<SurfaceView>(Resource.Id.cameraPreview);

            webAccess = Intent.GetBooleanExtra("WebAccess", false);
            entityId = Intent.GetIntExtra("EntityId", 0);
            eventCode = Intent.GetStringExtra("EventCode") ?? string.Empty;
            webAccessModule = Intent.GetStringExtra("WebAccessModule");
            txtHeading.Text = Intent.GetStringExtra("Title") ?? Resources.GetString(Resource.String.check_in);
            txtBackIcon.Text = "\uf104";
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            txtBackIcon.Click += (sender, e) => OnBackPressed();

            // Some starters send the event as "EventId", others only with the standard extras.
            appId = SecureStorageWrapper.GetCurrentAppId().Result;
            eventId = Intent.GetIntExtra("EventId", Intent.GetIntExtra("_eventId", 0));
            if (eventId <= 0)
            {
                eventId = SecureStorageWrapper.GetEventId(appId).Result;
            }
            authToken = Intent.GetStringExtra("_authToken");
            if (string.IsNullOrEmpty(authToken))
            {
                authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken")).Result;
            }

            barcodeDetector = new BarcodeDetector.Builder(this).SetBarcodeFormats(BarcodeFormat.QrCode).Build();
            barcodeDetector.SetProcessor(this);
            cameraSource = new CameraSource.Builder(this, barcodeDetector).SetAutoFocusEnabled(true).SetRequestedPreviewSize(1280, 720).Build();
        }

        protected override void OnResume()
        {
            base.OnResume();
            cameraSource.Start(cameraPreview.Holder);
        }

        protected override void OnPause()
        {
            base.OnPause();
            cameraSource.Stop();
        }

        protected override void OnDestroy()
        {
            cameraSource.Release();
            barcodeDetector.Release();
            base.OnDestroy();
        }

        /// <summary>
        /// The camera's finds: the first code is taken, and no other until its answer has been
        /// shown.
        /// </summary>
        public void ReceiveDetections(Detector.Detections detections)
        {
            if (busy || detections.DetectedItems.Size() == 0)
            {
                return;
            }
            var value = (detections.DetectedItems.ValueAt(0) as Barcode)?.RawValue;
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            busy = true;
            RunOnUiThread(async () => await SendCode(value.Trim()));
        }

        public void Release()
        {
        }

        async Task SendCode(string value)
        {
            if (!Networking.IsNetworkAvailable(this))
            {
                Answer(Resources.GetString(Resource.String.no_internet_connection), false);
                return;
            }
            CustomAndHud.CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading));
            try
            {
                if (webAccess)
                {
                    var result = await APIClient.getInstance().ParticipantScan(authToken, new WebAccessModel { GUID = value, WebAccessModule = webAccessModule, EventId = eventId, EventCode = eventCode, EntityId = entityId });
                    CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                    if (result == "success")
                    {
                        MessagingCenter.Send<object>(this, "OnWebScanSuccess");
                        Finish();
                        return;
                    }
                    Answer(Refusal(result), false);
                }
                else
                {
                    var result = await APIClient.getInstance().ParticipantScan(value, authToken);
                    if (result != "success")
                    {
                        CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                        Answer(Refusal(result), false);
                        return;
                    }
                    var checkIn = await APIClient.getInstance().ParticipantSelfCheckIn(authToken);
                    CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                    if (!checkIn.Success)
                    {
                        Answer(Resources.GetString(Resource.String.something_went_wrong), false);
                        return;
                    }
                    // The drawer reads this to show the checked-in banner instead of Check In.
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(eventId), "IsCheckIn"), true.ToString());
                    Answer(Resources.GetString(checkIn.IsAlreadyCheckIn ? Resource.String.already_checked_in : Resource.String.checked_in_success), true);
                }
            }
            catch (Exception e)
            {
                CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                Console.WriteLine("QRScannerActivity: " + e.Message);
                Answer(Resources.GetString(Resource.String.something_went_wrong), false);
            }
        }

        /// <summary>The server's reason for refusing a code; no answer at all asks to try again.</summary>
        string Refusal(string result) => result switch
        {
            "retry" => Resources.GetString(Resource.String.no_internet_connection),
            "failed" => Resources.GetString(Resource.String.wrong_code),
            _ => result,
        };

        /// <summary>An answer the user confirms: after a check-in the screen closes, else scanning goes on.</summary>
        void Answer(string message, bool close)
        {
            DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.ok), message, _ =>
            {
                busy = false;
                if (close)
                {
                    Finish();
                }
            }, false);
        }
    }
}
