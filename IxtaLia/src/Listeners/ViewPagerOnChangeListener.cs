/*
 * Keeps the basket screen's tabs, toolbar and status bar colored to match the selected ViewPager
 * page. Only OnPageSelected has a body: it picks colors for the page, sets tab text colors and
 * per-tab backgrounds, and, when a BasketActivity was passed in, reports the new basket type to
 * it. Tab views are looked up by index inside the TabLayout's first child on every selection, so
 * the strip must already hold tabs at those indexes.
 */
using System;
using Android;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using IxtaLia.Activities;
using IxtaLia.Helpers.Models;
using Google.Android.Material.Tabs;

namespace IxtaLia.Listeners
{
    /// <summary>
    /// Deriving from Java.Lang.Object lets the instance be handed to the Java ViewPager as its
    /// listener.
    /// </summary>
    public class ViewPagerOnChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
    {
        private TabLayout tabLayout;
        private Toolbar toolbar;
        private Activity currentActivity;


        private bool userScrollChange = false;

		/// <summary>
		/// Optional; when null, a page change only updates colors and backgrounds.
		/// </summary>
		readonly BasketActivity ActivityContext; 

        public ViewPagerOnChangeListener(Activity currentActivity, TabLayout tabLayout, Toolbar toolbar, BasketActivity ActivityContext = null)
        {
            this.tabLayout = tabLayout;
            this.toolbar = toolbar;
            this.currentActivity = currentActivity;
			this.ActivityContext = ActivityContext;
        }


        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        public void OnPageScrollStateChanged(int state)
        {

        }

        public void OnPageSelected(int position)
        {
            // Only position 0 gets the first pair, so positions 1 and 2 share one toolbar and
            // status-bar color even though their tab styling differs.
            Color selectedColor = position == 0 ? Color.ParseColor("#689F38") : Color.ParseColor("#9A1111");

            Color pageStateColor = position == 0 ? Color.ParseColor("#4e891a") : Color.ParseColor("#700E0C");

            // TabLayout's child 0 is the strip that holds the individual tab views, so children 0,
            // 1 and 2 are the first three tabs.
            var lanraniaTab = ((tabLayout).GetChildAt(0) as ViewGroup).GetChildAt(0);
            var dropNGoTab = ((tabLayout).GetChildAt(0) as ViewGroup).GetChildAt(1);
            var wesellTab = ((tabLayout).GetChildAt(0) as ViewGroup).GetChildAt(2);

            if (position == 0)
            {
                // SetTabTextColors takes the unselected color first and the selected color second.
                tabLayout.SetTabTextColors(Color.ParseColor("#689F38"), Color.ParseColor("#ffffff"));
                lanraniaTab.SetBackgroundResource(Resource.Drawable.BasketItemLayout);
                if (ActivityContext != null)
                {
                    ActivityContext.refreshSaveForLaterBackground(EnumBasketType.Lanrania);
                    ActivityContext.updateBasketType(0);
                }
                wesellTab.SetBackgroundResource(Resource.Drawable.BasketItemLayoutCextra);
            }
            else if (position == 1)
            {
                // Both arguments are equal, so the selected tab's text is not distinguished on
                // this page.
                tabLayout.SetTabTextColors(Color.ParseColor("#949292"), Color.ParseColor("#949292"));
                lanraniaTab.SetBackgroundResource(Resource.Drawable.LanraniaTabBackgroundSelected);
                dropNGoTab.SetBackgroundResource(Resource.Drawable.DropNGotabSelected);

                // Of the three tab views, only this one is checked for null before use.
                if (wesellTab != null)
                {
                    wesellTab.SetBackgroundResource(Resource.Drawable.BasketItemLayoutDropAndGo);
                }
                if (ActivityContext != null)
                {
                    ActivityContext.updateBasketType(1);
                }

            }
            else
            {
                tabLayout.SetTabTextColors(Color.ParseColor("#9A1111"), Color.ParseColor("#ffffff"));
                lanraniaTab.SetBackgroundResource(Resource.Drawable.BasketItemLayoutLanrania);

                if (ActivityContext != null)
                {
                    ActivityContext.refreshSaveForLaterBackground(EnumBasketType.WeSell);
                    ActivityContext.updateBasketType(2);
                }
                wesellTab.SetBackgroundResource(Resource.Drawable.BasketItemLayoutWesell);
            }

            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(selectedColor);
            }

            // Status-bar coloring needs API 21, and the DrawsSystemBarBackgrounds flag must be set
            // for SetStatusBarColor to take effect.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Android.Views.Window window = currentActivity.Window;
                window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.SetStatusBarColor(pageStateColor);
            }

        }

    }
}
