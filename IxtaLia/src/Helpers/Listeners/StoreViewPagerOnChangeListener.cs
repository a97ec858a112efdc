/*
 * Recolors the first two tabs of a TabLayout when its ViewPager selects a page, alternating green
 * and red background drawables between them. The listener holds the TabLayout passed to the
 * constructor, and only OnPageSelected reacts; scrolling changes nothing.
 */
using System;
using Android.App;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
namespace IxtaLia.Helpers.Listeners
{
    class StoreViewPagerOnChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
    {
        TabLayout tabLayout;
        Activity currentActivity;
       

        public StoreViewPagerOnChangeListener(Activity currentActivity, TabLayout tabLayout)
        {
            this.tabLayout = tabLayout;
            this.currentActivity = currentActivity;
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        public void OnPageScrollStateChanged(int state)
        {

        }

        public void OnPageSelected(int position)
        {
            var BarcodeColor = position == 0 ? Color.ParseColor("#689F38") : Color.ParseColor("#9A1111");
            var BarcodeColorPixel = position == 0 ? Color.ParseColor("#4e891a") : Color.ParseColor("#700E0C");

            // GetChildAt(0) on the TabLayout yields the ViewGroup containing the tab views, whose
            // children 0 and 1 are the two tabs. At least two tabs must exist for the second
            // lookup to return a view.
            Android.Views.View tabStrip = ((Android.Views.ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(0);
            Android.Views.View tabStripBarCode = ((Android.Views.ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(1);

            if (position == 0)
            {
                // SetTabTextColors takes the unselected color first and the selected color second,
                // so the selected tab text always uses the second value here, in either branch.
                tabLayout.SetTabTextColors(Color.ParseColor("#ffffff"), Color.ParseColor("#9A1111"));
                tabStrip.SetBackgroundResource(Resource.Drawable.tabLayoutBackgroundGreen);
              
                tabStripBarCode.SetBackgroundResource(Resource.Drawable.barCodeBackroundRed);
            }
            else
            {
                tabLayout.SetTabTextColors(Color.ParseColor("#ffffff"), Color.ParseColor("#9A1111"));

              
                // Any position other than 0 takes this branch, so a third page would get the same
                // red first tab and green second tab as page 1.
                tabStrip.SetBackgroundResource(Resource.Drawable.tabLayoutBackgroundRed);
                tabStripBarCode.SetBackgroundResource(Resource.Drawable.barCodeBackroundGreen);

            }
        }
    }
}
