/*
 * Shows product ratings and reviews in a WebView. It builds a small HTML page that loads a
 * country-specific review script and asks that script to render reviews for one product ID.
 * OnCreate finds the subtitle views, reads the BoxId and BoxName extras and shows the name as the
 * subtitle. It then sets up the WebView and loads the page only when the device is online; when
 * offline it shows a retry snackbar that runs the whole setup again. Results for request code 1
 * are passed to a CustomWebViewClient, and the WebView is destroyed along with the activity.
 */
using Android.App;
using System;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using RalriLin;
using System.Threading.Tasks;
using RalriLin.RepositoriesV1;
using Android.Webkit;
using IxtaLia.Helpers;
using Newtonsoft.Json.Linq;

namespace IxtaLia.Activities.Content
{
    [Activity(Label = "BazaarVoiceData", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = true)]
    public class BazaarVoiceData : BaseActivity
    {
        #region NAME: FIELDS AND DELEGATES

        /// <summary>
        /// The review WebView. It is assigned in BazaarVoiceInitAsync and released in OnDestroy.
        /// </summary>
        private WebView bazaarvoice;
        private RalriLin.EntitiesV1.Commerce.Product product;
        private ImageView subTitleBackImage;
        private TextView subTitleText;
        /// <summary>
        /// BoxName and BoxId come from the launching intent and are null when those extras are
        /// absent.
        /// </summary>
        string BoxName;
        string BoxId;
        #endregion

        #region NAME: SCREEN EVENTS 
        protected override int layoutResource => Resource.Layout.bazaarvoice_content_layout;

        protected override string screenName => "Ratings Detail Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            // The extras must be read before InitVariables, which displays BoxName, and before the
            // page load, which uses BoxId.
            BoxId = Intent.GetStringExtra("BoxId");
            BoxName = Intent.GetStringExtra("BoxName");
            InitVariables();
            // This call is not awaited. The view lookup and settings run synchronously before the
            // first await, so the WebView field is already set when OnCreate returns.
            BazaarVoiceInitAsync();
        }

        #endregion

        #region NAME: ANDROID LIFECYCLE EVENTS

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Guards against a WebView that was never found.
            if (bazaarvoice != null)
            {
                bazaarvoice.Destroy();
            }
        }
        #endregion

        #region NAME: METHODS AND EVENT HANDLERS

        private void FindControls()
        {
            subTitleBackImage = FindViewById<ImageView>(Resource.Id.ivSubtitle);
            subTitleText = FindViewById<TextView>(Resource.Id.tvSubtitle);
        }

        private void InitVariables()
        {
            // The back image is hidden but still keeps its space in the layout.
            subTitleBackImage.Visibility = ViewStates.Invisible;
            if (BoxName != null)
            {
                // Turns URL-encoded spaces back into spaces, so "Big%20Box" is shown as "Big Box".
                // Other encodings are left as they are.
                if (BoxName.Contains("%20"))
                {
                    BoxName = BoxName.Replace("%20", " ");
                }
                subTitleText.Text = BoxName;
            }

        }

        /// <summary>
        /// Bazaarvoice initialize
        /// </summary>
        /// <returns></returns>
        private async Task BazaarVoiceInitAsync()
        {
            bazaarvoice = FindViewById<WebView>(Resource.Id.RatingsWebView);
            bazaarvoice.Settings.JavaScriptEnabled = true;
            bazaarvoice.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            bazaarvoice.Settings.DomStorageEnabled = true;
            bazaarvoice.Settings.SetSupportMultipleWindows(true);
            bazaarvoice.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            bazaarvoice.Settings.SetEnableSmoothTransition(true);
            // SetAcceptThirdPartyCookies only exists from API level 21, so older devices skip this
            // step.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Android.Webkit.CookieManager.Instance.SetAcceptThirdPartyCookies(bazaarvoice, true);
            }
            bazaarvoice.Visibility = ViewStates.Visible;
            if (await Common.IsConnectedToInternet())
            {
                LoadBazaarVoiceData();
            }
            else
            {
                string msg = Common.GetStringResource(this, Resource.String.error_message_network);
                // The snackbar is indefinite, so it stays until the user acts. Retry calls this
                // method again, which reapplies the settings and checks connectivity again.
                Snackbar.Make(bazaarvoice, msg, Snackbar.LengthIndefinite)
                   .SetAction(Common.GetStringResource(this, Resource.String.label_retry), async (obj) =>
                   {
                       await BazaarVoiceInitAsync();
                   }).Show();
            }
        }


        /// <summary>
        /// Load bazaarvoice data product wise
        /// </summary>
        private void LoadBazaarVoiceData()
        {
            // BOX_ID is a placeholder that is replaced with the real product ID below. The
            // external script from Common.GetBazaarVoiceUrl must load before the inline $BV calls,
            // which render the reviews into the BVRRContainer div.
            string html = "<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n" +
                "                 <head>\r\n" +
                "                    <style>img{display: inline;height: 50px !important;max-width: 100%;}</style>\r\n" +
                "                    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />\r\n" +
                "                    <script type=\"text/javascript\" src=\""+Common.GetBazaarVoiceUrl(IxtaLialication.Current.CountryCode) + "\"/>"+
                "<script type=\"text/javascript\">\r\n" +
                "                        $BV.configure(\"global\", {submissionContainerUrl: \"https://uk.shop.example\"});\r\n" +
                "                    </script>\r\n" +
                "                </head>\r\n" +
                "                <div>\r\n" +
                "                <div id=\"BVRRContainer\"></div>\r\n" +
                "                    <script type=\"text/javascript\">\r\n" +
                "                        $BV.ui(\"rr\", \"show_reviews\", { productId: \"BOX_ID\"});\r\n" +
                "                    </script>\r\n" +
                "                </div>\r\n" +
                "                </html>";
            // UK and MX use the bare box ID, and every other country adds a prefix: country "AU"
            // with BoxId "123" gives "AU-123". A null BoxId gives "" for UK and MX and "AU-"
            // elsewhere, because string concatenation treats null as empty.
            var boxid = (IxtaLialication.Current.CountryCode == "UK" || IxtaLialication.Current.CountryCode == "MX") ? BoxId : IxtaLialication.Current.CountryCode + "-" + BoxId;
            html = html.Replace("BOX_ID", boxid ?? "");
            // Loading with a base URL gives the inline page that origin for resolving its
            // requests, instead of an empty origin.
            bazaarvoice.LoadDataWithBaseURL("https://uk.shop.example", html, "text/html", "utf-8", "");
            bazaarvoice.SetWebViewClient(new CustomWebViewClient(this));
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent intent)
        {
            // Only request code 1 is forwarded. The result goes to a new CustomWebViewClient
            // instance, not to the one attached to the WebView.
            if (requestCode == 1)
            {
                CustomWebViewClient customWebViewClient = new CustomWebViewClient(this);
                customWebViewClient.ReceiveActivityResult(requestCode, resultCode, intent);
            }
        }
        #endregion
    }
}
