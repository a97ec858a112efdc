// Stand-in for Square's Picasso (Square.Picasso): loads a picture from a URL into an ImageView.
// The stand-in phone draws nothing and fetches no pictures: the placeholder shows at once, then
// the ImageView keeps the picture's URL (the screen dump shows it) and the callback hears success,
// on the UI thread after the current work. A URL that is not an absolute http(s), file or content
// address fails: the error drawable shows and the callback hears the error.
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidStandIn;

namespace Square.Picasso
{
    public interface ICallback
    {
        void OnSuccess();

        void OnError(Java.Lang.Exception e);
    }

    public sealed class Picasso : Java.Lang.Object
    {
        Picasso()
        {
        }

        static readonly Picasso instance = new Picasso();

        public static Picasso Get()
        {
            return instance;
        }

        public RequestCreator Load(string path)
        {
            if (path != null && path.Trim().Length == 0)
            {
                throw new Java.Lang.IllegalArgumentException("Path must not be empty.");
            }
            return new RequestCreator(path);
        }
    }

    public sealed class RequestCreator : Java.Lang.Object
    {
        readonly string url;
        int placeholder;
        int error;

        internal RequestCreator(string url)
        {
            this.url = url;
        }

        public RequestCreator Placeholder(int placeholderResId)
        {
            placeholder = placeholderResId;
            return this;
        }

        public RequestCreator Error(int errorResId)
        {
            error = errorResId;
            return this;
        }

        public void Into(ImageView target)
        {
            Into(target, null);
        }

        public void Into(ImageView target, ICallback callback)
        {
            if (UiLooper.Instance != null && !UiLooper.Instance.IsCurrentThread)
            {
                throw new Java.Lang.RuntimeException("Method call should happen from the main thread.");
            }
            target.SetImageResource(placeholder);
            if (url == null)
            {
                return;
            }
            target.LoadToken = this;
            UiLooper.Instance.Post(() =>
            {
                // A newer load into the same view replaces this one.
                if (target.LoadToken != this)
                {
                    return;
                }
                target.LoadToken = null;
                if (IsLoadable(url))
                {
                    target.SetImageUrl(url);
                    callback?.OnSuccess();
                }
                else
                {
                    target.SetImageResource(error);
                    callback?.OnError(new Java.Lang.Exception("Unrecognized type of request: " + url));
                }
            }, 0, null);
        }

        // The picture, waited for: off the UI thread only. A blank picture stands for it.
        public Bitmap Get()
        {
            if (UiLooper.Instance != null && UiLooper.Instance.IsCurrentThread)
            {
                throw new Java.Lang.RuntimeException("Method call should not happen from the main thread.");
            }
            if (url == null)
            {
                return null;
            }
            if (!IsLoadable(url))
            {
                throw new Java.Lang.Exception("Unrecognized type of request: " + url);
            }
            return Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
        }

        static bool IsLoadable(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https" || uri.Scheme == "file" || uri.Scheme == "content");
        }
    }
}
