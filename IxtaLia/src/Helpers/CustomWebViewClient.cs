/*
 * Routes link taps inside an app WebView. Each URL is tested against fixed local, site-wide and
 * country-specific patterns, and the first match wins. A match either opens a native screen, hands
 * the URL to an external viewer, shows a review popup, or lets the WebView load it. Several
 * patterns are built from the application's current country code, so matching depends on that code
 * being set. Review links open a dialog holding a second WebView whose BVWebViewClient dismisses
 * it on its first navigation. That dialog's file chooser parks its callback in a static field,
 * which the hosting activity must complete by calling ReceiveActivityResult, while the shared
 * reviewpopupopen flag keeps a second popup from opening.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net.Http;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Activities.Content;
using IxtaLia.Activities.OrderTracking;
using RalriLin.Entities;
using GarvaNo;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Web;
namespace IxtaLia.Helpers
{
    public class CustomWebViewClient : WebViewClient
    {
        Activity currentActivity;
        /// <summary>
        /// Pending file-chooser callback from the review popup, held until ReceiveActivityResult
        /// delivers the picked file and clears it. Being static, it is shared by every instance, so
        /// a newer chooser request replaces an older pending one.
        /// </summary>
        private static IValueCallback valueCallBack;
        public CustomWebViewClient(Activity currentActivity)
        {
            this.currentActivity = currentActivity;
        }
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // Any URL containing the youtube.com host is loaded in place by the WebView.
            if (url.Contains("youtube.com"))
            {
                return false;
            }
            else if (url.Equals("file:///android_asset/myAccount"))
            {
                Intent intent = new Intent(currentActivity, typeof(MyAccountActivity));
                // The stored user data is decrypted before it is attached. If it was never stored,
                // MyAccountActivity receives an empty string.
                intent.PutExtra("UserData", PreferenceHelper.With(currentActivity).GetDecryptedString("userDataSerialized", ""));
                view.Context.StartActivity(intent);
            }
            else if (url.Equals("file:///android_asset/orderTracking"))
            {
                string orderStatusPublic = "Buy-from-JalteNor order received";
                Intent orderDetailsIntent = new Intent(Application.Context, typeof(WeSellOrderDetailsActivity));
                // The order number and user id come from the checkout data held on the application
                // object, so that data must be filled before this link is followed.
                orderDetailsIntent.PutExtra("WebOrderNumber", IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber);
                orderDetailsIntent.PutExtra("UserID", IxtaLialication.Current.CheckoutData.UserId);
                orderDetailsIntent.PutExtra("OrderType", Convert.ToInt32(EnumOrderType.WeSell));
                orderDetailsIntent.PutExtra("OrderStatusPublic", orderStatusPublic);
                view.Context.StartActivity(orderDetailsIntent);
            }
            else if (url.Equals("file:///android_asset/support") || url.Equals("file:///site/support") || url.Equals("file:///site/support/") || url.Equals("file:///support/buyHelp") || url.Equals("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/site/support") || url.Equals("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".lanrania.com/site/support") || url.Contains("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".lanrania.com/support") || url.Contains("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".support.lanrania.com/support/") || url.Contains("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".lanrania.com/site/support/") || url.Contains("https://lanrania.com/support") || url.Contains("https://lanrania.com/site/support"))
            {
                // The isFreshDeskSupportEnabled flag takes precedence over any country. Without
                // it, IC, ES, MX, NL and PL open an external support page in a viewer, and every
                // other country opens SupportMainActivity.
                if (IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
                {
                    view.Context.StartActivity(typeof(SupportFreshDeskActivity));
                }
                else if (IxtaLialication.Current.CountryCode.Equals("IC"))
                {
                    Android.Net.Uri uri1 = Android.Net.Uri.Parse("https://ic.lanrania.com/soporte");
                    Intent intent1 = new Intent(Intent.ActionView, uri1);
                    view.Context.StartActivity(intent1);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("ES"))
                {
                    Android.Net.Uri uriESP = Android.Net.Uri.Parse("https://es.lanrania.com/soporte");
                    Intent intentESP = new Intent(Intent.ActionView, uriESP);
                    view.Context.StartActivity(intentESP);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("MX"))
                {
                    Android.Net.Uri uriESP = Android.Net.Uri.Parse("https://mx.lanrania.com/soporte");
                    Intent intentESP = new Intent(Intent.ActionView, uriESP);
                    view.Context.StartActivity(intentESP);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("NL"))
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse("https://nl.lanrania.com/soporte");
                    Intent intentESP = new Intent(Intent.ActionView, uri);
                    view.Context.StartActivity(intentESP);
                }
                else if (IxtaLialication.Current.CountryCode.Equals("PL"))
                {
                    Android.Net.Uri uriPL = Android.Net.Uri.Parse("https://pl.lanrania.com/site/support");
                    Intent intentPL = new Intent(Intent.ActionView, uriPL);
                    view.Context.StartActivity(intentPL);
                }
                else
                {
                    Intent intent = new Intent(Application.Context, typeof(SupportMainActivity));
                    view.Context.StartActivity(intent);
                }
            }
            else if (url.Equals("file:///android_asset/availablestores") || url.Equals("file:///site/stores") || url.Equals("file:///site/store") || url.Contains("lanrania.com/site/store") || url.Contains("lanrania.com/stores"))
            {
                view.Context.StartActivity(typeof(AvailableStoresActivity));
            }
            else if (url.Equals("file:///android_asset/membershipreq") || url.Equals("file:///support/MembershipRequirements") || url.Equals("file:///support/membershipRequirements"))
            {
                // The default points at the country's mobile membership page. For ES and IC it is
                // replaced by a string resource with an empty URL, so the target activity must
                // handle either form.
                SupportData supportData = new SupportData()
                {
                    Title = "Membership Requirements",
                    URL = "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/support/MembershipRequirements"
                };
                if (IxtaLialication.Current.CountryCode == "ES" || IxtaLialication.Current.CountryCode == "IC")
                {
                    supportData = new SupportData()
                    {
                        Title = "Requisitos para hacerse Socio",
                        URL = "",
                        ResourceId = Resource.String.support_stores_questions_membership
                    };
                }

                // The support data travels as a JSON string extra and is deserialized by the
                // receiving activity.
                string output = JsonConvert.SerializeObject(supportData);
                Intent intent1 = new Intent(view.Context, typeof(SupportHelpStoresQuestionsActivity));
                intent1.PutExtra("SupportData", output);
                view.Context.StartActivity(intent1);
            }
            else if (url.Equals("file:///android_asset/terms") || url.Equals("file:///site/terms") || url.Equals("file:///support/storeterms") || url.Equals("file:///site/terms/"))
            {
                view.Context.StartActivity(typeof(TermsAndConditionsActivity));
            }
            else if (url.Equals("file:///android_asset/productgrading") || url.Equals("file:///support/productgrading") || url.Equals("file:///support/productgrading/"))
            {
                view.Context.StartActivity(typeof(ProductGradingActivity));
            }
            else if (url.Equals("file:////uk.lanrania.com") || url.Equals("file:///") || url.Equals("file:///android_asset/home") || url.Equals("file://uk.lanrania.com/") || url.Equals("http://lanrania.com/") || url.Equals("https://lanrania.com/") || url.Equals("http://www.lanrania.com/") || url.Equals("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.lanrania.com/") || url.Equals("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".lanrania.com/"))
            {
                // Bare root and home URLs, including the country's mobile and desktop roots, all
                // lead back to HomeActivity.
                view.Context.StartActivity(typeof(HomeActivity));
            }
            else if (url.Equals("file:///support/sellhelp"))
            {
                view.Context.StartActivity(typeof(SupportHelpSellingActivity));
            }
            else if (url.Equals("file:///support/storeHelp/"))
            {
                view.Context.StartActivity(typeof(SupportHelpRegardsStoresActivity));
            }
            else if (url.Contains("android_asset"))
            {
                // Any remaining android_asset URL is swallowed: returning true with no navigation.
                // This only works because it sits after the specific asset branches above.
                return true;
            }
            else if (url.Equals("file:///condiciones"))
            {
                view.Context.StartActivity(typeof(TermsAndConditionsActivity));
            }
            else if (url.Contains("bvaction=rr_submit_review"))
            {
                // A review-submission link opens the popup only when online and when no popup is
                // already showing. Offline, a toast is shown and nothing loads.
                if (Common.IsConnectedToInternetConnectiveManager())
                {
                    if (!IxtaLialication.Current.reviewpopupopen)
                    {
                        OpenReviewDialog(url);
                    }
                }
                else
                {
                    Common.ShowToast(currentActivity, Common.GetStringResource(currentActivity, Resource.String.generic_error_no_internet), ToastLength.Long);
                }
            }
            else if (url.Equals("file:///policy/cookies"))
            {
                Intent cookiePolicyIntent = new Intent(Intent.ActionView);

                // The cookie-policy host takes its country from the local database's metadata
                // rather than from the application object.
                var country = GarvaNo.App.Database.GetJalteNorMetaData("CountryCode");
                cookiePolicyIntent.SetData(Android.Net.Uri.Parse("https://" + country.Value + ".lanrania.com/policy/cookies"));
                view.Context.StartActivity(cookiePolicyIntent);
            }
            else if (url.Contains("bazaarvoicedataactivity"))
            {
                Intent bazaarVoiceIntent = new Intent(Application.Context, typeof(BazaarVoiceData));
                // The id and name are cut between fixed markers. Indices come from the lower-cased
                // URL, but the text is taken from the original, so case is kept. For example,
                // "x/id=12/name=Abc": "/id=" is at 1, so first=5; "/name=" is at 7, so
                // boxId=Substring(5,2)="12"; second=13, so boxName="Abc".
                var firstIndex = url.ToLower().IndexOf("/id=");
                var secondIndex = url.ToLower().IndexOf("/name=");
                var first = firstIndex + 4;
                var second = secondIndex + 6;
                var boxId = url.Substring(first, secondIndex - first);
                var boxName = url.Substring(second, url.Length - second);
                if (boxId != null)
                {
                    bazaarVoiceIntent.PutExtra("BoxId", boxId);
                    bazaarVoiceIntent.PutExtra("BoxName", boxName);
                    view.Context.StartActivity(bazaarVoiceIntent);
                }
            }
            else if (url.Contains("lanrania.com/product-detail?id") || url.Contains("lanrania.com/product-detail/?id"))
            {
                Intent intent = new Intent(Application.Context, typeof(ProductInfoActivity));
                // This is System.Uri, not Android.Net.Uri. Its Query includes the leading '?',
                // which HttpUtility.ParseQueryString accepts.
                Uri uri = new Uri(url);
                NameValueCollection queryParams = HttpUtility.ParseQueryString(uri.Query);
                string BoxId = queryParams.Get("id");
                Product boxInfo = new Product()
                {
                    BoxId = BoxId
                };
                string output = JsonConvert.SerializeObject(boxInfo);
                intent.PutExtra("BoxData", output);
                view.Context.StartActivity(intent);
            }
            else if (url.Contains("lanrania.com/search?stext") || url.Contains("lanrania.com/search/?stext") ||
                url.Contains("search?categoryIds") || url.Contains("search?categoryId") || url.Contains("search?superCatId"))
            {
                Intent intent = new Intent(Application.Context, typeof(ProductListActivity));
                Uri uri = new Uri(url);
                NameValueCollection queryParams = HttpUtility.ParseQueryString(uri.Query);
                string searchString = queryParams.Get("stext");
                // The plural "categoryIds" parameter is preferred over "categoryId" when both are
                // present.
                string categoryID = queryParams.Get("categoryIds") ?? queryParams.Get("categoryId");
                string isInStk = queryParams.Get("inStockOnline");
                string superCatId = queryParams.Get("superCatId");
                // A missing or non-numeric category id or stock flag becomes 0.
                int isInStock = ParseIntOrZero(isInStk);
                intent.PutExtra("SearchQuery", searchString);
                // For example, "categoryIds=abc" sends 0, the same as having no category.
                intent.PutExtra("CategoryID", ParseIntOrZero(categoryID));
                if (!string.IsNullOrEmpty(superCatId))
                {
                    // superCatId is attached only when present, and is converted with
                    // Convert.ToInt32 rather than ParseIntOrZero.
                    intent.PutExtra("superCatId", Convert.ToInt32(superCatId));
                }
                intent.PutExtra("isBlogClick", true);
                intent.PutExtra("isInStock", isInStock);
                // Reset before launching so the static previous results are not reused for this
                // search.
                ProductListActivity.previousSearchResultData = null;
                view.Context.StartActivity(intent);
            }
            else if (url.Contains("lanrania.com/site/blogDetails?article") || url.Contains("lanrania.com/site/blogDetails/?article"))
            {
                Uri uri = new Uri(url);
                NameValueCollection queryParams = HttpUtility.ParseQueryString(uri.Query);
                var blogId = queryParams.Get("article");
                Intent intent = new Intent(Application.Context, typeof(BlogDetailActivity));
                intent.PutExtra("blogId", blogId);
                // The current activity is finished before the blog page starts, so Back does not
                // return to this page.
                currentActivity.Finish();
                view.Context.StartActivity(intent);
            }
            else
            {

                // Unmatched URLs are offered to an external viewer. Any exception, such as no app
                // able to handle the URL, is swallowed, and the method still returns true, so the
                // WebView never loads the URL itself.
                try
                {
                    Intent launchBrowser = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                    currentActivity.StartActivity(launchBrowser);
                }
                catch (Exception ex)
                {

                }
            }
            return true;
        }

        private void OpenReviewDialog(string url)
        {
            WebView wvReviewDetail;
            AlertDialog BVReviewPopup;
            // The flag is set before any other work so a repeated review link cannot stack a
            // second popup. It is cleared by DismissEvent, by the Back key in BVWebViewClient, or
            // by this client's OnPageStarted.
            IxtaLialication.Current.reviewpopupopen = true;
            try
            {

                // Review URLs on the uat or dev host for the current country are rewritten to the
                // matching cwr.uat host; other hosts are left unchanged.
                if (url.Contains(IxtaLialication.Current.CountryCode.ToLower() + ".uat.lanrania.com"))
                {
                    url = url.Replace(IxtaLialication.Current.CountryCode.ToLower() + ".uat.lanrania.com", IxtaLialication.Current.CountryCode.ToLower() + ".cwr.uat.lanrania.com");
                }
                else if (url.Contains(IxtaLialication.Current.CountryCode.ToLower() + ".dev.lanrania.com"))
                {
                    url = url.Replace(IxtaLialication.Current.CountryCode.ToLower() + ".dev.lanrania.com", IxtaLialication.Current.CountryCode.ToLower() + ".cwr.uat.lanrania.com");
                }

                var inflater = currentActivity.LayoutInflater;

                View bv_view = inflater.Inflate(Resource.Layout.reviewdetailpopup, null);
                BVReviewPopup = new AlertDialog.Builder(currentActivity).Create();
                BVReviewPopup.SetView(bv_view);

                BVReviewPopup.SetCanceledOnTouchOutside(true);
                // Closing the dialog by any route, whether touching outside, cancelling or calling
                // Dismiss, clears the flag so the next review link can open a popup.
                BVReviewPopup.DismissEvent += (sender, e) => { IxtaLialication.Current.reviewpopupopen = false; };

                BVReviewPopup.SetCancelable(true);

                BVReviewPopup.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                BVReviewPopup.Window.SetSoftInputMode(SoftInput.AdjustResize);

                wvReviewDetail = bv_view.FindViewById<WebView>(Resource.Id.wvReviewDetail);

                wvReviewDetail.Settings.JavaScriptEnabled = true;
                wvReviewDetail.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                wvReviewDetail.Settings.DatabaseEnabled = true;
                wvReviewDetail.Settings.DomStorageEnabled = true;
                wvReviewDetail.Settings.SetSupportMultipleWindows(true);
                wvReviewDetail.RequestFocus();
                wvReviewDetail.Settings.AllowFileAccess = true;
                wvReviewDetail.Settings.SetRenderPriority(WebSettings.RenderPriority.High);

                // On API 19 and above the review WebView uses a hardware layer; below that it uses
                // a software layer.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
                {
                    wvReviewDetail.SetLayerType(Android.Views.LayerType.Hardware, null);
                }
                else
                {
                    wvReviewDetail.SetLayerType(Android.Views.LayerType.Software, null);
                }

                // The URL is loaded and the clients are attached on the UI thread. The chooser is
                // started with request code 1, but ReceiveActivityResult does not check the
                // request code.
                currentActivity.RunOnUiThread(() => {
                    int FILECHOOSER_RESULTCODE = 1;
                    wvReviewDetail.LoadUrl(url);
                    wvReviewDetail.SetWebViewClient(new BVWebViewClient(BVReviewPopup, wvReviewDetail));
                    FileChooserWebChromeClient fileChooserWebChromeClient = new FileChooserWebChromeClient((callbackMsg, acceptType, capture) =>
                    {
                        // The WebView's callback is kept in the static field until the picked
                        // image comes back through the activity result.
                        valueCallBack = callbackMsg;
                        Intent intent = new Intent(Intent.ActionGetContent);
                        intent.AddCategory(Intent.CategoryOpenable);
                        intent.SetType("image/*");
                        currentActivity.StartActivityForResult(Intent.CreateChooser(intent, "File Chooser"), FILECHOOSER_RESULTCODE);

                    });
                    wvReviewDetail.SetWebChromeClient(fileChooserWebChromeClient);
                });
                BVReviewPopup.Show();

            }
            catch (Exception ex)
            {
                // Any failure while building the popup shows a short generic toast instead of
                // throwing to the WebView.
                Toast.MakeText(Application.Context, "Something went wrong", ToastLength.Short).Show();
            }


        }

        /// <summary>
        /// Null, empty, non-numeric or out-of-range text gives 0. For example, "42" gives 42 and
        /// "4x" gives 0.
        /// </summary>
        private static int ParseIntOrZero(string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : 0;
        }

        /// <summary>
        /// Must be called from the hosting activity's result handler. FileChooserParams.ParseResult
        /// turns the result code and intent into the chosen file URIs, and a cancelled pick gives
        /// null, which still completes the callback. Clearing the field afterwards makes a second
        /// call a no-op.
        /// </summary>
        public void ReceiveActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            if (valueCallBack == null)
            {
                return;
            }

            valueCallBack.OnReceiveValue(WebChromeClient.FileChooserParams.ParseResult(Convert.ToInt32(resultCode), intent));
            valueCallBack = null;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            // Any page starting to load in the main WebView clears the popup flag.
            IxtaLialication.Current.reviewpopupopen = false;
            base.OnPageStarted(view, url, favicon);
        }
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
        }
        public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
            base.OnReceivedError(view, errorCode, description, failingUrl);
        }

        /// <summary>
        /// Client for the review popup's WebView. It closes the popup as soon as the page tries to
        /// navigate elsewhere.
        /// </summary>
        public class BVWebViewClient : WebViewClient
        {
            AlertDialog BVReviewPopupTemp;
            public BVWebViewClient(AlertDialog BVReviewPopupTemp, WebView wvTempView)
            {
                this.BVReviewPopupTemp = BVReviewPopupTemp;
            }
            /// <summary>
            /// The first navigation inside the popup, such as after a submit, dismisses the dialog
            /// and clears the flag. Returning false still lets that WebView load the URL.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                IxtaLialication.Current.reviewpopupopen = false;
                BVReviewPopupTemp.Dismiss();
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

            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
            {
                // Any certificate error cancels the load instead of proceeding.
                handler.Cancel();
            }

            /// <summary>
            /// Returning true for every key keeps the WebView from handling keys itself. Back only
            /// clears the popup flag; the dialog's cancel handling then closes it and DismissEvent
            /// resets the flag too.
            /// </summary>
            public override bool ShouldOverrideKeyEvent(WebView view, KeyEvent e)
            {
                if (e.KeyCode == Keycode.Back)
                {
                    IxtaLialication.Current.reviewpopupopen = false;
                }
                return true;
            }
        }


    }
}
