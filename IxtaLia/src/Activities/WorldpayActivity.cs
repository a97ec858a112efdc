/*
 * Hosts a hosted card-payment page in a WebView and turns the page's redirects into a checkout
 * result. OnCreate binds the views and runs SetupActivity, which shows a spinner, configures the
 * WebView, asks the Checkout helper for a new web order and loads its checkout URL, with return
 * URLs and locale added. The nested WebViewClient watches each navigated URL's query string,
 * records the outcome in the shared checkout data, then opens PaymentResultActivity or closes this
 * screen. Both classes share the one ProgressDialog and error layout, and any failure swaps the
 * WebView for the error panel, whose button retries setup or returns to the basket.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.Text;
using Android.Text.Method;
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1.Checkout;
using RalriLin.EntitiesV1;
using IxtaLia.Activities.Checkout;
using System.Linq;
using System.Threading.Tasks;

namespace IxtaLia.Activities
{
    /// <summary>
    /// SingleTask keeps one instance of this screen in its task, so relaunching it reuses the
    /// running payment page rather than stacking a second one.
    /// </summary>
    [Activity(Label = "", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait)]
    public class WorldpayActivity : BaseActivity
    {
        #region Private Properties

        private static String HMAC_SHA256_ALGORITHM = "HmacSHA256";
        private List<byte> hmacByteList;
        private string signData;
        string merchSig;
        string barclayForm;
        byte[] hmacKey;
        string webOrderExpiry;
        string sVal;
        /// <summary>
        /// Created lazily by ShowProgressBar and handed to the WebViewClient, so either class may
        /// dismiss the same spinner.
        /// </summary>
        ProgressDialog progressDialog;
        BarclayFormData barclayFormData;

        TextView tvErrorDescription;
        WebView worldPayWebView;
        LinearLayout errorLayout;
        Button btnRetry;
        string jsonAddress;
        Address address;
        string errorSubtitle;
        bool isAvsOn;
        /// <summary>
        /// Rebuilt on every SetupActivity run and cleared in OnDestroy along with the WebView.
        /// </summary>
        WorldpayWebViewClient worldPayWebViewClient;

        #endregion

        #region Protected Properties

        protected override int layoutResource => Resource.Layout.worldpay_payment;

        protected override string screenName => "Worldpay Gateway";

        #endregion

        #region Constructor

        public WorldpayActivity()
        {
        }
        #endregion
        #region Protected Methods
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Publishes this instance through a static field of the Checkout helper before any
            // setup runs, so helper code can reach the current screen.
            IxtaLia.Helpers.Checkout.Checkout.objActivity = this;
            FindControls();
            InitVariables();
            // The button's meaning follows its label: DisplayErrorText sets it to "RETRY" or "OK",
            // and the lower-cased compare below routes those to a fresh setup or to the basket.
            btnRetry.Click += async (sender, args) =>
            {
                if (btnRetry.Text.ToLower() == "retry")
                {
                    // The error panel is hidden before retrying; a new failure shows it again
                    // through DisplayErrorText.
                    errorLayout.Visibility = ViewStates.Gone;
                    await SetupActivity();
                }
                else
                {
                    Intent basketIntent = new Intent(Application.Context, typeof(BasketActivity));
                    // ClearTop drops any screens above an existing basket screen, including this
                    // one, so back does not return to the failed payment.
                    basketIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                    StartActivity(basketIntent);
                }
            };
            await SetupActivity();
        }
        private void InitVariables()
        {
        }
        protected override void OnPause()
        {
            base.OnPause();
            // Forwards the lifecycle to the WebView so page scripts and timers pause with the
            // activity and restart in OnResume.
            worldPayWebView.OnPause();
        }
        protected override void OnResume()
        {
            base.OnResume();
            worldPayWebView.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The WebView is destroyed after the base call and both references are nulled, so
            // callbacks arriving later find no view to touch.
            worldPayWebView.Destroy();
            worldPayWebView = null;
            worldPayWebViewClient = null;
        }
        #endregion

        #region Private Methods
        private void FindControls()
        {
            worldPayWebView = FindViewById<WebView>(Resource.Id.worldpayWebview);
            errorLayout = FindViewById<LinearLayout>(Resource.Id.llError);
            btnRetry = FindViewById<Button>(Resource.Id.btnRetry);
            tvErrorDescription = FindViewById<TextView>(Resource.Id.error_description);
        }

        /// <summary>
        /// Builds the non-cancelable spinner only once and reuses it; Show is posted to the UI
        /// thread because SetupActivity can resume after an await.
        /// </summary>
        private void ShowProgressBar()
        {
            if (progressDialog == null)
            {
                progressDialog = new ProgressDialog(this);
                progressDialog.Indeterminate = true;
                progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.loading_msg));
                progressDialog.SetCancelable(false);
            }

            RunOnUiThread(() => { progressDialog.Show(); });

        }
        /// <summary>
        /// Runs on first create and on each retry. ShowProgressBar must come before the client is
        /// built, since the client keeps the dialog reference it is given; built earlier, it would
        /// hold null on the first run.
        /// </summary>
        public async Task SetupActivity()
        {
            errorSubtitle = "";
            try
            {
                ShowProgressBar();

                // Script, popup windows and DOM storage are turned on so the hosted payment page
                // and the pages it redirects to can run.
                worldPayWebView.Settings.JavaScriptEnabled = true;
                worldPayWebView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                worldPayWebView.Settings.DomStorageEnabled = true;
                worldPayWebView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);

                // Third-party cookie control exists only from API 21 on; older devices keep the
                // WebView default.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    CookieManager.Instance.SetAcceptThirdPartyCookies(worldPayWebView, true);
                }

                worldPayWebViewClient = new WorldpayWebViewClient(this, progressDialog, errorLayout);
                worldPayWebView.SetWebViewClient(worldPayWebViewClient);

                // A null order still reaches ShowWorldPayPaymentPage, where reading its
                // worldpayInfo throws and the general catch shows the unknown-error message.
                GenerateOrderData generateOrderData = await IxtaLia.Helpers.Checkout.Checkout.GenerateOrder();
                if (generateOrderData != null)
                {
                    IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber = generateOrderData.WebOrderNumber;
                    IxtaLialication.Current.CheckoutData.WeSellData.WebOrderExpiry = generateOrderData.WebOrderExpiry;
                }
                else
                {
                    // Zero marks the shared checkout data as having no web order.
                    IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber = 0;
                }
                ShowWorldPayPaymentPage(generateOrderData);
            }
            catch (TimeoutException exp)
            {
                Common.TrackError(exp);
                errorSubtitle = Common.GetStringResource(this, Resource.String.error_connection_timed_out);
                // Show general error screen.
                await Task.Delay(500);
                DisplayErrorText(errorSubtitle);

            }
            catch (WebException ex)
            {
                // Show general error screen.
                Common.TrackError(ex);
                await Task.Delay(500);
                // Separates a reachable-but-failing server from no network; CheckNetworkConnection
                // also dismisses the spinner when offline.
                if (await CheckNetworkConnection())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.error_subtitle);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.error_no_connection);
                }
                DisplayErrorText(errorSubtitle);

            }
            catch (ApplicationException e)
            {
                Common.TrackError(e);
                // ApplicationException messages are shown to the user as they stand; an empty
                // message shows nothing, leaving the spinner up.
                errorSubtitle = e.Message;

                // Display error and give option to user to retry or cancel 
                if (!string.IsNullOrEmpty(errorSubtitle))
                {
                    DisplayErrorText(errorSubtitle);
                }
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = Common.GetStringResource(this, Resource.String.unknown_error);

                // Show general error screen.
                DisplayErrorText(errorSubtitle);
            }
        }

        /// <summary>
        /// Shows the error panel in place of the WebView. The heading changes only for the
        /// no-connection and general error subtitles, matched by their resource text, and keeps the
        /// layout's text otherwise.
        /// </summary>
        private void DisplayErrorText(string errorSubtitle, bool displayOkButton = false)
        {
            // The variable holds the message text that gets a tappable span, not a URL.
            string webSiteUrl = "Sorry, something went wrong. Please try again. Contact us if the problem persists.";
            string errorMessage = "";
            // Close the progress loader on error.
            if (!this.IsFinishing && progressDialog != null && progressDialog.IsShowing)
                progressDialog.Dismiss();

            TextView errorTextView = FindViewById<TextView>(Resource.Id.error_description);
            TextView errorHeadingView = FindViewById<TextView>(Resource.Id.errorHeading);
            if (errorSubtitle != null)
                errorMessage = errorSubtitle;

            if (Common.GetStringResource(this, Resource.String.error_no_connection).Equals(errorSubtitle))
            {
                errorHeadingView.SetText(Common.GetStringResource(this, Resource.String.connection_no_internet_header), TextView.BufferType.Normal);
            }
            if (Common.GetStringResource(this, Resource.String.error_subtitle).Equals(errorSubtitle))
            {
                errorHeadingView.SetText(Common.GetStringResource(this, Resource.String.connection_time_out), TextView.BufferType.Normal);
            }
            if (errorMessage == webSiteUrl)
            {
                var spannableString = new SpannableString(errorMessage);
                // Characters 47 up to 57 of this message are "Contact us": "Sorry, something went
                // wrong. " covers 0–28, "Please try again. " covers 29–46, and the ten characters
                // from 47 end just before 57, which is the space after "us".
                var clickableSpan = new Checkout.AddVoucherClickableSpan(this);
                spannableString.SetSpan(clickableSpan, 47, 57, SpanTypes.ExclusiveExclusive);
                errorTextView.SetText(spannableString, TextView.BufferType.Normal);
                // LinkMovementMethod is needed for the span to receive taps; the transparent
                // highlight hides the press colour.
                errorTextView.MovementMethod = LinkMovementMethod.Instance;
                errorTextView.SetHighlightColor(Android.Graphics.Color.Transparent);
            }
            else
            {
                errorTextView.SetText(errorMessage, TextView.BufferType.Normal);
            }

            var btnRetry = FindViewById<Button>(Resource.Id.btnRetry);

            // "RETRY" is the label for every caller that does not pass true, including those where
            // btnRetry is null.
            if (displayOkButton && btnRetry != null)
            {
                btnRetry.Text = "OK";
            }
            else
            {
                btnRetry.Text = "RETRY";
            }

            // The WebView is hidden so the error panel takes the screen.
            worldPayWebView.Visibility = ViewStates.Gone;
            errorLayout.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// For India the checkout URL from the order is loaded unchanged. Other countries add a
        /// country code, language and four percent-encoded return addresses built from the
        /// lower-case country code and baseDomainUrl.
        /// </summary>
        private void ShowWorldPayPaymentPage(GenerateOrderData generateOrderData)
        {
            string baseDomainUrl = ".shopfront.example";
            string weSellPaymentUrl;

            if (IxtaLialication.Current.CountryCode != null && IxtaLialication.Current.CountryCode.Equals("IN", StringComparison.InvariantCultureIgnoreCase))
            {
                weSellPaymentUrl = generateOrderData.worldpayInfo.checkoutUrl;
            }
            else
            {
                // The scheme and slashes are written already percent-encoded so each return
                // address travels as a single query value; the paymentState values here are what
                // ShouldOverrideUrlLoading later reads back.
                string successUrl = "https%3A%2F%2F" + IxtaLialication.Current.CountryCode.ToLower() + baseDomainUrl + "%2Fbuy%2Fprocess";
                string failureUrl = "https%3A%2F%2F" + IxtaLialication.Current.CountryCode.ToLower() + baseDomainUrl + "%2Fbuy?paymentState=failure";
                string pendingUrl = "https%3A%2F%2F" + IxtaLialication.Current.CountryCode.ToLower() + baseDomainUrl + "%2Fbuy?paymentState=pending";
                string cancelUrl = "https%3A%2F%2F" + IxtaLialication.Current.CountryCode.ToLower() + baseDomainUrl + "%2Fbuy?paymentState=cancelled";

                // Parameters are appended with "&", so checkoutUrl must already carry a query
                // string.
                weSellPaymentUrl = generateOrderData.worldpayInfo.checkoutUrl +
                   "&country=" + GetCountryCode(IxtaLialication.Current.CountryCode) +
                   "&language=" + GetLanguage() +
                   "&successURL=" + successUrl +
                   "&failureURL=" + failureUrl +
                   "&pendingURL=" + pendingUrl +
                   "&cancelURL=" + cancelUrl;
            }
            worldPayWebView.LoadUrl(weSellPaymentUrl);
        }

        /// <summary>
        /// Matches the app's country code exactly, with case, and falls back to English for any
        /// code not listed, such as "FR".
        /// </summary>
        private string GetLanguage()
        {
            switch (IxtaLialication.Current.CountryCode)
            {
                case "UK":
                    return "en";
                case "IN":
                    return "en";
                case "AU":
                    return "en";
                case "IE":
                    return "en";
                case "ES":
                    return "es";
                case "IC":
                    return "es";
                case "MX":
                    return "es";
                case "NL":
                    return "nl";
                case "PT":
                    return "pt";
                case "PL":
                    return "pl";
                case "IT":
                    return "it";
                default:
                    return "en";
            }

        }
        /// <summary>
        /// Maps the app's own codes to the ones the payment page expects, e.g. "UK" becomes "GB"
        /// and "IC" becomes "ES"; "NL" is returned unchanged.
        /// </summary>
        private string GetCountryCode(string country)
        {
            if (country.Equals("UK"))
            {
                return "GB";
            }
            else if (country.Equals("IC"))
            {
                return "ES";
            }

            return country;
        }

        /// <summary>
        /// Besides answering, this closes the spinner when offline so the error panel shown next is
        /// not left behind a modal dialog.
        /// </summary>
        public async Task<bool> CheckNetworkConnection()
        {
            bool isConnected = await Common.IsConnectedToInternet();
            if (isConnected)
            {
                return true;
            }

            if (!this.IsFinishing && progressDialog != null)
                progressDialog.Dismiss();
            return false;
        }
        #endregion
        /// <summary>
        /// Reads each navigation's query string to learn the payment outcome and drives the spinner
        /// and error panel of the owning activity.
        /// </summary>
        public class WorldpayWebViewClient : WebViewClient
        {
            Activity activity;
            String paymentStatus;
            string status;
            bool isWebViewLoadFailure;
            ProgressDialog progressDialog;
            LinearLayout errorLayout;
            string paymentState;

            public WorldpayWebViewClient(Activity activity, ProgressDialog progDialog, LinearLayout objLinearLayout)
            {
                this.activity = activity;
                this.progressDialog = progDialog;
                this.errorLayout = objLinearLayout;
            }

            public override bool ShouldOverrideKeyEvent(WebView view, KeyEvent e)
            {
                return base.ShouldOverrideKeyEvent(view, e);
            }
            /// <summary>
            /// Decodes the target URL's query, saves it to the checkout data, and acts on the first
            /// key that names a final state. It always returns false, so the WebView still loads
            /// every URL itself.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                try
                {
                    Uri myUri = new Uri(url);
                    var queryDictionary = HttpUtility.ParseQueryString(myUri.Query);
                    List<string> keys = queryDictionary.AllKeys.ToList();
                    if (IxtaLialication.Current.CheckoutData != null && IxtaLialication.Current.CheckoutData.WeSellData != null)
                    {
                        IxtaLialication.Current.CheckoutData.WeSellData.WorldpayData = "";
                        // The raw query after "?" is stored Base64-encoded; with no "?", IndexOf
                        // gives -1, so the whole path and query are stored.
                        IxtaLialication.Current.CheckoutData.WeSellData.WorldpayData = Common.ConvertToBase64String(myUri.PathAndQuery.Substring(myUri.PathAndQuery.IndexOf("?") + 1));

                        // Finishing here does not stop the loop below, so a status key in the same
                        // URL can still set a result.
                        if (url.Contains("cancelled_by_shopper"))
                        {
                            this.activity.Finish();
                        }
                        // Keys are handled in query order, so a URL holding both paymentStatus and
                        // status acts on both, each possibly starting the result screen.
                        foreach (string key in keys)
                        {
                            switch (key)
                            {
                                case "paymentStatus":
                                    paymentStatus = queryDictionary.Get("paymentStatus");
                                    switch (paymentStatus)
                                    {
                                        // Each final outcome is written into
                                        // ThirdPartyPaymentStatus before PaymentResultActivity
                                        // starts, so that screen can read it from the shared
                                        // checkout data.
                                        case "AUTHORISED":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Completed;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            this.activity.Finish();
                                            break;
                                        case "REFUSED":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Refused;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            this.activity.Finish();
                                            break;
                                        // Cancellation leaves the status untouched and only closes
                                        // this screen, returning to whatever launched it.
                                        case "CANCELLED":
                                            this.activity.Finish();
                                            break;
                                        case "PENDING":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Pending;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            this.activity.Finish();
                                            break;
                                        case "ERROR":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Error;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            this.activity.Finish();
                                            break;
                                    }
                                    break;
                                case "status":
                                    status = queryDictionary.Get("status");
                                    switch (status)
                                    {
                                        // Under the status key an authorised payment opens the
                                        // result screen without finishing this one.
                                        case "AUTHORISED":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Completed;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            break;
                                        case "REFUSED":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Refused;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            this.activity.Finish();
                                            break;
                                        case "CANCELLED":
                                            this.activity.Finish();
                                            break;
                                        case "PENDING":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Pending;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            this.activity.Finish();
                                            break;
                                        // OPEN, EXPIRED, FAILURE and ERROR are all reported as the
                                        // single Error status.
                                        case "OPEN":
                                        case "EXPIRED":
                                        case "FAILURE":
                                        case "ERROR":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Error;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            this.activity.Finish();
                                            break;
                                    }
                                    break;

                                // A paymentMethod key means the hosted page has moved on to a
                                // method choice, so the spinner is removed to let the user
                                // interact.
                                case "paymentMethod":
                                    {
                                        if (progressDialog != null)
                                        {
                                            if (progressDialog.IsShowing)
                                            {
                                                progressDialog.Dismiss();
                                            }
                                        }
                                        break;
                                    }
                                case "paymentState":
                                    paymentState = queryDictionary.Get("paymentState");
                                    // Upper-casing lets the lower-case values from the return
                                    // addresses, e.g. "failure", match these cases.
                                    switch (paymentState.ToUpper())
                                    {
                                        case "FAILURE":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Error;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            this.activity.Finish();
                                            break;
                                        case "CANCELLED":
                                            this.activity.Finish();
                                            break;
                                        case "PENDING":
                                            IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Pending;
                                            this.activity.StartActivity(typeof(PaymentResultActivity));
                                            this.activity.Finish();
                                            break;
                                    }
                                    break;

                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                }
                // Returning false hands loading back to the WebView, including for URLs that just
                // finished the activity.
                return false;
            }

            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                // Once any load error has been seen the flag stays set, and later page finishes
                // only drop the spinner.
                if (isWebViewLoadFailure)
                {
                    if (!this.activity.IsFinishing && progressDialog != null)
                        progressDialog.Dismiss();
                    return;
                }

                // Page URLs containing "hpp" make the WebView visible and drop the spinner.
                if (url.Contains("hpp"))
                {
                    if (!this.activity.IsFinishing && progressDialog != null)
                        progressDialog.Dismiss();

                    view.Visibility = ViewStates.Visible;
                }

                try
                {
                    // For these redirect hosts and country/sub-payment pairs the spinner is
                    // dismissed on finish, since no "hpp" URL will do it.
                    if (url.Contains("go.przelewy24") ||
                       (IxtaLialication.Current.CountryCode == "NL" && IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId == 2) ||
                        url.Contains("BILLDESK", StringComparison.InvariantCultureIgnoreCase) ||
                       (IxtaLialication.Current.CountryCode == "IN" && IxtaLialication.Current.CheckoutData.WeSellData.SubpaymentId == 4))
                    {
                        if (progressDialog != null && progressDialog.IsShowing && !activity.IsFinishing)
                            progressDialog.Dismiss();

                    }
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                }
            }

            public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
            {
                base.OnReceivedHttpError(view, request, errorResponse);
                // HTTP error replies only set the flag; the error panel is shown only from
                // OnReceivedError.
                isWebViewLoadFailure = true;
            }


            public override async void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                isWebViewLoadFailure = true;
                // async void is required by the override signature, so exceptions from the awaited
                // call are not caught here.
                await DisplayErrorText(view, description);
            }

            /// <summary>
            /// The client's own error display: offline shows the no-internet heading and message,
            /// otherwise the WebView's description, and in both cases the error panel replaces the
            /// WebView.
            /// </summary>
            private async Task DisplayErrorText(WebView view, string description)
            {
                string errorMessage = "";

                // The cast holds because this client is only built by WorldpayActivity, passing
                // itself as the activity.
                WorldpayActivity worldPayActivity = (WorldpayActivity)activity;
                TextView errorHeadingView = activity.FindViewById<TextView>(Resource.Id.errorHeading);
                TextView errorTextView = activity.FindViewById<TextView>(Resource.Id.error_description);
                if (!await worldPayActivity.CheckNetworkConnection())
                {
                    errorHeadingView.SetText(Common.GetStringResource(activity, Resource.String.connection_no_internet_header), TextView.BufferType.Normal);
                    errorMessage = Common.GetStringResource(worldPayActivity, Resource.String.error_no_connection);
                }
                else
                {
                    errorMessage = description;
                }
                errorTextView.SetText(errorMessage, TextView.BufferType.Normal);
                view.Visibility = ViewStates.Gone;
                this.errorLayout.Visibility = ViewStates.Visible;
            }


        }

    }
}
