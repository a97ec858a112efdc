using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Fragments;
using Google.Android.Material.Tabs;
using Android.Content.PM;
using IxtaLia.Helpers;
using RalriLin.Common;
using RalriLin.RepositoriesV1.Content;
using System;

namespace IxtaLia.Activities.Content

{
	[Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
	public class GiftAidActivity : BaseActivity
	{
		private TextView subTitleTextView;
		private WebView wbJalteNorAboutData;
		private ProgressBar progressLine;

		string getWebContent;
		string getContentTitle;
		string contentKey;

		/// <summary>
		/// This screen borrows the about-us layout, so that layout must contain the three ids
		/// looked up in FindControls.
		/// </summary>
		protected override int layoutResource { get { return Resource.Layout.activity_about_us; } }

		protected override string screenName { get { return "About Gift Aid Screen"; } }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// FindControls has to run first, because SetupActivity writes to subTitleTextView and
			// passes all three views to HTMLHandler.
			FindControls();
			SetupActivity();
		}

		private void FindControls()
		{
			subTitleTextView = FindViewById<TextView>(Resource.Id.subTitleTextView);
			wbJalteNorAboutData = FindViewById<WebView>(Resource.Id.contentWebPage);
			progressLine = FindViewById<ProgressBar>(Resource.Id.pbrBlogDetailProgress);
		}

		private void SetupActivity()
		{
			getWebContent = Intent.GetStringExtra("dataContent");
			getContentTitle = Intent.GetStringExtra("Title");
			contentKey = Intent.GetStringExtra("contentKey");

			subTitleTextView.Text = getContentTitle;

			HTMLHandler getHTMLHandler = new HTMLHandler(
				this,
				"https://" + IxtaLialication.Current.CountryCode.ToLower() + getWebContent,
				Resource.String.imgStyle, wbJalteNorAboutData, progressLine, subTitleTextView, contentKey);
			getHTMLHandler.LoadHTMLData();
		}
	}
}
