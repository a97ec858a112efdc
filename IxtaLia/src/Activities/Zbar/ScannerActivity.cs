/*
 * Opens the camera when the screen comes to the front and passes every preview frame to a
 * FramePreviewCallback. That callback runs ZBar on each frame and raises ScanComplete once, for
 * the first frame with a non-empty result. OnScanComplete releases the camera, then either opens
 * UserMembershipCardActivity with the text and the stored member id or sets the text as this
 * activity's result, and finishes in both cases. OnPause also releases the camera, and
 * ReleaseCamera checks each field for null, so calling it twice does no harm. If the camera can't
 * be started, the error is tracked and a toast asks for the camera.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware;
using Android.OS;
using Android.Widget;
using IxtaLia.Activities.MyAccount;
using IxtaLia.Activities.ProductListing;
using IxtaLia.Helpers;
using Newtonsoft.Json;
using RalriLin.Helpers.Models;
using ZBar;

namespace IxtaLia.Activities.Zbar
{
    /// <summary>
    /// Reads a barcode (EAN, UPC, ISBN, QR...) from the camera's preview frames through ZBar.
    /// Screens that start it for a result get the text back under "scanResultData"; the membership
    /// card screen, which closes when it opens the scanner ("isscanformembershipcard"), is opened
    /// again with the text.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ScannerActivity : BaseActivity
    {
        Camera camera;
        FramePreviewCallback previewCallback;
        Button helpBtn;
        bool isScanForMembershipCard;

        protected override int layoutResource => Resource.Layout.scanner_screen;
        protected override string screenName => "Scanner Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            isScanForMembershipCard = Intent.GetBooleanExtra("isscanformembershipcard", false);
            helpBtn = FindViewById<Button>(Resource.Id.scannerHelpBtn);
        }

        /// <summary>
        /// The camera is held only while the screen is in front.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            helpBtn.Click += OnHelpClick;
            try
            {
                // Any failure in opening the camera or starting its preview lands in the catch
                // below.
                camera = Camera.Open();
                previewCallback = new FramePreviewCallback();
                // Subscribed before the preview starts, so no frame is scanned without a listener.
                previewCallback.ScanComplete += OnScanComplete;
                camera.SetPreviewCallback(previewCallback);
                camera.StartPreview();
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                Common.ShowToast(this, GetResource(Resource.String.message_pleaseenableCamera), ToastLength.Long);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            helpBtn.Click -= OnHelpClick;
            ReleaseCamera();
        }

        void ReleaseCamera()
        {
            if (camera != null)
            {
                // The callback is cleared before StopPreview and Release so no more frames reach
                // it.
                camera.SetPreviewCallback(null);
                camera.StopPreview();
                camera.Release();
                camera = null;
            }
            if (previewCallback != null)
            {
                // Unsubscribing stops a released callback from calling back into this activity.
                previewCallback.ScanComplete -= OnScanComplete;
                previewCallback.Dispose();
                previewCallback = null;
            }
        }

        void OnHelpClick(object sender, EventArgs e)
        {
            StartActivity(typeof(BarcodeScannerHelpActivity));
        }

        void OnScanComplete(object sender, ScanCompleteEventArgs e)
        {
            // Released at once so no more frames arrive while the next screen opens.
            ReleaseCamera();
            if (isScanForMembershipCard)
            {
                var intent = new Intent(this, typeof(UserMembershipCardActivity));
                intent.PutExtra("scanResultData", e.ScanResult);
                // The membership card screen gets the id from the stored user data, not from this
                // activity's intent.
                intent.PutExtra("userId", GetMemberId());
                StartActivity(intent);
            }
            else
            {
                var data = new Intent();
                data.PutExtra("scanResultData", e.ScanResult);
                SetResult(Result.Ok, data);
            }
            Finish();
        }

        int GetMemberId()
        {
            var userData = PreferenceHelper.With(this).GetDecryptedString("userDataSerialized", "");
            // 0 when no user data has been stored; otherwise the MemberId of the deserialized
            // Member.
            return string.IsNullOrEmpty(userData) ? 0 : JsonConvert.DeserializeObject<Member>(userData).MemberId;
        }

        /// <summary>
        /// Gets the preview frames (NV21). Their first width x height bytes are the grey picture
        /// ZBar reads ("Y800"); the first frame with a barcode ends the scan.
        /// </summary>
        class FramePreviewCallback : Java.Lang.Object, Camera.IPreviewCallback
        {
            readonly ImageScanner scanner = new ImageScanner();
            /// <summary>
            /// Set once a result has been raised; later frames return at the first check even if
            /// they still arrive.
            /// </summary>
            bool scanned;

            public event ScanCompleteHandler ScanComplete;

            public void OnPreviewFrame(byte[] data, Camera camera)
            {
                if (scanned || data == null)
                    return;

                var size = camera.GetParameters().PreviewSize;
                var image = new ZBar.Image(size.Width, size.Height, "Y800");
                // E.g. a 640x480 preview keeps the first 307200 bytes, the luminance plane, and
                // drops the colour data that follows.
                image.SetData(data.Take(size.Width * size.Height).ToArray());
                // ScanImage returns 0 when it finds no symbol, so most frames stop here.
                if (scanner.ScanImage(image) == 0)
                    return;

                // Symbols with empty data are skipped; if every one is empty, scanning goes on
                // with the next frame.
                var symbol = scanner.Results.FirstOrDefault(result => !string.IsNullOrEmpty(result.Data));
                if (symbol != null)
                {
                    scanned = true;
                    ScanComplete?.Invoke(this, new ScanCompleteEventArgs(symbol.Data));
                }
            }
        }
    }
}
