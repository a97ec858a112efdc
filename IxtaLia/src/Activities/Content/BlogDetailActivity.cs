/*
 * Loads one blog post by the id passed in its intent and shows it in a WebView. OnCreate calls
 * FindControls, InitVariables, SetupActivity and GetBlogDetails in that order. InitVariables
 * creates the ErrorLayout that SetupActivity fills with views, and GetIntentData, called inside
 * SetupActivity, sets blogId before the fetch uses it. GetBlogDetails turns each kind of failure
 * into an error title and subtitle for Common.HandlePostErrorState; on success it passes the first
 * returned entry to DisplayBlogData, which wraps title, date and content into one HTML page. A
 * static flag from the intent decides whether Back returns normally or restarts the home screen.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using IxtaLia.Helpers;
using RalriLin.RepositoriesV1.Content;
using Org.Jsoup;
using Org.Jsoup.Nodes;
using static Android.Views.View;

namespace IxtaLia.Activities.Content
{
    /// <summary>
    /// SingleTop reuses an instance that is already at the top of the stack, in which case OnCreate
    /// and GetIntentData do not run again for the new intent.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	public class BlogDetailActivity : BaseActivity
	{
        WebView wbBlogDetails;
        ProgressBar pbrBlogDetailProgress;

        TextView subTitleText;

        /// <summary>
        /// Both values come from intent extras; blogDate is shown as given and is not parsed.
        /// </summary>
        string blogId;
        string blogDate;

        LinearLayout errorLinearLayout;
        TextView errorTitleTextView;
        TextView errorSubTitleTextView;
        Button errorRefreshBtn;
        ErrorLayout errorLayout;
        /// <summary>
        /// The field is static, so the value set by the most recently created instance is the one
        /// every instance reads in OnBackPressed.
        /// </summary>
        public static bool handleOnBackClick;

        protected override int layoutResource => Resource.Layout.activity_blog_detail;
        protected override string screenName => "Blog Detail Screen";

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FindControls();
            // InitVariables must run before SetupActivity, which assigns views into the
            // ErrorLayout created here.
            InitVariables();
            SetupActivity();
            await GetBlogDetails();
        }

        protected override void OnResume()
		{
			base.OnResume();

			if (errorRefreshBtn != null)
			{
				// The handler is attached on resume and detached on pause, so repeated resumes do
				// not stack it.
				errorRefreshBtn.Click += OnRefreshButtonClick;
			}
		}

		protected override void OnPause()
		{
			base.OnPause();

			if (errorRefreshBtn != null)
			{
				errorRefreshBtn.Click -= OnRefreshButtonClick;
			}
		}

		#region Helper Methods

		/// <summary>
		/// Find controls
		/// </summary>
		private void FindControls()
		{
			pbrBlogDetailProgress = FindViewById<ProgressBar>(Resource.Id.id_progress_bar);
			subTitleText = FindViewById<TextView>(Resource.Id.id_title_text);
			wbBlogDetails = FindViewById<WebView>(Resource.Id.id_blog_details);
			errorLinearLayout = FindViewById<LinearLayout>(Resource.Id.linlayError);
			errorTitleTextView = FindViewById<TextView>(Resource.Id.id_error_title);
			errorSubTitleTextView = FindViewById<TextView>(Resource.Id.id_error_subtitle);
			errorRefreshBtn = FindViewById<Button>(Resource.Id.id_tryagain);
		}

		/// <summary>
		/// Init variables
		/// </summary>
		private void InitVariables()
		{
			wbBlogDetails.SetWebChromeClient(new WebChromeClient());
			wbBlogDetails.Settings.JavaScriptCanOpenWindowsAutomatically = true;
			wbBlogDetails.Settings.SetPluginState(WebSettings.PluginState.On);
			wbBlogDetails.Settings.SetAppCacheEnabled(true);
			wbBlogDetails.HorizontalScrollBarEnabled = false;
			wbBlogDetails.Settings.CacheMode = CacheModes.Normal;
			wbBlogDetails.Settings.SetPluginState(WebSettings.PluginState.On);
			wbBlogDetails.Settings.JavaScriptEnabled = true;
			wbBlogDetails.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);

			//Initialize Error Layout
			errorLayout = new ErrorLayout();
		}

		/// <summary>
		/// Setup activity by initializing actionbar,Setting header text
		/// </summary>
		private void SetupActivity()
		{
			GetIntentData();
			subTitleText.Text = Common.GetStringResource(this, Resource.String.str_heading_blog);

			errorLayout.MainErrorLayout = errorLinearLayout;
			errorLayout.ProgressBar = pbrBlogDetailProgress;
			errorLayout.ErrorTitle = errorTitleTextView;
			errorLayout.ErrorSubTitle = errorSubTitleTextView;
		}

		/// <summary>
		/// Get intent data
		/// </summary>
		private void GetIntentData()
		{
			blogId = Intent.GetStringExtra("blogId");
            // Defaults to false, and BlogActivity passes no such extra, so a post opened from the
            // blog list keeps normal Back behaviour.
            handleOnBackClick = Intent.GetBooleanExtra("HandleOnBackClick", false);

            blogDate = Intent.GetStringExtra("blogDate");
		}

		#endregion Helper Methods

		#region Button Events

		/// <summary>
		/// On try again button click on error screen
		/// </summary>
		public async void OnRefreshButtonClick(object sender, EventArgs e)
		{
			// The error layout is hidden before reloading, so a new failure can show it again with
			// fresh text.
			errorLinearLayout.Visibility = ViewStates.Gone;
			await GetBlogDetails();
		}

        /// <summary>
        /// When user press back button
        /// </summary>
        public override void OnBackPressed()
        {
            // With the flag set, Back starts HomeActivity with ClearTask and NewTask, which clears
            // the task so home becomes its root activity; NewTask is also needed because the
            // intent is started from the application context. The base handler is not called in
            // that case.
            if (handleOnBackClick)
            {
                Intent intent = new Intent(Application.Context, typeof(HomeActivity));
                intent.SetFlags(ActivityFlags.ClearTask
                    | ActivityFlags.NewTask);
                StartActivity(intent);
            }
            else
            {
                base.OnBackPressed();
            }
            
        }

        #endregion Button Events

        #region Service Calls

        /// <summary>
        /// Get blog details
        /// </summary>
        private async Task GetBlogDetails()
		{
			string errorSubtitle = "";
			string errorTitle = "";

			try
			{
				pbrBlogDetailProgress.Visibility = ViewStates.Visible;
				// The WebView stays hidden during the fetch and is shown again only after its
				// content has been passed to DisplayBlogData.
				wbBlogDetails.Visibility = ViewStates.Gone;

				var blogFeedDetails = await ContentRepository.GetBlogDetails(blogId);
				// Only the first entry is shown; a null or empty result leaves the WebView hidden
				// and shows no error, because errorSubtitle stays empty.
				if (blogFeedDetails != null && blogFeedDetails.Count > 0)
				{
					DisplayBlogData(blogFeedDetails[0].Title, blogDate, blogFeedDetails[0].Content);
					wbBlogDetails.Visibility = ViewStates.Visible;
				}
				else
				{
					wbBlogDetails.Visibility = ViewStates.Gone;
				}
			}
			catch (TimeoutException)
			{
				errorTitle = Common.GetStringResource(this, Resource.String.str_error_title);
				errorSubtitle = Common.GetStringResource(this, Resource.String.str_network_error_2);
			}
			catch (WebException)
			{
				// The WebException text depends on connectivity: offline gets the no-internet
				// title and subtitle, online gets the generic title with the request-timeout
				// subtitle.
				errorTitle = Common.GetStringResource(this, Resource.String.str_no_internet_error_title);

				if (await Common.IsConnectedToInternet() == false)
				{
					errorSubtitle = Common.GetStringResource(this, Resource.String.str_no_internet_error_subtitle);
				}
				else
				{
					errorTitle = Common.GetStringResource(this, Resource.String.str_error_title);
					errorSubtitle = Common.GetStringResource(this, Resource.String.str_request_timeout_error_subtitle);
				}
			}
			catch (ApplicationException applicationException)
			{
				errorTitle = Common.GetStringResource(this, Resource.String.str_error_title);
				errorSubtitle = applicationException.Message;
			}
			catch
			{
				errorTitle = Common.GetStringResource(this, Resource.String.str_error_title);
				errorSubtitle = Common.GetStringResource(this, Resource.String.str_error_subtitle);
			}

			// The error state is shown only when a subtitle was set, so an ApplicationException
			// with an empty message shows no error screen.
			if (!string.IsNullOrEmpty(errorSubtitle))
			{
				RunOnUiThread(() =>
				{
					Common.HandlePostErrorState(errorLayout, errorTitle, errorSubtitle);
				});
			}

			// The progress bar is hidden both after the success path and after each catch block
			// has set its texts.
			pbrBlogDetailProgress.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Display blog data
		/// </summary>
		/// <param name="title"></param>
		/// <param name="dateTime"></param>
		/// <param name="blogData"></param>
		private void DisplayBlogData(string title, string dateTime, string blogData = "")
        {
            string htmlTitle = "";
            string htmlDate = "";

            // For example, title "T" and date "D" give a 21px title span and a line break, then a
            // 15px date span and two breaks, then the post content.
            if (!string.IsNullOrEmpty(title))
            {
                htmlTitle = "<span style=\"font-size:21px; color:#333333;\">" + title + "</span></br>";
            }

            if (dateTime != null && !string.IsNullOrEmpty(dateTime))
            {
                htmlDate = "<span style=\"font-size:15px; color:#666666;\">" + dateTime + " </span></br></br>";
            }

            // Empty content is replaced by a small placeholder HTML page, so the WebView still
            // shows a message under the title and date.
            if (string.IsNullOrEmpty(blogData))
            {
                blogData = @"<!DOCTYPE html>
					<html>
						<body>
							<div align=""center"">
								Whoops, No blog detail found
							</div>
						</body>
					</html>";
            }

            string htmlContent = htmlTitle + htmlDate + blogData;

            //Hack to show block element
            htmlContent = htmlContent.Replace(@"div class=""blogpageJaltenor blogdetails", @"div class=""blogpageCexblogdetails");

            // If the page html has FB source with // http/https issue then WebView does not render the video correctly.
            // Below code will cleanup the issue.
            if (htmlContent.Contains(@"src=""//www.facebook.com"))
            {
                htmlContent = htmlContent.Replace(@"src=""//www.facebook.com", @"src=""https://www.facebook.com");
            }

            //Cleanup the html data via jsoup library to avoid word wrapping issue
            Document doc = Jsoup.Parse(htmlContent);
			// The stylesheet link is placed before the parsed document; "style.css" resolves
			// against the app's asset folder because of the base URL passed to
			// LoadDataWithBaseURL.
			string htmlData = @"<link rel=""stylesheet"" type=""text/css"" href=""style.css"" />" + doc.ToString();

            RunOnUiThread(() =>
            {
                // The inline img rule scales images down to the view width and centres each one on
                // its own line.
                wbBlogDetails.LoadDataWithBaseURL("file:///android_asset/",
                    "<style>img{display: inline-block;height: auto;max-width: 100%;display: block;margin: 0 auto;}</style>" + htmlData,
                    "text/html", "UTF-8", null);
                // The custom WebViewClient is set after the load call is made and is built with
                // this activity.
                wbBlogDetails.SetWebViewClient(new CustomWebViewClient(this));
            });
        }
        #endregion
    }
}
