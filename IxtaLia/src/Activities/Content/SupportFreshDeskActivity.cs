/*
 * Hosts a support site in a WebView, with image upload through the system file picker and in-app
 * routing of selected links. The activity configures the WebView and loads either the configured
 * support URL or a country-based default. Its chrome client stores the file-chooser callback until
 * OnActivityResult hands the picked file back. FreshDeskWebViewClient appends an isapp=true query
 * flag to each intercepted URL, opens native screens or an external viewer for store, terms, home,
 * blog and cookie links, and loads every other URL in place. It also swaps the WebView for a
 * progress bar while a page loads and replaces failed pages with a retry snackbar.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Print;
using Android.Provider;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;
using GarvaNo.Entities;
using Google.Android.Material.Snackbar;
using Java.Lang;
using System;

namespace IxtaLia.Activities.Content
{
	[Activity(Label = "SupportFreshDeskActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden)]
	public class SupportFreshDeskActivity : BaseActivity
	{
		private WebView wvFreshDeskView;
		private TextView subTitleText;
		private ProgressBar pbrBlogDetailProgress;

		/// <summary>
		/// Holds the pending file-chooser callback from the picker launch until OnActivityResult
		/// answers it; it is cleared afterwards.
		/// </summary>
		private IValueCallback valueCallBack;
		/// <summary>
		/// This request code lets OnActivityResult recognise the picker's result.
		/// </summary>
		private static int FILECHOOSER_RESULTCODE = 1;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			FindControls();
		}

		protected override int layoutResource
		{
			get
			{
				return Resource.Layout.supportfreshdesk_webview;
			}

		}
		protected override string screenName
		{
			get
			{
				return "Support Screen";
			}

		}

		private void FindControls()
		{
			WebView wvFreshDesk = new WebView(this);

			subTitleText = FindViewById<TextView>(Resource.Id.subTitleTextView);
			subTitleText.Text = Common.GetStringResource(this, Resource.String.helpText);
			pbrBlogDetailProgress = FindViewById<ProgressBar>(Resource.Id.pbrBlogDetailProgress);
			wvFreshDeskView = FindViewById<WebView>(Resource.Id.wvFreshDeskView);
			wvFreshDeskView.Settings.JavaScriptEnabled = true;
			wvFreshDeskView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
			wvFreshDeskView.Settings.DatabaseEnabled = true;
			wvFreshDeskView.Settings.DomStorageEnabled = true;
			// The lambda gets the callback, the accepted types and the capture flag. It keeps the
			// callback and opens a picker limited to images, whatever accept types were passed in.
			FileChooserWebChromeClient webChromeClient = new FileChooserWebChromeClient(
				(callbackMsg, acceptType, capture) =>
				{
					valueCallBack = callbackMsg;
					Intent i = new Intent(Intent.ActionGetContent);
					i.AddCategory(Intent.CategoryOpenable);
					i.SetType("image/*");

					StartActivityForResult(Intent.CreateChooser(i, "File Chooser"), SupportFreshDeskActivity.FILECHOOSER_RESULTCODE);
				});
			wvFreshDeskView.SetWebChromeClient(webChromeClient);
			wvFreshDeskView.SetWebViewClient(new FreshDeskWebViewClient(this, wvFreshDeskView, pbrBlogDetailProgress));
			// A configured URL wins. Otherwise the host starts with the lower-cased country code,
			// so "GB" gives a "gb." prefix.
			if (!string.IsNullOrEmpty(IxtaLialication.Current.AppSettings.FreshDeskSupportUrl))
			{
				wvFreshDeskView.LoadUrl(IxtaLialication.Current.AppSettings.FreshDeskSupportUrl);
			}
			else
			{
				wvFreshDeskView.LoadUrl("https://" + IxtaLialication.Current.CountryCode.ToLower() + ".support.lanrania.com/support/home?isapp=true");
			}
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
		{
			if (requestCode == SupportFreshDeskActivity.FILECHOOSER_RESULTCODE)
			{
				// Without a stored callback the result is dropped.
				if (null == this.valueCallBack) return;

				// ParseResult turns the result code and intent into the URI array the WebView
				// expects, or null when the pick was cancelled. The callback is then cleared
				// because it is answered once.
				this.valueCallBack.OnReceiveValue(WebChromeClient.FileChooserParams.ParseResult(System.Convert.ToInt32(resultCode), intent));
				valueCallBack = null;
			}
		}

		public override void OnBackPressed()
		{
			// Back first steps through the WebView's history and leaves the activity only when
			// there is nothing to go back to.
			if (wvFreshDeskView.CanGoBack())
			{
				wvFreshDeskView.GoBack();
			}
			else
			{
				base.OnBackPressed();
			}
		}
	}

	public class FreshDeskWebViewClient : WebViewClient
	{
		private Activity currentActivity;
		private WebView wvFreshDeskView;
		private ProgressBar pbrBlogDetailProgress;
		/// <summary>
		/// Set by OnReceivedError and reset at each page start, so OnPageFinished keeps a failed
		/// page hidden.
		/// </summary>
		private bool isInError;

		public FreshDeskWebViewClient(Activity currentActivity, WebView objWvFreshDeskView, ProgressBar objBlogDetailProgress)
		{
			this.currentActivity = currentActivity;
			wvFreshDeskView = objWvFreshDeskView;
			pbrBlogDetailProgress = objBlogDetailProgress;
		}

		/// <summary>
		/// Returning true tells the WebView this method handled every URL, so each branch does its
		/// own navigation. Example of the flag: ".../faq" becomes ".../faq?isapp=true", and
		/// ".../faq?a=1" becomes ".../faq?a=1&amp;isapp=true".
		/// </summary>
		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			if (url.Contains("?"))
			{
				url = url + "&isapp=true";
			}
			else
			{
				url = url + "?isapp=true";
			}
			// These checks expect the flag right after the path, so they match only URLs that had
			// no query before. ".../stores/" matches, but ".../stores/?x=1" does not.
			if (url.Contains("/stores/?isapp=true") || url.Contains("/store/?isapp=true"))
			{
				view.Context.StartActivity(typeof(AvailableStoresActivity));
			}
			else if (url.Contains("/terms/?isapp=true"))
			{
				view.Context.StartActivity(typeof(TermsAndConditionsActivity));
			}
			else if (url.ToLower().Equals("https://www.lanrania.com/".ToLower())
				|| url.ToLower().Equals("https://lanrania.com/".ToLower())
				|| url.ToLower().Equals("https://www.lanrania.com/?isapp=true".ToLower())
				|| url.ToLower().Equals("http://lanrania.com/".ToLower())
				|| url.ToLower().Equals("http://lanrania.com/?isapp=true".ToLower()))
			{
				view.Context.StartActivity(typeof(HomeActivity));
			}
			else if (url.Contains("/blogDetails?"))
			{
				try
				{
					// Everything after "article=" becomes the blog id, with %3A turned into a
					// colon and the added flag removed. For example,
					// "/blogDetails?article=a%3Ab&isapp=true" gives "a:b".
					var subString = "/blogDetails?article=";
					var indexOf = url.IndexOf(subString);
					var blogUrl = url.Substring((indexOf + subString.Length)).Replace("%3A", ":").Replace("&isapp=true", "");
					var blogIntent = new Intent(this.currentActivity, typeof(BlogDetailActivity));
					blogIntent.PutExtra("blogId", blogUrl);
					this.currentActivity.StartActivity(blogIntent);
				}
				catch (System.Exception ex)
				{

				}
			}
			else if (url.Contains("/policy/cookies"))
			{
				var intent = new Intent(Intent.ActionView);
				// The cookie policy opens in an external viewer, on a host built from the country
				// code stored in the local metadata table.
				JalteNorMetaData jaltenorMetadata = GarvaNo.App.Database.GetJalteNorMetaData("CountryCode");
				intent.SetData(Android.Net.Uri.Parse("https://" + jaltenorMetadata.Value + ".lanrania.com/policy/cookies"));
				this.currentActivity.StartActivity(intent);
			}
			else
			{
				// The soft keyboard is closed before the flagged URL is loaded in place.
				HideKeyboard(view);
				view.LoadUrl(url);
			}
			return true;
		}

		public void HideKeyboard(View view)
		{
			InputMethodManager imm = (InputMethodManager)(this.currentActivity.GetSystemService(Context.InputMethodService));
			imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
		}

		public override void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
			base.OnPageStarted(view, url, favicon);
			isInError = false;
			// Each new page hides the WebView and shows the progress bar until OnPageFinished
			// runs.
			view.Visibility = ViewStates.Gone;
			pbrBlogDetailProgress.Visibility = ViewStates.Visible;
		}

		public override void OnPageFinished(WebView view, string url)
		{
			base.OnPageFinished(view, url);
			if (isInError)
			{
				view.Visibility = ViewStates.Gone;
			}
			else
			{
				view.Visibility = ViewStates.Visible;
			}
			pbrBlogDetailProgress.Visibility = ViewStates.Gone;
		}

		public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
		{
			base.OnReceivedError(view, errorCode, description, failingUrl);

			isInError = true;
			view.Visibility = ViewStates.Gone;
			// Timeouts and failed host lookups get their own messages; every other error code gets
			// the generic failure text.
			var errorMsg = errorCode == ClientError.Timeout
				? Common.GetStringResource(view.Context, Resource.String.errorMessageTimedOutPressClipping)
				:
				errorCode == ClientError.HostLookup
				? Common.GetStringResource(view.Context, Resource.String.NoInternetConnection)
				: Common.GetStringResource(view.Context, Resource.String.errorMessageFailedPressClipping);
			Snackbar.Make(view, errorMsg,
			Snackbar.LengthIndefinite).SetAction(Common.GetStringResource(currentActivity, Resource.String.retryText),
			v =>
			{
				// Retry reloads the URL that failed, and OnPageStarted then clears isInError.
				view.LoadUrl(failingUrl);
			}).Show();
		}

		void createWebPrintJob(WebView webView)
		{
			PrintManager printManager = (PrintManager)this.currentActivity.GetSystemService(Context.PrintService);
		}
	}
}
