/*
 * Shows a titled web page in a portrait, single-task screen, with the title and page path taken
 * from the starting Intent. OnCreate finds the views first and then fills them, because
 * SetupActivity writes the subtitle and passes the web view, progress bar and subtitle view to
 * HTMLHandler, which loads the page.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using IxtaLia.Helpers;
using Microsoft.AppCenter;
using IxtaLia.Activities;
using WebView = Android.Webkit.WebView;

namespace IxtaLia
{

	[Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]

	public class AboutUsCommonActivity : BaseActivity
	{

		TextView subTitleTextView;
		WebView wbJalteNorAboutData;
		ProgressBar progressLine;



		// Webpage (will be loaded when navigating to this view)
		string getWebContent;


		// String Title
		string getContentTitle;
		string contentKey;

		protected override int layoutResource => Resource.Layout.fragment_aboutus_common;
		/// <summary>
		/// Stays null until SetupActivity reads the "Title" extra.
		/// </summary>
		protected override string screenName => getContentTitle;


		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			FindControls();
			SetupActivity();
		}

		void FindControls()
		{
			subTitleTextView = FindViewById<TextView>(Resource.Id.subtitle_txt);
			wbJalteNorAboutData = FindViewById<WebView>(Resource.Id.wbJalteNorAboutData);
			progressLine = FindViewById<ProgressBar>(Resource.Id.progressLine);
		}

		void SetupActivity()
		{
			getWebContent = Intent.GetStringExtra("dataContent");
			getContentTitle = Intent.GetStringExtra("Title");
			contentKey = Intent.GetStringExtra("contentKey");
			subTitleTextView.Text = getContentTitle;

			HTMLHandler handler = new HTMLHandler(this,"https://"+IxtaLialication.Current.CountryCode.ToLower()+getWebContent, 0, wbJalteNorAboutData, progressLine, subTitleTextView, contentKey);
			handler.LoadHTMLData();
		}
	}
}
