// Stand-in for android.webkit.WebView and its clients: a page of this machine (http(s) on localhost
// or 127.0.0.1) is fetched with HttpClient, its redirects followed one by one through the
// WebViewClient (ShouldOverrideUrlLoading, OnPageStarted, OnPageFinished, errors); any other address
// is only recorded as the page asked for. HTML given to LoadData/LoadDataWithBaseURL is kept. The
// screen dump shows the page's text; the host can follow a link of it (Phone.Tap with the link's
// text). No script runs, but that of a page using the reCAPTCHA stand-in (Recaptcha.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidStandIn;
using HtmlAgilityPack;

namespace Android.Webkit
{
    public enum ClientError
    {
        HostLookup = -2,
        Timeout = -8
    }

    public enum CacheModes
    {
        Normal = -1
    }

    public class WebSettings : Java.Lang.Object
    {
        public enum PluginState
        {
            On = 0,
            OnDemand = 1
        }

        public enum RenderPriority
        {
            High = 1
        }

        public enum LayoutAlgorithm
        {
            SingleColumn = 1
        }

        internal WebSettings()
        {
        }

        public bool JavaScriptEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public string DefaultTextEncodingName { get; set; }
        public CacheModes CacheMode { get; set; }

        public void SetPluginState(PluginState state)
        {
        }

        public void SetRenderPriority(RenderPriority priority)
        {
        }

        public void SetLayoutAlgorithm(LayoutAlgorithm l)
        {
        }

        public void SetSupportMultipleWindows(bool support)
        {
        }

        public void SetEnableSmoothTransition(bool enable)
        {
        }

        public void SetAppCacheEnabled(bool flag)
        {
        }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    // A request of the page (the stand-in loads only the page itself, no parts of it).
    public interface IWebResourceRequest
    {
    }

    internal sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        internal WebResourceResponse()
        {
        }
    }

    public class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(ClientError code, string description)
        {
            ErrorCode = code;
            Description = description;
        }

        internal ClientError ErrorCode { get; }

        internal string Description { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }

        public virtual bool ShouldOverrideKeyEvent(WebView view, KeyEvent e)
        {
            return false;
        }

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnLoadResource(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }

        // The newer form; for the page itself it hands on to the older one, as Android does.
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            OnReceivedError(view, error.ErrorCode, error.Description, view.Url);
        }

        // A page whose certificate failed: cancelled unless the client says otherwise. (The
        // stand-in fetches only pages of this machine: none fails so.)
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            handler.Cancel();
        }

        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public abstract class FileChooserParams : Java.Lang.Object
        {
            internal FileChooserParams()
            {
            }

            // The files a file chooser activity returned: its intent's address; null when it was
            // cancelled or returned none.
            public static Android.Net.Uri[] ParseResult(int resultCode, Intent data)
            {
                if (resultCode != (int)Android.App.Result.Ok || data?.Data == null)
                {
                    return null;
                }
                return new[] { data.Data };
            }
        }

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            return false;
        }
    }

    // What a client does with a page whose certificate failed: the load is cancelled.
    public class SslErrorHandler : Java.Lang.Object
    {
        internal SslErrorHandler()
        {
        }

        public void Cancel()
        {
        }
    }

    public sealed class CookieManager : Java.Lang.Object
    {
        CookieManager()
        {
        }

        public static CookieManager Instance { get; } = new CookieManager();

        internal CookieContainer Cookies { get; } = new CookieContainer();

        public void SetAcceptThirdPartyCookies(WebView webview, bool accept)
        {
        }
    }

    public class WebView : ViewGroup
    {
        const int MaxRedirects = 20;

        WebViewClient client = new WebViewClient();
        readonly List<string> history = new List<string>();
        int loads;

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        internal string Url { get; private set; }

        // The page's HTML as loaded (null while none is).
        internal string Html { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client ?? new WebViewClient();
        }

        public void SetWebChromeClient(WebChromeClient client)
        {
        }

        public void LoadUrl(string url)
        {
            Navigate(url, false, null);
        }

        // Loads url with a POST of the form data given.
        public void PostUrl(string url, byte[] postData)
        {
            Navigate(url, false, postData);
        }

        // As on Android, the page's address is a data: URL of it (not about:blank, which is the
        // address of LoadDataWithBaseURL without a base). Data in "base64" encoding is decoded.
        public void LoadData(string data, string mimeType, string encoding)
        {
            if (encoding == "base64")
            {
                LoadDataWithBaseURL("data:" + mimeType + ";base64," + data, System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data)), mimeType, null, null);
                return;
            }
            LoadDataWithBaseURL("data:" + mimeType + "," + Uri.EscapeDataString(data ?? ""), data, mimeType, encoding, null);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            int load = ++loads;
            string url = baseUrl ?? "about:blank";
            UiLooper.Instance.Post(() =>
            {
                if (load != loads)
                {
                    return;
                }
                Url = url;
                client.OnPageStarted(this, url, null);
                Html = data;
                if (Settings.JavaScriptEnabled)
                {
                    Recaptcha.Run(this, data);
                }
                client.OnPageFinished(this, url);
            }, 0, this);
        }

        // The page's script goes to url (window.location): the client hears it first.
        internal void NavigateFromPage(string url)
        {
            Navigate(url, true, null);
        }

        public bool CanGoBack()
        {
            return history.Count > 1;
        }

        public void GoBack()
        {
            if (CanGoBack())
            {
                history.RemoveAt(history.Count - 1);
                string previous = history[history.Count - 1];
                history.RemoveAt(history.Count - 1);
                LoadUrl(previous);
            }
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        public void Destroy()
        {
            loads++;
            UiLooper.Instance.RemoveAll(this);
        }

        // The host taps a link of the page: the client may take it (ShouldOverrideUrlLoading), else
        // the web view loads it.
        internal bool FollowLink(string text)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(Html ?? "");
            var link = doc.DocumentNode.Descendants("a").FirstOrDefault(a => WebUtility.HtmlDecode(a.InnerText).Trim() == text);
            string href = link?.GetAttributeValue("href", null);
            if (href == null)
            {
                return false;
            }
            string target = Url != null && Uri.TryCreate(new Uri(Url, UriKind.Absolute), href, out var absolute) ? absolute.ToString() : href;
            Navigate(target, true, null);
            return true;
        }

        internal static bool IsLocal(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && (uri.Scheme == "http" || uri.Scheme == "https")
                && (uri.Host == "localhost" || uri.Host == "127.0.0.1");
        }

        // Loads url (asked by the user when byUser: the client may take it first; posting the
        // form data when given), following redirects: each new address goes to
        // ShouldOverrideUrlLoading first, and is fetched with GET.
        void Navigate(string url, bool byUser, byte[] postData)
        {
            int load = ++loads;
            UiLooper.Instance.Post(async () =>
            {
                if (load != loads || (byUser && client.ShouldOverrideUrlLoading(this, url)))
                {
                    return;
                }
                for (int hop = 0; hop < MaxRedirects; hop++)
                {
                    Url = url;
                    history.Add(url);
                    if (!IsLocal(url))
                    {
                        Device.OpenExternal("WEB " + url);
                        return;
                    }
                    client.OnPageStarted(this, url, null);
                    HttpResponseMessage response;
                    string body;
                    try
                    {
                        var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                        if (postData != null)
                        {
                            request.Content = new ByteArrayContent(postData);
                            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                            postData = null;
                        }
                        response = await Http.SendAsync(request);
                        body = await response.Content.ReadAsStringAsync();
                    }
                    catch (Exception e)
                    {
                        if (load == loads)
                        {
                            bool timeout = e is TaskCanceledException;
                            client.OnReceivedError(this, new WebResourceRequest(), new WebResourceError(timeout ? ClientError.Timeout : ClientError.HostLookup, e.Message));
                            client.OnPageFinished(this, url);
                        }
                        return;
                    }
                    if (load != loads)
                    {
                        return;
                    }
                    int status = (int)response.StatusCode;
                    if (status >= 300 && status < 400 && response.Headers.Location != null)
                    {
                        string next = new Uri(new Uri(url), response.Headers.Location).ToString();
                        if (client.ShouldOverrideUrlLoading(this, next))
                        {
                            return;
                        }
                        url = next;
                        continue;
                    }
                    Html = body;
                    if (status >= 400)
                    {
                        client.OnReceivedHttpError(this, new WebResourceRequest(), new WebResourceResponse());
                    }
                    client.OnPageFinished(this, url);
                    return;
                }
            }, 0, this);
        }

        static readonly HttpClient Http = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            CookieContainer = CookieManager.Instance.Cookies
        })
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        internal override string DescribeState()
        {
            return Html == null ? (Url == null ? null : "url=" + Url) : "page=" + Widget.TextView.Quote(PageText());
        }

        internal string PageText()
        {
            return Text.Html.FromHtml(Html).ToString();
        }

        internal IEnumerable<string> LinkTexts
        {
            get
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(Html ?? "");
                return doc.DocumentNode.Descendants("a").Where(a => a.GetAttributeValue("href", null) != null).Select(a => WebUtility.HtmlDecode(a.InnerText).Trim()).Where(t => t.Length > 0);
            }
        }
    }
}
