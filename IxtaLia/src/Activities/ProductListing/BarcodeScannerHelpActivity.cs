/*
 * Shows a two-tab screen with a barcode scan page and a help page, using a TabLayout linked to a
 * ViewPager. OnCreate finds the views, creates both fragments, then builds the pager adapter and
 * styles the tabs. The fragments must exist before the adapter is built, and the page-change
 * listener is given the tab layout.
 */
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Google.Android.Material.Tabs;
using IxtaLia.Helpers.Listeners;
using PagerAdapter = AndroidX.ViewPager.Widget.PagerAdapter;
using ViewPager = AndroidX.ViewPager.Widget.ViewPager;

namespace IxtaLia.Activities.ProductListing
{
    [Activity(Label = "BarcodeScannerHelpActivity", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class BarcodeScannerHelpActivity : BaseActivity
    {
        private TabLayout tabLayout;
        private ViewPager viewPager;

        private ScanBarcodeFragment barcodeScanFragment;
        private BarcodeInfoFragment barcodeHelpFragment;

        protected override int layoutResource => Resource.Layout.activity_barcode_scan_help;
        protected override string screenName => "Search Screen";

        // Called when the activity is first created.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            // Must run before SetupActivity, because SetupViewPager adds these fragment fields to
            // the adapter.
            InitVariables();
            SetupActivity();
        }

        private void FindControls()
        {
            tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
        }

        private void SetupActivity()
        {
            if (viewPager != null)
            {
                SetupViewPager(viewPager);
                viewPager.AddOnPageChangeListener(new BarcodeViewPagerChangeListner(this, tabLayout));
            }
            // Runs after the adapter is set, so the tabs are built from the adapter's two pages,
            // which the index-based calls below rely on.
            tabLayout.SetupWithViewPager(viewPager);
            // The TabLayout's first child holds one view per tab; children 0 and 1 get separate
            // backgrounds.
            var tabS1 = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(0);
            var tabS2 = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(1);
            // The first colour is for unselected tab text and the second for the selected tab.
            tabLayout.SetTabTextColors(Color.ParseColor("#9A1111"), Color.ParseColor("#ffffff"));
            tabS1.SetBackgroundResource(Resource.Drawable.jaltenor_red_gradient);
            tabS2.SetBackgroundResource(Resource.Drawable.jaltenor_gray_rounded_bg);
            tabLayout.GetTabAt(0).Select();
            // Overwrites the titles taken from the adapter, using the same string resources.
            tabLayout.GetTabAt(0).SetText(Helpers.Common.GetStringResource(this, Resource.String.jaltenor_product_scan));
            tabLayout.GetTabAt(1).SetText(Helpers.Common.GetStringResource(this, Resource.String.jaltenor_help));
            Window.SetSoftInputMode(SoftInput.StateHidden);
        }

        private void InitVariables()
        {
            barcodeScanFragment = new ScanBarcodeFragment();
            barcodeHelpFragment = new BarcodeInfoFragment();
        }
        private void SetupViewPager(ViewPager viewPgr)
        {
            // The order of adding sets the page index: scan is page 0 and help is page 1, matching
            // the tab indices used in SetupActivity.
            var adapter = new StoreAdapter(SupportFragmentManager);
            adapter.AddFragment(barcodeScanFragment, Resources.GetString(Resource.String.jaltenor_product_scan));
            adapter.AddFragment(barcodeHelpFragment, Resources.GetString(Resource.String.jaltenor_help));
            viewPgr.Adapter = adapter;
        }
    }
}
