/*
 * Shows one buying help topic handed over as JSON. OnCreate reads the "SupportData" extra and
 * deserializes it, then puts its title in the subtitle view. It passes the URL, resource id, web
 * view, progress bar and subtitle view to HTMLHandler, whose LoadHTMLData call is left to fill the
 * page.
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
    public class SupportHelpBuyingQuestionsActivity : BaseActivity
    {
        private TextView txtSubTitleTextView;

        private ProgressBar progressLine;

        private SupportData supportData;

        protected override int layoutResource => Resource.Layout.support_help_questions_activity_layout;

        protected override string screenName => "Support Help Buying Questions Screen";

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            txtSubTitleTextView = FindViewById<TextView>(Resource.Id.txtSubTitleTextView);
            progressLine = FindViewById<ProgressBar>(Resource.Id.progress_line);
            // Same key that SupportDataClickListener writes; deserialization only happens when the
            // extra is present and non-empty.
            string inputData = Intent.GetStringExtra("SupportData");
            if (!string.IsNullOrEmpty(inputData))
            {
                supportData = JsonConvert.DeserializeObject<SupportData>(inputData);
            }

            txtSubTitleTextView.Text = supportData.Title;
            WebView ReturningQuestions = (WebView)FindViewById(Resource.Id.support_questions_txt);
            // URL and ResourceId are forwarded unchanged, so HTMLHandler gets whichever of the two
            // the list screen filled in.
            new HTMLHandler(this, supportData.URL, supportData.ResourceId, ReturningQuestions, progressLine, txtSubTitleTextView).LoadHTMLData();
        }
    }
}
