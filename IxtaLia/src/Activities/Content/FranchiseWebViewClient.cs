/*
 * Switches four views around a WebView page load. When a page starts, the first view is hidden.
 * When the page finishes, that view is shown again, and after a half-second pause the progress
 * view and error view are hidden and the form view is shown.
 */
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using System.Threading.Tasks;

namespace IxtaLia.Activities.Content
{
	public class FranchiseWebViewClient : WebViewClient
	{
		private readonly View objView;
		private readonly View objprogressBar;
		private readonly View objApplicationForm;
		private readonly View objerrorLayout;

		public FranchiseWebViewClient(View view, View progressBar, View applicationForm, View errorLayout)
		{
			objView = view;
			objprogressBar = progressBar;
			objApplicationForm = applicationForm;
			objerrorLayout = errorLayout;
		}

		public override void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
			objView.Visibility = ViewStates.Gone;
			base.OnPageStarted(view, url, favicon);
		}

		public override async void OnPageFinished(WebView view, string url)
		{
			base.OnPageFinished(view, url);
			objView.Visibility = ViewStates.Visible;
			await Task.Delay(500);
			objprogressBar.Visibility = ViewStates.Gone;
			objApplicationForm.Visibility = ViewStates.Visible;
			objerrorLayout.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// The body is empty, so a failed request changes no view's visibility here.
		/// </summary>
		public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
		{
		}
	}
}
