// Stand-in for Google's reCAPTCHA script (www.google.com/recaptcha/api.js) in a web view's page, which
// can't be had here: a page that loads it with JavaScript on gets a small grecaptcha (render,
// execute, reset, getResponse) that hands every widget's callback a token at once, as an invisible
// check that passes does. The page's own inline script runs in Jint, then the function named by the
// script's onload parameter; the page going to another address (window.location) is a navigation
// of the web view, which its client hears first. Other pages keep running no script.
using System;
using System.Linq;
using System.Net;
using HtmlAgilityPack;
using Jint;

namespace Android.Webkit
{
    internal static class Recaptcha
    {
        const string Script = "www.google.com/recaptcha/api.js";

        const string Api = @"
var window = this;
var console = { log: function () {} };
Object.defineProperty(window, 'location', { get: function () { return ''; }, set: function (url) { __navigate(String(url)); } });
var grecaptcha = {
    widgets: [],
    render: function (parameters) { this.widgets.push(parameters); return this.widgets.length - 1; },
    execute: function (id) { var w = this.widgets[id || 0]; if (w && w.callback) { w.callback(__token()); } },
    reset: function () {},
    getResponse: function () { return ''; }
};";

        // Runs the page of view when it loads the reCAPTCHA script.
        internal static void Run(WebView view, string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html ?? "");
            var scripts = doc.DocumentNode.Descendants("script").ToList();
            var api = scripts.Select(s => s.GetAttributeValue("src", "").Trim()).FirstOrDefault(src => src.Contains(Script));
            if (api == null)
            {
                return;
            }
            try
            {
                var engine = new Engine();
                engine.SetValue("__navigate", new Action<string>(view.NavigateFromPage));
                engine.SetValue("__token", new Func<string>(() => "recaptcha-" + Guid.NewGuid().ToString("N")));
                engine.Execute(Api);
                foreach (var script in scripts.Where(s => string.IsNullOrEmpty(s.GetAttributeValue("src", null))))
                {
                    engine.Execute(WebUtility.HtmlDecode(script.InnerText));
                }
                string onload = new Uri(api.StartsWith("http") ? api : "https://" + api).Query.TrimStart('?').Split('&')
                    .Select(p => p.Split('=', 2)).Where(p => p[0] == "onload" && p.Length == 2).Select(p => p[1]).FirstOrDefault();
                if (!string.IsNullOrEmpty(onload))
                {
                    engine.Invoke(onload);
                }
            }
            catch (Exception e) when (e is Jint.Runtime.JavaScriptException || e is Acornima.ParseErrorException)
            {
                // A script error stops the page's script, as in a browser; the page stays.
            }
        }
    }
}
