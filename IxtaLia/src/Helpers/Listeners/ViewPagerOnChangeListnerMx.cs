/*
 * Restyles a basket screen's two tabs, toolbar and status bar each time its ViewPager selects a
 * page, and reports the page to the BasketActivity as a basket type of 0, 1 or 2. Each branch
 * adjusts tab drawables, and the first two also set margins and elevation so the tabs overlap.
 * After the branch, the toolbar and the status bar get the same fixed colors for every page.
 * Scroll callbacks are left empty.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using IxtaLia.Activities;
using IxtaLia.Helpers.Models;
using Google.Android.Material.Tabs;
using static Android.Graphics.Paint;
namespace IxtaLia.Helpers.Listeners
{
    class ViewPagerOnChangeListnerMx : Java.Lang.Object, ViewPager.IOnPageChangeListener
    {
        TabLayout tabLayout;
        AndroidX.AppCompat.Widget.Toolbar toolbar;
        Activity currentActivity;
        bool userScrollChange;

        /// <summary>
        /// Receives basket type changes through updateBasketType. It is optional in the
        /// constructor, but positions 0 and 1 call it without a check, so it must be passed
        /// whenever those pages can be selected.
        /// </summary>
        readonly BasketActivity ActivityContext;

        public ViewPagerOnChangeListnerMx(Activity currentActivity, TabLayout tabLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, BasketActivity ActivityContext = null)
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
            // Both arms of each ternary give the same value, so the toolbar and status bar colors
            // never depend on the position.
            Color homeColor = position == 0 ? Color.ParseColor("#9A1111") : Color.ParseColor("#9A1111");
            Color homeColorPixel = position == 0 ? Color.ParseColor("#700E0C") : Color.ParseColor("#700E0C");
            // The TabLayout's first child is the ViewGroup holding the tab views, so children 0
            // and 1 are the first and second tabs.
            Android.Views.View tabStrip = ((Android.Views.ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(0);
            Android.Views.View tabStripWeSell = ((Android.Views.ViewGroup)tabLayout.GetChildAt(0)).GetChildAt(1);
            // Page 0 shifts the second tab right by BasketActivity.marginSpace and raises the
            // first tab to elevation 10 over the second at 0. RequestLayout is needed because
            // editing the margin fields in place does not start a new layout pass.
            if (position == 0)
            {
                tabLayout.SetTabTextColors(Color.ParseColor("#575757"), Color.ParseColor("#ffffff"));
                tabStrip.SetBackgroundResource(Resource.Drawable.tabLayoutBackgroundWhite);
                ActivityContext.updateBasketType(0);
                tabStripWeSell.SetBackgroundResource(Resource.Drawable.weSellTabBackgroundGrey);
                ((ViewGroup.MarginLayoutParams)tabStripWeSell.LayoutParameters).SetMargins(BasketActivity.marginSpace, 0, 0, 0);
                tabStripWeSell.RequestLayout();
                tabStripWeSell.Elevation = 0;
                tabStrip.Elevation = 10;
            }
            else if (position == 1)
            {
                // Page 1 puts marginSpace to the right of the first tab instead, and raises the
                // second tab's elevation to 10.
                tabLayout.SetTabTextColors(Color.ParseColor("#9A1111"), Color.ParseColor("#ffffff"));
                tabStrip.SetBackgroundResource(Resource.Drawable.tabLayoutBackgroundRed);
                if (tabStripWeSell != null)
                {
                    tabStripWeSell.SetBackgroundResource(Resource.Drawable.weSellTabBackgroundRed);
                }
                ActivityContext.updateBasketType(1);
                ((ViewGroup.MarginLayoutParams)tabStrip.LayoutParameters).SetMargins(0, 0, BasketActivity.marginSpace, 0);
                tabStrip.RequestLayout();
                tabStripWeSell.Elevation = 10;
            }
            else
            {
                tabLayout.SetTabTextColors(Color.ParseColor("#9A1111"), Color.ParseColor("#ffffff"));
                // Positions past 1 refresh the save-for-later background for the WeSell type
                // before recording basket type 2, and skip both calls when no BasketActivity was
                // given.
                if (ActivityContext != null)
                {
                    ActivityContext.refreshSaveForLaterBackground(EnumBasketType.WeSell);
                    ActivityContext.updateBasketType(2);
                }
                tabStripWeSell.SetBackgroundResource(Resource.Drawable.weSellTabBackgroundWhite);
            }

            if (toolbar != null)
            {
                toolbar.SetBackgroundColor(homeColor);
            }
            // Setting the status bar color needs API 21, and the window must have the
            // DrawsSystemBarBackgrounds flag for the color passed to SetStatusBarColor to be
            // drawn.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                var window = currentActivity.Window;
                window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.SetStatusBarColor(homeColorPixel);
            }
        }
    }
}
