/*
 * Hosts a WebView that takes the user to PayPal to pay for the current checkout basket. OnCreate
 * finds the views, builds the error layout, configures the WebView and its PaypalWebViewClient,
 * and then asks the server for a PayPal checkout URL. That URL is stored in
 * IxtaLialication.Current.objPayPalToken, so the refresh button can reuse it instead of asking
 * again. With the V2 API setting on, the URL is loaded directly; otherwise a self-submitting HTML
 * form built from the URL is loaded. Failures are shown through the error layout, whose button
 * either retries or, when labelled OK, leaves the screen.
 */
using System;
using System.Collections.Specialized;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;
using RalriLin.Entities;
using System.Net;
using System.Timers;
using Android.Views;
using RalriLin.EntitiesV1;
using System.Threading.Tasks;
using System.Net.Http;
using Square.Picasso;
using RalriLin.Entities.Response.Cart;
using IxtaLia.Activities.OrderTracking;
using System.Linq;
using IxtaLia.Helpers.Models;
using Android.Graphics;

namespace IxtaLia.Activities.Checkout
{
    /// <summary>
    /// SingleTop stops a second launch from stacking another copy of this activity while it is
    /// already on top.
    /// </summary>
    [Activity (Label = "", ScreenOrientation = ScreenOrientation.Portrait, 
		LaunchMode = LaunchMode.SingleTop)]
    public class PaypalCheckoutActivity : BaseActivity
    {
        protected override int layoutResource
        {
            get { return Resource.Layout.paypal_checkout_activity; }
        }

        protected override string screenName
        {
            get
            {
                return "Paypal Gateway";
            }
        }

        LinearLayout actualLinearLayout;
        WebView paypalWebView;
        string jsonBasket;
        BasketData intentBasket;
        string paypalForm;
        private ErrorLayout errorLayout;
        private LinearLayout errorLinearLayout;
        private TextView errorTitleTextView;
        private TextView errorSubTitleTextView;
        private Button errorRefreshBtn;

        private PaypalWebViewClient paypalWebViewClient;

        /// <summary>
        /// FindControls must run first because SetupActivity and the error handlers use the views
        /// it finds. The token request runs last, once the WebView client is attached.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();

            SetupActivity();

            await GeneratePaypalToken();
        }


        /// <summary>
        /// The refresh handler is attached here and detached in OnPause, so it is subscribed at
        /// most once while the activity is visible.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click += OnRefreshButtonClick;
            }

            paypalWebView.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (errorRefreshBtn != null)
            {
                errorRefreshBtn.Click -= OnRefreshButtonClick;
            }

            paypalWebView.OnPause();
        }

        /// <summary>
        /// Destroys the WebView and drops the references so the page and its client go away with
        /// the activity.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            paypalWebView.Destroy();
            paypalWebView = null;
            paypalWebViewClient = null;
        }

        private void FindControls()
        {
            actualLinearLayout = FindViewById<LinearLayout>(Resource.Id.containerLayout);
            paypalWebView = FindViewById<WebView>(Resource.Id.paypalWebView);
            errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.errorLayout);
            errorTitleTextView = FindViewById<TextView>(Resource.Id.errorTitleTextView);
            errorSubTitleTextView = FindViewById<TextView>(Resource.Id.errorSubTitleTextView);
            errorRefreshBtn = FindViewById<Button>(Resource.Id.errorRefreshBtn);
        }

        private void InitVariables()
        {
            errorLayout = new ErrorLayout();
        }

        private void SetupActivity()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                errorRefreshBtn.Background.SetColorFilter(Color.ParseColor("#63A0FC"), PorterDuff.Mode.SrcIn);

            }

            // Giving these views to the ErrorLayout lets this activity and the WebView client
            // report errors through the same object.
            errorLayout.MainErrorLayout = errorLinearLayout;
            errorLayout.ErrorTitle = errorTitleTextView;
            errorLayout.ErrorSubTitle = errorSubTitleTextView;

            // JavaScript is required by the form built in PopulatePaypalForm, which submits itself
            // when the document is ready.
            paypalWebView.Settings.JavaScriptEnabled = true;
            paypalWebView.Settings.JavaScriptCanOpenWindowsAutomatically = true;

            // Enable local Storage
            paypalWebView.Settings.DomStorageEnabled = true;

            paypalWebView.SetWebChromeClient(new WebChromeClient());

            // SetAcceptThirdPartyCookies exists only from Lollipop onward, hence the version
            // check.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                CookieManager.Instance.SetAcceptThirdPartyCookies(paypalWebView, true);
            }

            // The client receives the basket as it is in checkout data at this moment, and no
            // progress dialog.
            paypalWebView.SetWebViewClient(new PaypalWebViewClient(this, null, IxtaLialication.Current.CheckoutData.Basket, errorLayout));
        }

        /// <summary>
        /// The button is labelled OK only after an ApplicationException, so in that state a press
        /// goes back instead of retrying.
        /// </summary>
        public async void OnRefreshButtonClick(object sender, EventArgs e)
        {
            if (errorRefreshBtn.Text == "OK")
            {
                OnBackPressed();
                return;
            }

            paypalWebView.LoadUrl("about:blank");
            errorLinearLayout.Visibility = ViewStates.Gone;

            // A checkout URL stored by an earlier successful request is reused; the server is
            // asked again only when none is stored.
            if (string.IsNullOrEmpty(IxtaLialication.Current.objPayPalToken))
            {
                await GeneratePaypalToken();
            }
            else
            {
                PopulatePaypalForm(IxtaLialication.Current.objPayPalToken);
                actualLinearLayout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Builds the token request from checkout data, sends it and loads the returned URL. On
        /// failure it chooses an error title and subtitle, and it shows them only if a subtitle was
        /// set.
        /// </summary>
        private async Task GeneratePaypalToken()
        {
            string errorTitle = "";
            string errorSubtitle = "";

            try
            {
                GeneratePaypalTokenParams generatePaypToken;
                // A chosen click-and-collect store adds its StoreId; apart from that, both
                // branches build the same request.
                if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails != null && IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null)
                {
                    // ShippingDiscount is the sum of the WeSell voucher values when a partial
                    // payment method is set, else 0; for example, vouchers of 5 and 10 give 15.
                    // PaypalWebViewClient watches for the return and cancel URLs in later
                    // navigations.
                    generatePaypToken = new GeneratePaypalTokenParams
                    {
                        CartId = IxtaLialication.Current.CheckoutData.UserId,
                        CustomerId = IxtaLialication.Current.CheckoutData.UserId,
                        PlatformId = IxtaLialication.Current.PlatformId,
                        TotalCartValue = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost,
                        StoreId = IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId,
                        ClientIpAddress = Common.GetLocalIPAddress(),
                        PaymentId = (int)PaymentMethodType.PayPal,
                        PaypalData = new PaypalTokenData
                        {
                            ShippingDiscount = IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod != null ? IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue) : 0,
                            ReturnUrl = "http://cexandroidecomappreturnurl.com",
                            CancelUrl = "http://cexandroidecomappcancelurl.com"
                        }
                    };
                }
                else
                {
                    generatePaypToken = new GeneratePaypalTokenParams
                    {
                        CartId = IxtaLialication.Current.CheckoutData.UserId,
                        CustomerId = IxtaLialication.Current.CheckoutData.UserId,
                        PlatformId = IxtaLialication.Current.PlatformId,
                        TotalCartValue = IxtaLialication.Current.CheckoutData.Basket.TotalSellCost,
                        ClientIpAddress = Common.GetLocalIPAddress(),
                        PaymentId = (int)PaymentMethodType.PayPal,
                        PaypalData = new PaypalTokenData
                        {
                            ShippingDiscount = IxtaLialication.Current.CheckoutData.WeSellData.PartialPaymentMethod != null ? IxtaLialication.Current.CheckoutData.WeSellData.Vouchers.Sum(arg => arg.VoucherValue) : 0,
                            ReturnUrl = "http://cexandroidecomappreturnurl.com",
                            CancelUrl = "http://cexandroidecomappcancelurl.com"
                        }
                    };
                }

                // The result is stored even when it is empty, so after a failed request the
                // refresh button asks the server again.
                var objToken = await UserSession.PerformTask("GeneratePaypalToken", generatePaypToken, this);
                IxtaLialication.Current.objPayPalToken = objToken;

                if (!string.IsNullOrEmpty(objToken))
                {
                    PopulatePaypalForm(objToken);
                    actualLinearLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.error_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.existing_error_body);
                }
            }
            catch (System.TimeoutException tiex)
            {
                Common.TrackError(tiex);
                errorTitle = Common.GetStringResource(this, Resource.String.error_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.existing_error_message);
                errorRefreshBtn.Text = "Retry";
            }
            catch (WebException wex)
            {
                // Connection failures check connectivity first. Offline, the subtitle asks the
                // user to connect; online, a generic title and a PayPal connection message are
                // used instead.
                errorTitle = Common.GetStringResource(this, Resource.String.Paypal_error);
                errorRefreshBtn.Text = "Retry";

                if (!await Common.IsConnectedToInternet())
                {
                    errorSubtitle = Common.GetStringResource(this, Resource.String.error_connect_to_internet);
                }
                else
                {
                    errorTitle = Common.GetStringResource(this, Resource.String.error_title);
                    errorSubtitle = Common.GetStringResource(this, Resource.String.Unable_to_connect_to_PayPal);
                }
            }
            catch (ApplicationException apex)
            {
                Common.TrackError(apex);
                // The exception's own message is shown to the user, and the button becomes OK so a
                // press leaves the screen.
                errorTitle = Common.GetStringResource(this, Resource.String.oops_there_is_an_issue);
                errorSubtitle = apex.Message;
                errorRefreshBtn.Text = "OK";
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                errorTitle = Common.GetStringResource(this, Resource.String.error_title);
                errorSubtitle = Common.GetStringResource(this, Resource.String.existing_error_body);
                errorRefreshBtn.Text = "Retry";
            }

            // On success the subtitle stays empty, so no error state is shown.
            if (!string.IsNullOrEmpty(errorSubtitle))
            {
                RunOnUiThread(() => Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle));
            }
        }

        private void PopulatePaypalForm(string paypalCheckoutUrl)
        {
            string token = "";
            string cmd = "";
            string newPaypalUrl = "";

            newPaypalUrl = paypalCheckoutUrl.Substring(0, paypalCheckoutUrl.IndexOf("?", StringComparison.InvariantCulture));
            Uri paypalUri = new Uri(paypalCheckoutUrl);
            NameValueCollection paypalParametersCollection = System.Web.HttpUtility.ParseQueryString(paypalUri.Query);

            cmd = paypalParametersCollection.Get("cmd");
            token = paypalParametersCollection.Get("token");

            string redirectMessage = Common.GetStringResource(this, Resource.String.redirecting_to_paypal);

            // With the V2 setting on, the WebView navigates straight to the checkout URL and the
            // method returns before any form is built.
            if (IxtaLialication.Current.AppSettings.IsPaypalV2ApiEnabled)
            {
                cmd = "_express-checkout";
                string Form1_4 = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + paypalForm;
                paypalWebView.LoadUrl(paypalCheckoutUrl);
                paypalWebView.Visibility = ViewStates.Visible;
                return;
            }
			else if (!string.IsNullOrEmpty(cmd) && !string.IsNullOrEmpty(newPaypalUrl))
			{
				// jQuery submits the form when the page is ready, so the user sees only the loader
				// while the browser posts cmd and token to the action URL.
				paypalForm = "<!DOCTYPE html>\r\n" +
							"\t\t\t\t\t<html>\r\n" +
							"\t\t\t\t\t<head>\r\n" +
							"\t\t\t\t\t<script src=\"https://ajax.googleapis.com/ajax/libs/jquery/1.12.4/jquery.min.js\"></script>\r\n" +
							"\t\t\t\t\t<script>\r\n" +
							"\t\t\t\t\t$(document).ready(function(){\r\n" +
							"                        $(\"form\").submit();    \t\t\t\t\t\r\n" +
							"\t\t\t\t\t});\r\n" +
							"\t\t\t\t\t</script>\r\n" +
							"\t\t\t\t\t</head>\r\n" +
							"\t\t\t\t\t<body>\r\n" +
							"\t\t\t\t\t<center> \r\n" +
							"\t\t\t\t\t<form action=\"" + newPaypalUrl + "\"" +
							"method=\"post\" id=\"paymentform\" /><input type=\"hidden\" name=\"cmd\" value=\"" + cmd + "\"/>" +
							"<input type =\"hidden\" name=\"token\" value=\"" + token +
							"\"/></form>\t" + "             \r\n" +
							"                                          \t\t                      \r\n" +
							"                        <div class=\"loader\"></div>\r\n" +
							"\t\t\t\t\t\t<a id=\"paypalClick\" href=\"javascript:void(0)\">\r\n" +
							"\t\t\t\t\t\t\t<img src=\"https://www.paypalobjects.com/webstatic/en_US/i/btn/png/gold-rect-paypalcheckout-60px.png\" style=\"display: none;\" alt=\"PayPal Checkout\"  alt=\"Paypal button\" width=\"250px\" height=\"50px\"/>\r\n" +
							"\t\t\t\t\t\t</a>\r\n" +
							"\t\t\t\t\t</div>\r\n" +
						    "                    </center>\r\n" +
							"\t\t\t\t\t</body>\r\n" +
							"\t\t\t\t\t</html>";
			}
			else
			{
				// When cmd or the action URL is missing, a static retry message is shown instead
				// of a form.
				paypalForm = "<!DOCTYPE html>\r\n" +
						 "\t\t\t\t\t<html>\r\n" +
						 "\t\t\t\t\t\t<body>\r\n" +
						 "\t\t\t\t\t\t\t<div align=\"center\">\r\n" +
						 "\t\t\t\t\t\t\t\tWhoops, Something went wrong...Please retry\r\n" +
						 "\t\t\t\t\t\t\t</div>\r\n" +
						 "\t\t\t\t\t\t</body>\r\n" +
						 "\t\t\t\t\t</html>";
			}

            string finalPaypalForm = "<link rel=\"stylesheet\" type=\"text/css\" href=\"style.css\" />" + paypalForm;
            paypalWebView.LoadDataWithBaseURL("file:///android_asset/", finalPaypalForm, "text/html", "utf-8", null);
            paypalWebView.Visibility = ViewStates.Visible;
        }
    }
}
