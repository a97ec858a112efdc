/*
 * Shows one support topic. It reads the SupportData the caller placed as JSON in the "SupportData"
 * extra and shows its title. It then hands the address, resource id, web view, progress bar and
 * subtitle to HTMLHandler, which loads the content.
 */
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;
using Newtonsoft.Json;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Support help buying questions activity
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class SupportHelpBuyingQuestionsActivity : BaseActivity
    {
        #region Members
        TextView txtSubTitleTextView;
        ProgressBar progressLine;
        SupportData supportData;
        #endregion

        #region Overrides

        //Define layout for this activity
        protected override int layoutResource => Resource.Layout.activity_support_help_buying_questions;

        //Define screen name
        protected override string screenName => "Support Help Buying Questions Screen";

        /// <summary>
        /// Method which call at activity create
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //Bind UI element here
            txtSubTitleTextView = FindViewById<TextView>(Resource.Id.txtSubTitle);
            progressLine = FindViewById<ProgressBar>(Resource.Id.progressLine);
            // Callers must pass the SupportData extra, because supportData is read without a null
            // check right after this block.
            var jsonSupportHelpDetail = Intent.GetStringExtra("SupportData");
            if (!string.IsNullOrEmpty(jsonSupportHelpDetail))
            {
                supportData = JsonConvert.DeserializeObject<SupportData>(jsonSupportHelpDetail);
            }

            txtSubTitleTextView.Text = supportData.Title;
            WebView wvHTMLDataHolder = FindViewById<WebView>(Resource.Id.wvHTMLDataHolder);
            // Both URL and ResourceId are passed. For rows built by the buying screen one of them
            // is empty or 0, depending on the country code.
            HTMLHandler htmlHandler = new HTMLHandler(this, supportData.URL, supportData.ResourceId, wvHTMLDataHolder, progressLine, txtSubTitleTextView);
            htmlHandler.LoadHTMLData();
        }
        #endregion
    }
}
