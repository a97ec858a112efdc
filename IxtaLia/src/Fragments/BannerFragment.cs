/*
 * A fragment that shows one banner image. SetImageList must store the URL before the view is
 * created. OnCreateView picks a tablet or phone layout, rewrites the URL into escaped form and
 * loads it through ImageLoadHelper, with one drawable as both placeholder and error image.
 * OnDestroyView drops the bitmap, and OnPause cancels any pending toast.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using IxtaLia.Helpers;
using Java.Lang;
using Square.Picasso;
using Uri = System.Uri;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace IxtaLia.Fragments
{
    public class BannerFragment : Fragment
    {
        /// <summary>
        /// A Picasso callback. On error it starts the same load again through ImageLoadHelper with
        /// the same fallback drawable, and on success it does nothing.
        /// </summary>
        public class ImageLoadingClass : Object, ICallback
        {
            private string imageURL;
            private Context context;
            private ImageView bannerImageView;

            public ImageLoadingClass(string imageURL, Context context, ImageView bannerImageView)
            {
                this.imageURL = imageURL;
                this.context = context;
                this.bannerImageView = bannerImageView;
            }

            public void OnError(Java.Lang.Exception p0)
            {
                ImageLoadHelper.GetInstance().ImageLoad(imageURL, Resource.Drawable.quicksales_list_header, Resource.Drawable.quicksales_list_header, bannerImageView, JalteNorContent.Utils.Enumeration.CXImageType.MyJalteNorHomeHeroBanner);
            }

            public void OnSuccess()
            {
            }
        }
        ImageView bannerImageView = null;
        private string imageURL;

        public void SetImageList(string imageURL)
        {
            this.imageURL = imageURL;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view;
            // A smallest screen width of 600dp or more selects the tablet layout, so the choice
            // stays the same in both orientations.
            if (Activity.Resources.Configuration.SmallestScreenWidthDp >= 600)
            {
                view = inflater.Inflate(Resource.Layout.banner_home_image_tablet, container, false);
            }
            else
            {
                view = inflater.Inflate(Resource.Layout.banner_home_image, container, false);
            }
            bannerImageView = view.FindViewById<ImageView>(Resource.Id.bannerImageView);

            // A null or relative URL makes the Uri constructor throw. The empty catch then keeps
            // the original string, which is still passed to the loader.
            try
            {
                // https://stackoverflow.com/questions/38276355/picasso-say-no-image-present-in-cache-for-uri-uri
                Uri uri = new Uri(imageURL);

                imageURL = uri.GetComponents(System.UriComponents.PathAndQuery | System.UriComponents.SchemeAndServer, System.UriFormat.UriEscaped);
            }
            catch (System.Exception)
            {
            }

            ImageLoadHelper.GetInstance().ImageLoad(imageURL, Resource.Drawable.quicksales_list_header, Resource.Drawable.quicksales_list_header, bannerImageView, JalteNorContent.Utils.Enumeration.CXImageType.MyJalteNorHomeHeroBanner);

            return view;
        }

        public override void OnPause()
        {
            Common.CancelToast();
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (bannerImageView != null)
            {
                // Clearing the image releases the banner bitmap once the view is torn down.
                bannerImageView.SetImageBitmap(null);
            }
        }
    }
}
