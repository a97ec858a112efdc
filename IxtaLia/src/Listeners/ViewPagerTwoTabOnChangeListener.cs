/*
 * Restyles a two-tab pager screen whenever the selected page changes. OnPageSelected uses one set
 * of colors for position 0 and another for any other position. It applies them to the tab text,
 * both tab backgrounds, the toolbar and, from API 21, the status bar. If a BasketActivity was
 * passed in, it also reports basket type 0 or 1 to it. The scroll callbacks do nothing.
 */
using Android.App;
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using System;

namespace IxtaLia.Listeners
{
    public class ViewPagerTwoTabOnChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
    {
        TabLayout tabLayout;
        AndroidX.AppCompat.Widget.Toolbar toolbar;
        Activity currentActivity;
        bool isFavouriteAvailable;
        bool userScrollChange;
        /// <summary>
        /// Optional; when it is null, page changes only restyle and no basket type is reported.
        /// </summary>
        private readonly Activities.BasketActivity ActivityContext;

        public ViewPagerTwoTabOnChangeListener(Activity currentActivity, TabLayout tabLayout,
               AndroidX.AppCompat.Widget.Toolbar toolbar, Activities.BasketActivity ActivityContext = null)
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
            // Any position other than 0 takes the second colors, so a third page would be styled
            // like the second.
            Android.Graphics.Color toolbarColor = position == 0 ? Android.Graphics.Color.ParseColor("#689F38") : Android.Graphics.Color.ParseColor("#9A1111");
            Android.Graphics.Color statusbarColor = position == 0 ? Android.Graphics.Color.ParseColor("#4e891a") : Android.Graphics.Color.ParseColor("#700E0C");

            // The first child of the TabLayout is cast to ViewGroup, and its children 0 and 1 are
            // treated as the two tabs; a failed cast gives null here.
            var tabstrip = (tabLayout.GetChildAt(0) as ViewGroup);
            var tabOne = tabstrip.GetChildAt(0);
            var tabTwo = tabstrip.GetChildAt(1);

            if (position == 0)
            {
                // SetTabTextColors takes the normal color first and the selected color second.
                tabLayout.SetTabTextColors(Android.Graphics.Color.ParseColor("#689F38").ToArgb(), Android.Graphics.Color.ParseColor("#ffffff").ToArgb());
                tabOne.SetBackgroundResource(Resource.Drawable.tab_background1);
                tabTwo.SetBackgroundResource(Resource.Drawable.tab_background2);

                if (ActivityContext != null)
                {
                    ActivityContext.updateBasketType(0);
                }
            }
            else
            {
                tabLayout.SetTabTextColors(Android.Graphics.Color.ParseColor("#9A1111").ToArgb(), Android.Graphics.Color.ParseColor("#ffffff").ToArgb());
                tabOne.SetBackgroundResource(Resource.Drawable.tab_background);
                tabTwo.SetBackgroundResource(Resource.Drawable.tab_background3);

                if (ActivityContext != null)
                {
                    ActivityContext.updateBasketType(1);
                }
            }

            // The toolbar is optional; without it, only the tabs and the status bar change.
            if (toolbar != null)
                toolbar.SetBackgroundColor(toolbarColor);

            // SetStatusBarColor exists only from API 21, and the window needs
            // DrawsSystemBarBackgrounds for the color to show.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                var window = currentActivity.Window;
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.SetStatusBarColor(statusbarColor);
            }
        }
    }
}
