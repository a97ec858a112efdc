/*
 * Runs the card payment inside an embedded WebView. SetupActivity asks the checkout helper for a
 * new order, stores its number and expiry in the shared checkout data, and posts a signed form
 * built by GetPaymentForm. BarclayWebViewClient then catches the redirect to the result URL,
 * writes the outcome into the same shared checkout data, and hands over to the result screen. Any
 * failure on the way ends in DisplayErrorText, and the retry button runs the whole setup again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;
using RalriLin.EntitiesV1.Checkout;

namespace IxtaLia.Activities.Checkout
{
    /// <summary>
    /// Card payment on the Barclays hosted payment page. The order is generated first, then the
    /// signed payment form is posted to the page the post-login settings name; the page sends the
    /// shopper back to the result URL with the outcome, and PaymentResultActivity processes the
    /// order from the stored status, reference and data.
    /// </summary>
    [Activity(Label = "", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait)]
    public class BarclayActivity : BaseActivity
    {
        private static String HMAC_SHA256_ALGORITHM = "HmacSHA256";

        WebView barclayWebView;
        LinearLayout errorLayout;
        Button btnRetry;
        ProgressDialog progressDialog;

        protected override int layoutResource => Resource.Layout.worldpay_payment;

        protected override string screenName => "Barclays Gateway";

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Registered on the checkout helper before any order is generated.
            IxtaLia.Helpers.Checkout.Checkout.objActivity = this;

            barclayWebView = FindViewById<WebView>(Resource.Id.worldpayWebview);
            errorLayout = FindViewById<LinearLayout>(Resource.Id.llError);
            btnRetry = FindViewById<Button>(Resource.Id.btnRetry);
            // Retry hides the error panel and repeats the full setup, so each attempt requests a
            // new order from the checkout helper.
            btnRetry.Click += async (sender, args) =>
            {
                errorLayout.Visibility = ViewStates.Gone;
                await SetupActivity();
            };

            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = true;
            progressDialog.SetMessage(GetResource(Resource.String.loading_msg));
            // Not cancelable, so the spinner can't be dismissed while the order is generated. It
            // closes on the first finished page load or in DisplayErrorText.
            progressDialog.SetCancelable(false);

            await SetupActivity();
        }

        async Task SetupActivity()
        {
            string errorSubtitle = "";
            try
            {
                progressDialog.Show();
                // Script is turned on and a fresh client is installed on every run; the client is
                // what catches the result URL.
                barclayWebView.Settings.JavaScriptEnabled = true;
                barclayWebView.SetWebViewClient(new BarclayWebViewClient(this));

                GenerateOrderData generateOrderData = await IxtaLia.Helpers.Checkout.Checkout.GenerateOrder();
                if (generateOrderData == null)
                {
                    // A null order resets the stored order number to 0 and shows the generic error
                    // instead of posting a form.
                    IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber = 0;
                    errorSubtitle = GetResource(Resource.String.unknown_error);
                }
                else
                {
                    IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber = generateOrderData.WebOrderNumber;
                    IxtaLialication.Current.CheckoutData.WeSellData.WebOrderExpiry = generateOrderData.WebOrderExpiry;
                    barclayWebView.Visibility = ViewStates.Visible;
                    // The form is sent as UTF-8 bytes in the POST body. Any exception raised while
                    // building it lands in the catches below, just as a network failure would.
                    barclayWebView.PostUrl(IxtaLialication.Current.AppSettings.BarclaysMerchantReturnUrl, Encoding.UTF8.GetBytes(GetPaymentForm(generateOrderData.WebOrderNumber)));
                }
            }
            catch (TimeoutException ex)
            {
                Common.TrackError(ex);
                errorSubtitle = GetResource(Resource.String.error_connection_timed_out);
            }
            catch (WebException ex)
            {
                Common.TrackError(ex);
                // A web failure shows the general error when a connection is present and the
                // no-connection text otherwise.
                errorSubtitle = await Common.IsConnectedToInternet() ? GetResource(Resource.String.error_subtitle) : GetResource(Resource.String.error_no_connection);
            }
            catch (ApplicationException ex)
            {
                Common.TrackError(ex);
                // Application exceptions are shown with their own message.
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorSubtitle = GetResource(Resource.String.unknown_error);
            }

            // An empty subtitle means the form was posted; anything else replaces the WebView with
            // the error panel.
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                DisplayErrorText(errorSubtitle);
            }
        }

        /// <summary>
        /// The form fields, signed with the shared secret from the post-login settings: the HMAC is
        /// taken over the field names sorted by name and then their values, all joined by ':'
        /// with '\' and ':' escaped. A partial payment pays only the balance left after vouchers.
        /// </summary>
        string GetPaymentForm(int webOrderNumber)
        {
            var checkoutData = IxtaLialication.Current.CheckoutData;
            var appSettings = IxtaLialication.Current.AppSettings;
            // Example: 19.99 left after vouchers becomes paymentAmount "1999". Math.Round on a
            // decimal rounds halves to even, so 12.345 gives 1234.5 and then 1234.
            decimal amount = checkoutData.WeSellData.PartialPaymentMethod != null ? checkoutData.WeSellData.BalanceAmount : checkoutData.Basket.TotalSellCost;

            // Ordinal comparison keeps the keys in a fixed order that doesn't depend on the device
            // culture. The billing keys come first, then currencyCode, merchantAccount,
            // merchantReference, paymentAmount, resURL, sessionValidity, shopperLocale and
            // skinCode. sessionValidity is one hour from now in UTC, written with a literal Z.
            var fields = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "merchantReference", webOrderNumber.ToString(CultureInfo.InvariantCulture) },
                { "paymentAmount", ((long)Math.Round(amount * 100)).ToString(CultureInfo.InvariantCulture) },
                { "currencyCode", appSettings.BarclaysCurrencyCode },
                { "skinCode", checkoutData.WeSellData.BarclaysSkinCode },
                { "merchantAccount", appSettings.BarclaysMerchantAccount },
                { "shopperLocale", appSettings.BarclaysShopperLocale },
                { "sessionValidity", DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) },
                { "resURL", appSettings.BarclaysResultUrl }
            };
            // With address verification on, the card's billing address is the checkout address.
            if (appSettings.isBarclaysAvsEnabled && checkoutData.Address != null)
            {
                fields.Add("billingAddress.street", checkoutData.Address.AddressLine1);
                fields.Add("billingAddress.houseNumberOrName", checkoutData.Address.AddressLine2);
                fields.Add("billingAddress.city", checkoutData.Address.Town);
                fields.Add("billingAddress.stateOrProvince", checkoutData.Address.County);
                fields.Add("billingAddress.postalCode", checkoutData.Address.Postcode);
                fields.Add("billingAddress.country", checkoutData.Address.Country);
            }

            // All names come first, then all values in the same order. Backslashes are doubled
            // before colons are escaped, so the backslash added for a colon is not doubled again:
            // a:b\c becomes a\:b\\c. Null values are signed as empty strings.
            string signData = string.Join(":", fields.Keys.Concat(fields.Values).Select(value => (value ?? "").Replace("\\", "\\\\").Replace(":", "\\:")));
            // The key is hex text. An odd length or a non-hex character throws here, which fails
            // the whole setup with the generic error.
            byte[] hmacKey = Convert.FromHexString(appSettings.BarclaysHmacKey);
            // The signature is added after signData is built, so merchantSig itself is never part
            // of what is signed.
            fields.Add("merchantSig", Common.CalculateHMAC(signData, hmacKey, HMAC_SHA256_ALGORITHM));

            // Every value, the signature included, is URL-encoded and a null becomes empty; the
            // keys are written as they are.
            return string.Join("&", fields.Select(field => field.Key + "=" + HttpUtility.UrlEncode(field.Value ?? "")));
        }

        void DisplayErrorText(string errorSubtitle)
        {
            // Dismisses only while the activity is alive and the dialog is up, so this may run
            // after the page has already closed the spinner, or while the activity is finishing.
            if (!IsFinishing && progressDialog.IsShowing)
                progressDialog.Dismiss();

            FindViewById<TextView>(Resource.Id.error_description).SetText(errorSubtitle, TextView.BufferType.Normal);
            barclayWebView.Visibility = ViewStates.Gone;
            errorLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Watches for the result URL. Its query ("authResult", "pspReference", ...) is kept as the
        /// order's Barclays data; a cancelled payment goes back to the review screen.
        /// </summary>
        class BarclayWebViewClient : WebViewClient
        {
            readonly BarclayActivity activity;

            public BarclayWebViewClient(BarclayActivity activity)
            {
                this.activity = activity;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                var resultUrl = IxtaLialication.Current.AppSettings.BarclaysResultUrl;
                // Any other URL returns false and the WebView loads it itself. With no result URL
                // configured, nothing is ever intercepted.
                if (string.IsNullOrEmpty(resultUrl) || !url.StartsWith(resultUrl, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                var weSellData = IxtaLialication.Current.CheckoutData.WeSellData;
                // The raw query is stored base64-encoded and pspReference is copied before the
                // result is read, so both are overwritten even when the payment was cancelled.
                var query = new Uri(url).Query.TrimStart('?');
                var queryDictionary = HttpUtility.ParseQueryString(query);
                weSellData.BarclaysData = Common.ConvertToBase64String(query);
                weSellData.PspReference = queryDictionary.Get("pspReference");

                // authResult is compared upper-cased, so "Authorised" matches. A missing or
                // unknown value is recorded as Error and still opens the result screen.
                switch ((queryDictionary.Get("authResult") ?? "").ToUpper())
                {
                    case "AUTHORISED":
                        weSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Completed;
                        break;
                    case "PENDING":
                        weSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Pending;
                        break;
                    case "REFUSED":
                        weSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Refused;
                        break;
                    case "CANCELLED":
                        // Finishes without setting any status and without starting the result
                        // screen.
                        activity.Finish();
                        return true;
                    default:
                        weSellData.ThirdPartyPaymentStatus = ThirdPartyPaymentStatus.Error;
                        break;
                }
                activity.StartActivity(typeof(PaymentResultActivity));
                activity.Finish();
                return true;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Closes the spinner after the first page finishes loading; later pages find it
                // already closed.
                if (!activity.IsFinishing && activity.progressDialog.IsShowing)
                    activity.progressDialog.Dismiss();
            }

            public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
            {
                // A load error shows the WebView's own description text in the error panel.
                activity.DisplayErrorText(description);
            }
        }
    }
}
