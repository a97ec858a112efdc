using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;

namespace IxtaLia.Activities
{
    /// <summary>
    /// The terms and conditions page, loaded like the privacy policy: from the CMS key, or from the
    /// country's mobile site when the CMS has nothing.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class TermsAndConditionsActivity : BaseActivity
    {
        protected override int layoutResource => Resource.Layout.about_us_layout;

        protected override string screenName => "Terms And Conditions Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            TextView subTitleTextView = FindViewById<TextView>(Resource.Id.tvSubtitle);
            WebView termsWebView = FindViewById<WebView>(Resource.Id.wbJalteNorAboutData);
            ProgressBar progressLine = FindViewById<ProgressBar>(Resource.Id.progressLine);

            subTitleTextView.Text = Common.GetStringResource(this, Resource.String.terms_conditions);
            string url = "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".m.shop.example/site/terms";
            new HTMLHandler(this, url, 0, termsWebView, progressLine, subTitleTextView, "site/terms/body", false, null, "").LoadHTMLData();
        }
    }
}
