/*
 * Hosts a two-tab store screen: a view pager holds an all-stores fragment at index 0 and a nearby
 * fragment at index 1, and a tab layout mirrors the pager. OnCreate must find the views, then
 * create the fragments, then wire the pager and tabs, because each step uses what the one before
 * it built. Intent extras choose the first tab and whether Back returns to the home screen.
 * Results from the location-settings request go to the nearby fragment or switch the screen back
 * to the all-stores tab.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Listeners;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager.Widget;

namespace IxtaLia.Activities
{
    [Activity(Label = "", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AvailableStoresActivity : BaseActivity
    {
        TabLayout tabLayout;
        ViewPager viewPager;

        AllStoreFragment allStoreFragment;
        NearByFragment nearByFragment;

        /// <summary>
        /// Request code matched in OnActivityResult; it must equal the code used when the
        /// location-settings request is started.
        /// </summary>
        public int REQUEST_CHECK_SETTINGS = 1;
        public int RequestLocationId;
        public int openNearbyFragment;
        public bool handleOnBackClick;

        protected override int layoutResource => Resource.Layout.activity_available_stores;

        protected override string screenName => "Stores Screen";

        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            FindControls();
            InitVariables();
            SetupActivity();
        }

        void FindControls()
        {
            tabLayout = FindViewById<TabLayout>(Resource.Id.activity_stores_tablayout);
            viewPager = FindViewById<ViewPager>(Resource.Id.activity_stores_viewpager);
        }

        /// <summary>
        /// Must run before SetupActivity, because SetupViewPager adds these instances to the
        /// adapter and OnActivityResult later calls the same nearby instance.
        /// </summary>
        void InitVariables()
        {
            allStoreFragment = new AllStoreFragment();
            nearByFragment = new NearByFragment();
        }

        void SetupActivity()
        {
            // When the extra is missing this is -1, so only an explicit 1 opens the Nearby tab and
            // anything else selects All Stores.
            openNearbyFragment = Intent.GetIntExtra("openNearbyFragment", -1);

            if (viewPager != null)
            {
                SetupViewPager(viewPager);
                viewPager.AddOnPageChangeListener(new StoreViewPagerOnChangeListener(this, tabLayout));
            }

            handleOnBackClick = Intent.GetBooleanExtra("HandleOnBackClick", false);

            // Tab indices 0 and 1 below assume the two fragments were added in the order used by
            // SetupViewPager.
            tabLayout.SetupWithViewPager(viewPager);
            // Reaches into the tab strip's child views to give the first and second tabs different
            // background drawables.
            var tab = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(0);
            var tab2 = ((ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(1);
            tabLayout.SetTabTextColors(Color.ParseColor("#ffffff"), Color.ParseColor("#9A1111"));
            tab.SetBackgroundResource(Resource.Drawable.tabLayoutSelectedBgStores);
            tab2.SetBackgroundResource(Resource.Drawable.tabLayoutUnSelectedBgStores);
            tabLayout.GetTabAt(0).SetText(Helpers.Common.GetStringResource(this, Resource.String.Food_titletextview_All_Stores));
            tabLayout.GetTabAt(1).SetText(Helpers.Common.GetStringResource(this, Resource.String.Food_titletextview_Nearby));

            Window.SetSoftInputMode(SoftInput.StateHidden);

            if (openNearbyFragment == 1)
            {
                tabLayout.GetTabAt(1).Select();
                return;
            }
            tabLayout.GetTabAt(0).Select();
        }

        public override void OnBackPressed()
        {
            // When set, Back starts HomeActivity as a new task and clears the existing task stack
            // instead of only closing this screen.
            if (handleOnBackClick)
            {
                Intent intent = new Intent(Application.Context, typeof(HomeActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
                return;
            }
            base.OnBackPressed();
        }

        public void SelectAllStoresTabs()
        {
            tabLayout.GetTabAt(0).Select();
        }

        private void SetupViewPager(ViewPager viewPgr)
        {
            StoreAdapter adapter = new StoreAdapter(SupportFragmentManager);
            // Adapter order fixes the tab order, so All Stores is index 0 and Nearby is index 1.
            adapter.AddFragment(allStoreFragment, Resources.GetString(Resource.String.Food_titletextview_All_Stores));
            adapter.AddFragment(nearByFragment, Resources.GetString(Resource.String.Food_titletextview_Nearby));
            viewPgr.Adapter = adapter;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == REQUEST_CHECK_SETTINGS)
            {
                switch (resultCode)
                {
                    case Result.Ok:
                        nearByFragment.SetupLocationIdentification();
                        break;
                    // A cancelled settings request hides the nearby fragment's progress dialog and
                    // moves the user back to the All Stores tab.
                    case Result.Canceled:
                        nearByFragment.hideProgressDialog();
                        tabLayout.GetTabAt(0).Select();
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
