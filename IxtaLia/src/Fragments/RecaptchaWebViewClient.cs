using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Views;
using Android.Webkit;

namespace IxtaLia.Fragments
{
    /// <summary>
    /// The sign-in form's invisible reCAPTCHA page. The page hands its token out by navigating to
    /// a "gotrecaptchatoken" address; the token goes to the login worker together with whether
    /// the check was for resending the confirmation e-mail, the list LoginUserBW reads. The
    /// activity and background view its callers pass are not needed here.
    /// </summary>
    public class RecaptchaWebViewClient : WebViewClient
    {
        readonly BackgroundWorker backgroundWorker;
        readonly ProgressDialog progressDialog;
        readonly WebView webview;
        readonly bool isResendCall;

        public RecaptchaWebViewClient(Activity activity, BackgroundWorker backgroundWorker, ProgressDialog progressDialog, View backgroundView, WebView webview, bool isResendCall)
        {
            this.backgroundWorker = backgroundWorker;
            this.progressDialog = progressDialog;
            this.webview = webview;
            this.isResendCall = isResendCall;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            if (url.Contains("gotrecaptchatoken"))
            {
                string captchaResponse = url.Substring(url.IndexOf("=", StringComparison.InvariantCultureIgnoreCase) + 1);
                webview.Visibility = ViewStates.Gone;
                if (!backgroundWorker.IsBusy)
                {
                    backgroundWorker.RunWorkerAsync(new List<object> { captchaResponse, isResendCall });
                }
                return true;
            }

            if (progressDialog != null && progressDialog.IsShowing)
            {
                progressDialog.Dismiss();
            }
            return false;
        }
    }
}
