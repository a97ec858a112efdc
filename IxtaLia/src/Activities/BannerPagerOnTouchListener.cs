/*
 * Turns raw touches on the banner pager into two effects: the rotation timer is paused for as long
 * as a finger is down, and a touch that ends close to where it began opens the current banner. The
 * listener shares the timer and the banner list with the home screen that built it. It reads the
 * current page from the static HomeActivity.pos at the moment of release, so that value must track
 * the page being shown.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Android.Content;
using Android.Views;
using RalriLin.EntitiesV1.Boxes.BoxLists;

namespace IxtaLia.Activities
{
    /// <summary>
    /// Holds the banner rotation while a finger is on the home screen's banner pager, and opens
    /// the banner on a tap: a web address in the browser, anything else as a product search (as a
    /// banner notification does). Swipes are left to the pager.
    /// </summary>
    public class BannerPagerOnTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        /// <summary>
        /// Distance in pixels, per axis, that a touch may travel and still count as a tap. Only the
        /// down and up points are compared. Down at (100, 50) and up at (112, 55) is a tap, since
        /// 12 and 5 are both under 20; up at (125, 50) is not. A finger that wanders off and comes
        /// back still counts as a tap.
        /// </summary>
        const float TapSlop = 20f;

        readonly Timer bannerTimer;
        readonly HomeActivity activity;
        readonly List<HomeScreenBanner> banners;
        float downX;
        float downY;

        public BannerPagerOnTouchListener(Timer bannerTimer, HomeActivity activity, List<HomeScreenBanner> banners)
        {
            this.bannerTimer = bannerTimer;
            this.activity = activity;
            this.banners = banners;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    downX = e.GetX();
                    downY = e.GetY();
                    bannerTimer?.Stop();
                    break;
                case MotionEventActions.Up:
                    bannerTimer?.Start();
                    if (Math.Abs(e.GetX() - downX) < TapSlop && Math.Abs(e.GetY() - downY) < TapSlop)
                    {
                        OpenBanner(HomeActivity.pos);
                    }
                    break;
                case MotionEventActions.Cancel:
                    // A cancelled gesture restarts rotation but never opens a banner; without this
                    // case the timer would stay stopped.
                    bannerTimer?.Start();
                    break;
            }
            return false;
        }

        void OpenBanner(int position)
        {
            // Nothing opens for a null list, a position outside it, or a banner whose data is null
            // or empty.
            if (banners == null || position < 0 || position >= banners.Count || string.IsNullOrEmpty(banners[position].BannerData))
            {
                return;
            }

            string bannerData = banners[position].BannerData;
            Intent intent;
            if (bannerData.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || bannerData.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(bannerData));
            }
            else
            {
                intent = new Intent(activity, typeof(ProductListActivity));
                intent.PutExtra("SearchQuery", bannerData);
                intent.PutExtra("BannerClick", true);
            }
            activity.StartActivity(intent);
        }
    }
}
