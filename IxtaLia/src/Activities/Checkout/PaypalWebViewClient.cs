/*
 * Watches the PayPal WebView's navigations for the return and cancel marker URLs set in the token
 * request. A return with the required query values saves the PayPal identifiers into the shared
 * WeSell checkout data, marks the third-party payment completed and starts PaymentResultActivity.
 * A cancel closes the hosting activity. On a load error the WebView is hidden and, after a short
 * wait, a message is shown that depends on whether the device is online.
 */
using Android.App;
using Android.Graphics;
using Android.Webkit;
using System;
using System.Collections.Specialized;
using Android.Widget;
using IxtaLia.Helpers.Models;
using IxtaLia.Helpers;
using RalriLin.Entities;
using System.Threading.Tasks;
using RalriLin.EntitiesV1;
using Android.Views;
using Android.Content.PM;
using IxtaLia.Activities.Checkout;
using System.Timers;
using System.Linq;

namespace IxtaLia.Activities.Checkout
{
    public class PaypalWebViewClient : WebViewClient
    {
        private readonly Activity activityInstance;
        private BasketData intentBasket;
        private readonly ErrorLayout errorLayout;

        public PaypalWebViewClient(Activity activityInstance, ProgressDialog progressBar, BasketData intentBasket, ErrorLayout errorLayout)
        {
            this.activityInstance = activityInstance;
            this.intentBasket = intentBasket;
            this.errorLayout = errorLayout;
        }

        /// <summary>
        /// The URL's query is parsed and then matched on substrings. Under the V2 setting a
        /// non-empty token is enough, and the token and PayerID are stored. Otherwise both
        /// paymentId and PayerID must be present; for example, '...?paymentId=P&amp;PayerID=Q'
        /// stores P and Q. A return URL lacking these values changes nothing. Returning false in
        /// every case lets the WebView load the URL itself.
        /// </summary>
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            Uri uri = new Uri(url);
            NameValueCollection parameters = System.Web.HttpUtility.ParseQueryString(uri.Query);

            if (url.Contains("cexandroidecomappreturnurl"))
            {
                string paymentId = parameters.Get("paymentId");
				string payerId = parameters.Get("PayerID");
                string token = parameters.Get("token");

                if (IxtaLialication.Current.AppSettings.IsPaypalV2ApiEnabled && !string.IsNullOrEmpty(token))
                {
                    IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo = new PaypalInfo()
                    {
                        PaypalToken = parameters.Get("token"),
                        PayerId = parameters.Get("PayerID")
                    };

                    IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus =
                        ThirdPartyPaymentStatus.Completed;
                    activityInstance.StartActivity(typeof(PaymentResultActivity));
                }
                else if (!string.IsNullOrEmpty(paymentId) && !string.IsNullOrEmpty(payerId))
                {
                    IxtaLialication.Current.CheckoutData.WeSellData.PaypalInfo = new PaypalInfo()
                    {
                        PaymentId = parameters.Get("paymentId"),
                        PayerId = parameters.Get("PayerID")
                    };

                    IxtaLialication.Current.CheckoutData.WeSellData.ThirdPartyPaymentStatus =
                        ThirdPartyPaymentStatus.Completed;
                    activityInstance.StartActivity(typeof(PaymentResultActivity));
                }
                
            }
            else if (url.Contains("cexandroidecomappcancelurl"))
            {
                // A cancel leaves the stored payment status as it is and only closes the checkout
                // screen.
                activityInstance.Finish();
            }

            return false;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
        }

        /// <summary>
        /// The default title and subtitle assume there is no connection. After 500 ms, if the
        /// device is online, they switch to a generic error before the error state is shown.
        /// </summary>
        public override async void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
            base.OnReceivedError(view, errorCode, description, failingUrl);
            // Hides the failed page so that only the error layout can be seen.
            view.Visibility = ViewStates.Invisible;

            string errorTitle = Common.GetStringResource(activityInstance, Resource.String.Paypal_error);
            string errorSubtitle = Common.GetStringResource(activityInstance, Resource.String.error_connect_to_internet);

            await Task.Delay(500);
            if (await Common.IsConnectedToInternet())
            {
                errorTitle = "Error";
                errorSubtitle = Common.GetStringResource(activityInstance, Resource.String.existing_error_body);
            }

            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
            }
        }
    }
}
