/*
 * Shows the privacy policy. It sets the subtitle to the localized menu title, then passes a
 * country-specific page address, the web view, progress bar, subtitle view and a single content
 * key to HTMLHandler. LoadHTMLData then fills the web view.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Webkit;
using IxtaLia.Helpers;
using RalriLin.RepositoriesV1;
using Android.Views;
using static Android.Widget.TextView;
using Android.Content;
using Android.Graphics;
using RalriLin;

namespace IxtaLia.Activities.Content
{
    /// <summary>
    /// SingleTop reuses an instance that is already on top of the stack instead of stacking a
    /// second copy.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    class PrivacyPolicyActivity : BaseActivity
    {
        #region  NAME: FIELDS AND DELEGATES

        TextView subTitleTextView;
        WebView wbJalteNorAboutData;
        ProgressBar progressLine;
        string getWebContent;
        string getContentTitle;
        string contentKey;
        #endregion

        #region NAME: SCREEN EVENTS 
        protected override int layoutResource => Resource.Layout.about_us_layout;

        protected override string screenName => "Privacy Policy Screen";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The views must be found first, because SetupActivity passes them to HTMLHandler.
            FindControls();
            SetupActivity();
        }
        #endregion

        #region NAME: METHODS AND EVENT HANDLERS
        /// <summary>
        /// Find Controls
        /// </summary>
        private void FindControls()
        {
            subTitleTextView = FindViewById<TextView>(Resource.Id.tvSubtitle);
            wbJalteNorAboutData = FindViewById<WebView>(Resource.Id.wbJalteNorAboutData);
            progressLine = FindViewById<ProgressBar>(Resource.Id.progressLine);
        }

        /// <summary>
        /// setup current activity
        /// </summary>
        private void SetupActivity()
        {
            // Host suffix and path only; the country code is prepended below.
            getWebContent = ".m.shop.example/policy/privacy";
            getContentTitle = Common.GetStringResource(this, Resource.String.menu_privacypolicy);
            contentKey = "policy/privacy/body";
            subTitleTextView.Text = getContentTitle;
            HTMLHandler htmlHandler = new HTMLHandler(this, "https://" + IxtaLialication.Current.CountryCode.ToLower() + getWebContent, 0, wbJalteNorAboutData, progressLine, subTitleTextView, contentKey, false, null, "");
            htmlHandler.LoadHTMLData();
        }
        #endregion
    }
}
