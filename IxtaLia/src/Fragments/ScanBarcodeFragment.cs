/*
 * Shows three barcode-scanner help images, choosing their resolution from the device's screen
 * density and building the second and third image addresses from the current country code. When
 * the view is created, the layout is inflated, the three image views are looked up, and
 * InitVariables then hands each address and its target view to the shared image-loading helper.
 * The density lookup reads the hosting activity's resources, so image setup works only while the
 * fragment is attached, as it is during OnCreateView.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxtaLia.Helpers;

namespace IxtaLia.Fragments
{
    public class ScanBarcodeFragment : AndroidX.Fragment.App.Fragment
    {
        View fragmentView;
        /// <summary>
        /// Holds the fragment arguments, copied once in OnCreate.
        /// </summary>
        Bundle bundle;
        /// <summary>
        /// Changes only as a side effect of reading UserVisibleHint, never when the hint is set.
        /// </summary>
        bool isFragmentVisible = false;
        bool identifyLocationCalled = false;
        bool isMapVisible = false;
        ProgressDialog progressDialog;
        ImageView barcodeImage3;
        ImageView barcodeImage2;
        ImageView barcodeImage1;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Arguments are copied only while bundle is still null, so a value already held by
            // this instance is kept.
            if (bundle == null)
            {
                bundle = Arguments;
            }
        }

        public override bool UserVisibleHint
        {
            get
            {
                // The setter below does not update isFragmentVisible, so the field keeps its old
                // value until the next read.
                isFragmentVisible = base.UserVisibleHint;
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // With a null parent the view is not attached here, and the root's layout params are
            // not resolved against container; the fragment manager attaches the returned view.
            fragmentView = inflater.Inflate(Resource.Layout.OnBoardingMapFragment, null);
            // The image views must be found before InitVariables passes them to the loader;
            // reversing these calls would hand it null views.
            FindControls();
            InitVariables();
            return fragmentView;
        }
        void FindControls()
        {
            barcodeImage2 = fragmentView.FindViewById<ImageView>(Resource.Id.barcodeImage2);
            barcodeImage3 = fragmentView.FindViewById<ImageView>(Resource.Id.barcodeImage3);
            barcodeImage1 = fragmentView.FindViewById<ImageView>(Resource.Id.barcodeImage1);
        }
        void InitVariables()
        {
            string imgUrl1 = "";
            string imgUrl2 = "";
            string imgUrl3 = "";
            // An empty density string skips all three image loads.
            if (!string.IsNullOrEmpty(getDeviceDensityString().ToString()))
            {
                // ldpi is not listed, so it falls to the last branch along with xxhdpi and gets
                // the 3x country images.
                if (getDeviceDensityString().Equals("mdpi") || getDeviceDensityString().Equals("hdpi"))
                {
                    // The first address is fixed, while the other two insert the country code
                    // twice, lower-cased in the host and upper-cased in the file name. For
                    // example, a code of "De" gives "de" in the host and "DE" in the name.
                    imgUrl1 = "https://uk.static.shop.example/mobile_images/barcodeScanner_1_1x.png";
                    imgUrl2 = "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/mobile_images/barcodeScanner_2_" + IxtaLialication.Current.CountryCode.ToUpper() + "_1x.png";
                    imgUrl3 = "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/mobile_images/barcodeScanner_3_" + IxtaLialication.Current.CountryCode.ToUpper() + "_1x.png";
                }
                else if (getDeviceDensityString().Equals("xhdpi"))
                {
                    imgUrl1 = "https://uk.static.shop.example/mobile_images/barcodeScanner_1_2x.png";
                    imgUrl2 = "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/mobile_images/barcodeScanner_2_" + IxtaLialication.Current.CountryCode.ToUpper() + "_2x.png";
                    imgUrl3 = "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/mobile_images/barcodeScanner_3_" + IxtaLialication.Current.CountryCode.ToUpper() + "_2x.png";
                }
                else
                {
                    // The first image keeps its 2x file here while the other two switch to 3x.
                    imgUrl1 = "https://uk.static.shop.example/mobile_images/barcodeScanner_1_2x.png";
                    imgUrl2 = "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/mobile_images/barcodeScanner_2_" + IxtaLialication.Current.CountryCode.ToUpper() + "_3x.png";
                    imgUrl3 = "https://" + IxtaLialication.Current.CountryCode.ToLower() + ".static.shop.example/mobile_images/barcodeScanner_3_" + IxtaLialication.Current.CountryCode.ToUpper() + "_3x.png";
                }
                // Each address is checked on its own, so an empty one skips only its own image
                // view.
                if (!string.IsNullOrEmpty(imgUrl1))
                {
                    ImageLoadHelper.GetInstance().ImageLoad(imgUrl1, barcodeImage1);
                }
                if (!string.IsNullOrEmpty(imgUrl2))
                {
                    ImageLoadHelper.GetInstance().ImageLoad(imgUrl2, barcodeImage2);
                }
                if (!string.IsNullOrEmpty(imgUrl3))
                {
                    ImageLoadHelper.GetInstance().ImageLoad(imgUrl3, barcodeImage3);
                }
            }
        }
        /// <summary>
        /// Maps the screen density to a bucket name: "ldpi", "mdpi", "hdpi", "xhdpi" or "xxhdpi".
        /// Any unlisted density above Xhigh returns "xxhdpi", any other returns "xhdpi". This reads Activity, so it needs the
        /// fragment to be attached.
        /// </summary>
        public string getDeviceDensityString()
        {
            string density = "";
            switch (Activity.Resources.DisplayMetrics.DensityDpi)
            {
                case Android.Util.DisplayMetricsDensity.Low:
                    density = "ldpi";
                    break;
                case Android.Util.DisplayMetricsDensity.Medium:
                    density = "mdpi";
                    break;
                case Android.Util.DisplayMetricsDensity.High:
                    density = "hdpi";
                    break;
                case Android.Util.DisplayMetricsDensity.D260:
                case Android.Util.DisplayMetricsDensity.D280:
                case Android.Util.DisplayMetricsDensity.D300:
                case Android.Util.DisplayMetricsDensity.Xhigh:
                    density = "xhdpi";
                    break;
                case Android.Util.DisplayMetricsDensity.D340:
                case Android.Util.DisplayMetricsDensity.D360:
                case Android.Util.DisplayMetricsDensity.D400:
                case Android.Util.DisplayMetricsDensity.D420:
                case Android.Util.DisplayMetricsDensity.D440:
                case Android.Util.DisplayMetricsDensity.Xxhigh:
                    density = "xxhdpi";
                    break;
                default:
                    // Densities without a case are split at Xhigh (320 dpi). For example, 560 is
                    // above it and gives "xxhdpi", while 213 is below it and gives "xhdpi".
                    density = Activity.Resources.DisplayMetrics.DensityDpi > Android.Util.DisplayMetricsDensity.Xhigh ? "xxhdpi" : "xhdpi";
                    break;
            }
            return density;
        }

    }
}
