/*
 * Shows one selling help topic taken from the "SupportData" JSON extra. After deserializing it,
 * OnCreate shows the title as the subtitle. It then gives the URL, resource id, web view, progress
 * bar and subtitle view to a new HTMLHandler and calls LoadHTMLData. The layout is shared with the
 * buying and stores question screens.
 */
using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;
using Newtonsoft.Json;

namespace IxtaLia.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class SupportHelpSellingQuestionsActivity : BaseActivity
    {
        private TextView txtSubTitleTextView;

        private ProgressBar progressLine;

        private SupportData supportData;

        protected override int layoutResource => Resource.Layout.support_help_questions_activity_layout;

        protected override string screenName => "Support Help Selling Questions Screen";

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            txtSubTitleTextView = FindViewById<TextView>(Resource.Id.txtSubTitleTextView);
            progressLine = FindViewById<ProgressBar>(Resource.Id.progress_line);
            // Key written by SupportDataClickListener; the string is deserialized only when
            // non-null and non-empty.
            string inputData = Intent.GetStringExtra("SupportData");
            if (!string.IsNullOrEmpty(inputData))
            {
                supportData = JsonConvert.DeserializeObject<SupportData>(inputData);
            }

            txtSubTitleTextView.Text = supportData.Title;
            // ES and IC rows arrive with URL "" and a resource id, other countries' rows with a
            // URL and ResourceId 0.
            new HTMLHandler(this, supportData.URL, supportData.ResourceId, FindViewById<WebView>(Resource.Id.support_questions_txt), progressLine, txtSubTitleTextView).LoadHTMLData();
        }
    }
}
