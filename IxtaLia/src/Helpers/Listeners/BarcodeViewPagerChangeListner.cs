/*
 * Restyles the two tabs of a TabLayout whenever its ViewPager settles on a page, swapping green
 * and red background drawables between the first and second tab views. Only OnPageSelected does
 * work; the scroll callbacks are empty.
 */
using System;
using Android.App;
using Android.Graphics;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
namespace IxtaLia.Helpers.Listeners
{
    class BarcodeViewPagerChangeListner : Java.Lang.Object, ViewPager.IOnPageChangeListener
    {
        TabLayout tabLayout;
        Activity currentActivity;
        public BarcodeViewPagerChangeListner(Activity currentActivity, TabLayout tabLayout)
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

            // The TabLayout's first child is the ViewGroup that holds the tab views, so indexes 0
            // and 1 are the first and second tabs. With fewer than two tabs, tabStripBarCode is
            // null.
            Android.Views.View tabStrip = ((Android.Views.ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(0);
            Android.Views.View tabStripBarCode = ((Android.Views.ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(1);

            // Page 0 gives the first tab the green drawable and the second tab the red one, and
            // every other position swaps them. The text colors passed are the same in both
            // branches.
            if (position == 0)
            {
                tabLayout.SetTabTextColors(Color.ParseColor("#9A1111"), Color.ParseColor("#ffffff"));

                tabStrip.SetBackgroundResource(Resource.Drawable.tabLayoutBackgroundGreen);
                tabStripBarCode.SetBackgroundResource(Resource.Drawable.barCodeBackroundRed);
            }
            else
            {
                tabLayout.SetTabTextColors(Color.ParseColor("#9A1111"), Color.ParseColor("#ffffff"));

                tabStrip.SetBackgroundResource(Resource.Drawable.tabLayoutBackgroundRed);
                tabStripBarCode.SetBackgroundResource(Resource.Drawable.barCodeBackroundGreen);

            }
        }
    }
}
