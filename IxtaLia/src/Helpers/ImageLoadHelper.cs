using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using RalriLin.Entities;
using Square.Picasso;

namespace IxtaLia.Helpers
{
    /// <summary>
    /// Loads pictures into image views through Picasso, with a drawable to show while loading and
    /// one for a failed load. The overloads take the picture kinds the screens name (an int image
    /// type, an order tracking size, a hero banner, a priority); the picture is loaded as it comes
    /// whatever the kind.
    /// </summary>
    public class ImageLoadHelper
    {
        private static ImageLoadHelper instance;

        private ImageLoadHelper()
        {
        }

        public static ImageLoadHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new ImageLoadHelper();
            }
            return instance;
        }

        public void ImageLoad(string url, ImageView imageView)
        {
            Load(url, 0, 0, imageView, null);
        }

        public void ImageLoad(string url, int errorImage, int placeholderImage, ImageView imageView)
        {
            Load(url, errorImage, placeholderImage, imageView, null);
        }

        public void ImageLoad(string url, int errorImage, int placeholderImage, ImageView imageView, int imageType)
        {
            Load(url, errorImage, placeholderImage, imageView, null);
        }

        public void ImageLoad(string url, int errorImage, int placeholderImage, ImageView imageView, ImageLoadSize imageLoadSize)
        {
            Load(url, errorImage, placeholderImage, imageView, null);
        }

        public void ImageLoad(string url, int errorImage, int placeholderImage, ImageView imageView, JalteNorContent.Utils.Enumeration.CXImageType imageType)
        {
            Load(url, errorImage, placeholderImage, imageView, null);
        }

        public void ImageLoad(string url, int errorImage, int placeholderImage, ImageView imageView, Priority priority)
        {
            Load(url, errorImage, placeholderImage, imageView, null);
        }

        public void ImageLoad(string url, int errorImage, int placeholderImage, ImageView imageView, ICallback callback, int imageType)
        {
            Load(url, errorImage, placeholderImage, imageView, callback);
        }

        public void ImageLoad(string url, int errorImage, int placeholderImage, ImageView imageView, ICallback callback, Priority priority)
        {
            Load(url, errorImage, placeholderImage, imageView, callback);
        }

        public void ImageLoad(string url, JaltenorEcomPlatformDrawable errorImage, JaltenorEcomPlatformDrawable placeholderImage, ImageView imageView, ICallback callback, int imageType)
        {
            Load(url, (int)errorImage, (int)placeholderImage, imageView, callback);
        }

        /// <summary>
        /// The store pictures of the doorstep list use one drawable both while loading and on
        /// failure.
        /// </summary>
        public void ImageLoadDoorStep(string url, int placeholderImage, ImageView imageView, ICallback callback, int imageType)
        {
            Load(url, placeholderImage, placeholderImage, imageView, callback);
        }

        /// <summary>
        /// The address of a box's picture on the static image host: the host from the settings
        /// and the box's image name of the size asked for (0 large, 1 medium, 2 small), found by
        /// its "_l", "_m" or "_s" part. The boxes, basket items, favourites and order lines that
        /// callers pass all carry ImageNames; some carry the medium name alone, as
        /// mediumImageNames.
        /// </summary>
        public string GetWest10ImageURL(object item, int size = 1)
        {
            var imageNames = item.GetType().GetProperty("ImageNames")?.GetValue(item) as IEnumerable<string>;
            var mediumImageName = item.GetType().GetProperty("mediumImageNames")?.GetValue(item) as string;
            string sizePart = size == 0 ? "_l" : (size == 2 ? "_s" : "_m");

            string imageName = imageNames?.FirstOrDefault(name => name != null && name.IndexOf(sizePart, StringComparison.OrdinalIgnoreCase) >= 0);
            if (imageName == null && size == 1)
            {
                imageName = mediumImageName;
            }
            imageName = imageName ?? imageNames?.FirstOrDefault() ?? mediumImageName;
            return IxtaLialication.Current.AppSettings.staticImageBaseUrl + imageName;
        }

        /// <summary>
        /// An empty address shows the error drawable straight away. A drawable id of 0 means the
        /// caller gave none.
        /// </summary>
        private void Load(string url, int errorImage, int placeholderImage, ImageView imageView, ICallback callback)
        {
            if (imageView == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(url))
            {
                if (errorImage != 0)
                {
                    imageView.SetImageResource(errorImage);
                }
                return;
            }

            var request = Picasso.Get().Load(url);
            if (placeholderImage != 0)
            {
                request = request.Placeholder(placeholderImage);
            }
            if (errorImage != 0)
            {
                request = request.Error(errorImage);
            }
            if (callback != null)
            {
                request.Into(imageView, callback);
            }
            else
            {
                request.Into(imageView);
            }
        }
    }

    /// <summary>
    /// Drawables that stand in for the pictures of the sell checkout while they load.
    /// </summary>
    public enum JaltenorEcomPlatformDrawable
    {
        zeroir14_banner_earlybird_ph_635x462 = Resource.Drawable.zeroir14_banner_earlybird_ph_635x462
    }
}

namespace IxtaLia
{
    /// <summary>
    /// How urgently a picture is wanted.
    /// </summary>
    public enum Priority
    {
        MEDIUM
    }

    /// <summary>
    /// The kinds of content pictures.
    /// </summary>
    public static class JalteNorContent
    {
        public static class Utils
        {
            public static class Enumeration
            {
                public enum CXImageType
                {
                    MyJalteNorHomeHeroBanner
                }
            }
        }
    }
}
