/*
 * Shows the repairs page. It sets up a web view for scripts, plugins and caching, then builds a
 * country-specific address. The address, the views and a list of two content keys go to
 * HTMLHandler, whose LoadHTMLData fills the page. OnCreate must find the views, then apply the
 * settings, then start the load, because each step uses what the step before it prepared.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using IxtaLia.Helpers;
using RalriLin.RepositoriesV1;
using System.Collections.Generic;
using RalriLin.EntitiesV1.Content;
using RalriLin;

namespace IxtaLia.Activities.Content
{
    [Activity(Label = "RepairsActivity", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop,HardwareAccelerated = true)]
    public class RepairsActivity : BaseActivity
    {
        #region NAME: FIELDS AND DELEGATES

        TextView subTitleTextView;
        WebView wbJalteNorRepairsData;
        ProgressBar progressLine;
        string getWebContent;
        string getContentTitle;
        string contentKey;
        #endregion

        #region NAME: SCREEN EVENTS 
        protected override int layoutResource => Resource.Layout.repairs_layout;

        protected override string screenName => "Repairs";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            InitVariables();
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
            wbJalteNorRepairsData = FindViewById<WebView>(Resource.Id.wbJalteNorRepairsData);
            progressLine = FindViewById<ProgressBar>(Resource.Id.progressLine);
        }

        /// <summary>
        /// init variables
        /// </summary>
        private void InitVariables()
        {
            // A WebChromeClient is attached so browser-level events raised by page scripts have a
            // handler.
            wbJalteNorRepairsData.SetWebChromeClient(new WebChromeClient());
            wbJalteNorRepairsData.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            wbJalteNorRepairsData.Settings.SetPluginState(WebSettings.PluginState.On);
            wbJalteNorRepairsData.Settings.SetAppCacheEnabled(true);
            wbJalteNorRepairsData.HorizontalScrollBarEnabled = false;
            // Normal cache mode serves cached content according to the standard HTTP caching
            // rules.
            wbJalteNorRepairsData.Settings.CacheMode = CacheModes.Normal;
            wbJalteNorRepairsData.Settings.SetPluginState(WebSettings.PluginState.On);
            wbJalteNorRepairsData.Settings.JavaScriptEnabled = true;
            // SingleColumn lays content out to fit the screen width; horizontal scrolling is
            // already turned off above.
            wbJalteNorRepairsData.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
        }

        /// <summary>
        /// setup current activity
        /// </summary>
        private void SetupActivity()
        {
            getWebContent = ".m.shop.example/site/repairs";
            getContentTitle = Common.GetStringResource(this, Resource.String.menu_repairs);
            // Null because the content is requested through the key list instead of a single key.
            contentKey = null;
            subTitleTextView.Text = getContentTitle;
            // The keys are listed in order: title first, then body.
            List<string> contentKeys = new List<string>();
            contentKeys.Add("repairs/title");
            contentKeys.Add("repairs/body");

            HTMLHandler htmlHandler = new HTMLHandler(this, "https://" + IxtaLialication.Current.CountryCode.ToLower() + getWebContent, 0, wbJalteNorRepairsData, progressLine, subTitleTextView, contentKey, false, contentKeys, "");
            htmlHandler.LoadHTMLData();
        }
        #endregion
    }
}
