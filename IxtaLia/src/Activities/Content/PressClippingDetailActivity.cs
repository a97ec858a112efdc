/*
 * Loads one press clipping by id on a BackgroundWorker and shows it in a WebView, with a retry
 * snackbar when loading fails. OnCreate finds the views, creates the worker, configures the
 * WebView and reads the clip id from the intent. OnStart attaches GetPressFeed to the worker,
 * OnStop detaches it, and OnResume starts the worker if it is idle. GetPressFeed fetches the item
 * once and keeps it in pressFeed, so later resumes redisplay the kept item without another fetch.
 * A separate touch listener hides the soft keyboard for a given view.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;
using RalriLin.Common;
using System;
using System.ComponentModel;
using System.Globalization;

namespace IxtaLia.Activities.Content
{
	[Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTask, HardwareAccelerated = true)]
	public class PressClippingDetailActivity : BaseActivity
	{
		WebView wbClippingDetails;
		ProgressBar pbrPressClippingProgress;
		TextView subTitleText;

		BackgroundWorker pressFeedDetailWorker;

		string clipId;
		RalriLin.EntitiesV1.Content.PressFeed pressFeed;

		protected override int layoutResource { get { return Resource.Layout.activity_press_clipping_detail; } }

		protected override string screenName { get { return "Press Feed Detail Screen"; } }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			FindControls();
			InitVariables();
			SetupActivity();
		}

		private void FindControls()
		{
			pbrPressClippingProgress = FindViewById<ProgressBar>(Resource.Id.pbrPressClippingProgress);
			subTitleText = FindViewById<TextView>(Resource.Id.subTitleTextView);
			wbClippingDetails = FindViewById<WebView>(Resource.Id.wbClippingDetails);
		}

		protected override void OnStart()
		{
			base.OnStart();
			// OnResume always follows OnStart, so the handler is attached before RunWorkerAsync.
			// Pairing this subscription with the removal in OnStop keeps exactly one handler
			// across stop/start cycles.
			pressFeedDetailWorker.DoWork += GetPressFeed;
		}

		protected override void OnStop()
		{
			base.OnStop();
			pressFeedDetailWorker.DoWork -= GetPressFeed;
		}

		protected override void OnResume()
		{
			base.OnResume();
			// RunWorkerAsync throws InvalidOperationException while the worker is busy, so it is
			// only called when the worker is idle.
			if (!pressFeedDetailWorker.IsBusy)
			{
				pressFeedDetailWorker.RunWorkerAsync();
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		private void InitVariables()
		{
			pressFeedDetailWorker = new BackgroundWorker();

			wbClippingDetails.SetWebChromeClient(new WebChromeClient());
			// JavaScript, DOM storage, databases and multiple windows are enabled for embedded
			// content, while all three file-access settings are turned off.
			wbClippingDetails.Settings.JavaScriptEnabled = true;
			wbClippingDetails.Settings.JavaScriptCanOpenWindowsAutomatically = true;
			wbClippingDetails.Settings.SetPluginState(WebSettings.PluginState.OnDemand);
			wbClippingDetails.Settings.SetSupportMultipleWindows(true);
			wbClippingDetails.Settings.DomStorageEnabled = true;
			wbClippingDetails.Settings.DatabaseEnabled = true;
			wbClippingDetails.Settings.AllowFileAccess = false;
			wbClippingDetails.Settings.AllowFileAccessFromFileURLs = false;
			wbClippingDetails.Settings.AllowUniversalAccessFromFileURLs = false;
		}

		private void DisplayPressData(string pressData, string pressTitle, string pressDate)
		{
			string contentData = pressData;
			if (contentData.Contains(@"src=""//www.facebook.com"))
			{
				contentData = contentData.Replace(@"src=""//www.facebook.com", @"src=""https://www.facebook.com");
			}

			// Stripping target="_blank" makes links navigate in place instead of asking for a new
			// window.
			if (contentData.Contains(@"target=""_blank"""))
			{
				contentData = contentData.Replace(@"target=""_blank""", "");
			}

			CultureInfo culture = new CultureInfo(Constants.Culture);
			// The date is parsed with the app's fixed culture, not the device culture; a string
			// that does not parse throws here and GetPressFeed catches it as the generic failure.
			DateTime myDate = Convert.ToDateTime(pressFeed.PublishedDate, culture);

			// The header reads pressFeed directly rather than the pressTitle and pressDate
			// arguments, so pressFeed must be set before this runs. Both values are HTML-encoded,
			// and the date pattern gives the weekday name, a two-digit day, the full month name
			// and a four-digit year.
			var titleContent = "<div>" + System.Net.WebUtility.HtmlEncode(pressFeed.Title) + "</div>" +
								"<div>" + System.Net.WebUtility.HtmlEncode(string.Format(culture, "{0:dddd, dd MMMM yyyy}", myDate)) + "</div>";

			// Jsoup parses the fragment into a complete document. Its string form is appended
			// after the stylesheet link and the title header.
			var document = Org.Jsoup.Jsoup.Parse(contentData);
			string htmlData = @"<link rel=""stylesheet"" type=""text/css"" href=""style.css"" />" + titleContent + document.ToString();

			RunOnUiThread(() =>
			{
				// With the asset base URL, href="style.css" resolves inside the app's assets
				// folder. The inline style scales each image to the view's width and centres it.
				wbClippingDetails.LoadDataWithBaseURL("file:///android_asset/",
					"<style>img{display: inline-block;height: auto;max-width: 100%;" +
					"display: block;margin: 0 auto;}</style>" + htmlData, "text/html", "UTF-8", null);
				wbClippingDetails.SetWebViewClient(new CustomWebViewClient(this));
			});
		}

		private void SetupActivity()
		{
			GetIntentData();
			subTitleText.Text = Common.GetStringResource(this, Resource.String.pressClippingText);
		}

		private void GetIntentData()
		{
			clipId = Intent.GetStringExtra("clipId");
		}

		/// <summary>
		/// Because this handler is async void, the worker reports completion at the first await.
		/// IsBusy can therefore be false while the fetch is still pending.
		/// </summary>
		async void GetPressFeed(object sender, DoWorkEventArgs e)
		{
			// errorSubtitle stays empty on success and in the no-data case. The finally block
			// shows the retry snackbar only when a catch has filled it in.
			var errorSubtitle = string.Empty;
			// DoWork runs off the UI thread, so view changes are posted with RunOnUiThread.
			RunOnUiThread(() =>
			{
				pbrPressClippingProgress.Visibility = ViewStates.Visible;
				wbClippingDetails.Visibility = ViewStates.Gone;
			});

			try
			{
				// A fetched item is reused on later runs; after a failure it is still null, so a
				// retry fetches again.
				if (pressFeed == null)
				{
					pressFeed = await RalriLin.RepositoriesV1.Content.ContentRepository.GetPressClippingDetails(clipId);
				}

				if (pressFeed != null)
				{
					DisplayPressData(pressFeed.Content, pressFeed.Title, pressFeed.PublishedDate);
					RunOnUiThread(() =>
					{
						pbrPressClippingProgress.Visibility = ViewStates.Gone;
						wbClippingDetails.Visibility = ViewStates.Visible;
					});
				}
				else
				{
					// This branch shows a plain snackbar with no retry and leaves the progress bar
					// visible.
					Common.showSnackBar(this, wbClippingDetails,"No data found");
				}
			}
			catch (TimeoutException ex)
			{
				Common.TrackError(ex);
				errorSubtitle = Common.GetStringResource(this, Resource.String.errorMessageTimedOutPressClipping);
			}
			catch (System.Net.WebException wex)
			{
				// When the device is offline, the error is not tracked. The return still runs the
				// finally block, so the no-connection snackbar appears.
				if (!await Common.IsConnectedToInternet())
				{
					errorSubtitle = Common.GetStringResource(this, Resource.String.NoInternetConnection);
					return;
				}
				Common.TrackError(wex);
				errorSubtitle = Common.GetStringResource(this, Resource.String.connectionFailedText);
			}
			catch (ApplicationException ex)
			{
				Common.TrackError(ex);
				// The message of an ApplicationException is shown to the user as it is.
				errorSubtitle = ex.Message;
			}
			catch (Exception ex)
			{
				Common.TrackError(ex);
				errorSubtitle = Common.GetStringResource(this, Resource.String.errorMessageFailedPressClipping);
			}
			finally
			{
				if (!string.IsNullOrEmpty(errorSubtitle))
				{
					RunOnUiThread(() =>
					{
						pbrPressClippingProgress.Visibility = ViewStates.Gone;
						wbClippingDetails.Visibility = ViewStates.Gone;
					});
					// The indefinite snackbar stays up until its retry action restarts the worker,
					// which runs GetPressFeed again.
					Google.Android.Material.Snackbar.Snackbar.Make(
						wbClippingDetails,
						errorSubtitle,
						Google.Android.Material.Snackbar.Snackbar.LengthIndefinite)
						.SetAction(Common.GetStringResource(this, Resource.String.retryText),
						v =>
						{
							pressFeedDetailWorker.RunWorkerAsync();
						})
						.Show();
				}
			}
		}
	}

	/// <summary>
	/// Hides the soft keyboard for the stored view on every touch. OnTouch returns false, so the
	/// touch is not consumed and still reaches the touched view.
	/// </summary>
	internal class MyOnTouchListner : Java.Lang.Object, Android.Views.View.IOnTouchListener
	{
		Android.Views.View view;

		Android.App.Activity context;

		public MyOnTouchListner(Android.Views.View view, Android.App.Activity context)
		{
			this.view = view;
			this.context = context;
		}

		public bool OnTouch(Android.Views.View v, MotionEvent e)
		{
			Android.Views.InputMethods.InputMethodManager imm = (Android.Views.InputMethods.InputMethodManager)this.context.GetSystemService(Android.Content.Context.InputMethodService);
			// With a null view nothing is hidden, but the touch is still passed on.
			if (view != null)
			{
				imm.HideSoftInputFromWindow(view.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
			}
			return false;
		}
	}
}
