/*
 * Displays one stores help topic received as JSON. OnCreate deserializes the "SupportData" extra
 * and sets the subtitle from its title. It looks up the web view, then creates an HTMLHandler with
 * the URL, resource id, web view, progress bar and subtitle and starts LoadHTMLData.
 */
using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;
using Newtonsoft.Json;

namespace IxtaLia.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SupportHelpStoresQuestionsActivity : BaseActivity
    {
        private TextView txtSubTitleTextView;

        private ProgressBar progressLine;

        private SupportData supportData;

        protected override int layoutResource => Resource.Layout.support_help_questions_activity_layout;

        protected override string screenName => "Support Help Stores Questions Screen";

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            txtSubTitleTextView = FindViewById<TextView>(Resource.Id.txtSubTitleTextView);
            progressLine = FindViewById<ProgressBar>(Resource.Id.progress_line);
            // Must use the key SupportDataClickListener puts the JSON under; empty or absent
            // extras skip deserialization.
            string inputData = Intent.GetStringExtra("SupportData");
            if (!string.IsNullOrEmpty(inputData))
            {
                supportData = JsonConvert.DeserializeObject<SupportData>(inputData);
            }

            txtSubTitleTextView.Text = supportData.Title;
            WebView ReturningQuestions = FindViewById<WebView>(Resource.Id.support_questions_txt);
            // For stores rows from ES or IC the URL is "" and a resource id is set; elsewhere the
            // URL is set and ResourceId is 0.
            new HTMLHandler(this, supportData.URL, supportData.ResourceId, ReturningQuestions, progressLine, txtSubTitleTextView).LoadHTMLData();
        }
    }
}
