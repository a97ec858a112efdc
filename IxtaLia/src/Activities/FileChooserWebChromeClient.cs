/*
 * Routes WebView file-chooser requests to one callback, which gets the value callback plus the
 * accept type and capture strings when the WebView supplies them.
 */
using System;
using Android.Webkit;
using Java.Interop;
using Action = System.Action;

namespace IxtaLia.Activities
{
    internal class FileChooserWebChromeClient : WebChromeClient
    {
        private Action<IValueCallback, Java.Lang.String, Java.Lang.String> callback;
        public FileChooserWebChromeClient(Action<IValueCallback, Java.Lang.String, Java.Lang.String> callback)
        {
            this.callback = callback;
        }

        /// <summary>
        /// Exported so WebView code can call this method by its Java name.
        /// </summary>
        [Export]
        public void openFileChooser(IValueCallback uploadMsg, Java.Lang.String acceptType, Java.Lang.String capture)
        {
            callback(uploadMsg, acceptType, capture);
        }

        public override bool OnShowFileChooser(WebView webView, IValueCallback uploadMsg, FileChooserParams fileChooserParams)
        {
            try
            {
                // This path passes null for accept type and capture, and any exception from the
                // callback is swallowed so the chooser request is still reported as handled.
                callback(uploadMsg, null,null);
            }
            catch (Exception)
            {
            }
            return true;
        }
    }
}
