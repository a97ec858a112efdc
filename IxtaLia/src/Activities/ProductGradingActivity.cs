/*
 * Shows the product grading support page in a WebView. The subtitle is set in Spanish or English
 * from the current country code, and a country-specific URL is built from that code. The URL,
 * WebView, progress bar and subtitle view are then passed to HTMLHandler, which does the loading.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;

namespace IxtaLia.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]

    public class ProductGradingActivity : BaseActivity
    {
        TextView txtSubTitleTextView;
        ProgressBar progressLine;
        protected override int layoutResource => Resource.Layout.activity_support_common;
        protected override string screenName => "Product Grading Screen";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            txtSubTitleTextView = FindViewById<TextView>(Resource.Id.support_title);
            progressLine = FindViewById<ProgressBar>(Resource.Id.progress);
            // The comparison is on the lowercased code, so "ES" or "es" gets the Spanish title and
            // any other code gets English.
            txtSubTitleTextView.Text = IxtaLialication.Current.CountryCode.ToLower() == "es" ? "Grados de los Productos" : "Product Grading";
            if (IxtaLialication.Current.CountryCode == "ES")
            {
                txtSubTitleTextView.Text = "Grados de los Productos";
            }

            SupportData supportData = new SupportData
            {
                Title = "Product Grading",
                URL = "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/support/productgrading"
            };

            WebView webViewBrowser = FindViewById<WebView>(Resource.Id.webViewSupport);

            HTMLHandler htmlHandler = new HTMLHandler(this, supportData.URL, 0,
                webViewBrowser, progressLine, txtSubTitleTextView,
                "support/productgrading/body", false, null, "");

            // Loading starts only here, after the handler holds every view it was given.
            htmlHandler.LoadHTMLData();
        }
    }
}
