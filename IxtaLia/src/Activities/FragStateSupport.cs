/*
 * Feeds the banner pager: the page count follows the banner list, and each page is a new
 * BannerFragment given that banner's image URL.
 */
using System.Collections.Generic;
using IxtaLia.Fragments;
using RalriLin.EntitiesV1.Boxes.BoxLists;

namespace IxtaLia.Activities
{
    /// <summary>
    /// The home screen's banner pages: one BannerFragment per banner, showing its picture.
    /// </summary>
    public class FragStateSupport : AndroidX.Fragment.App.FragmentStatePagerAdapter
    {
        readonly List<HomeScreenBanner> banners;

        public FragStateSupport(AndroidX.Fragment.App.FragmentManager fm, List<HomeScreenBanner> banners) : base(fm)
        {
            this.banners = banners;
        }

        /// <summary>
        /// A null list counts as zero pages, so the pager has no page to request from GetItem.
        /// </summary>
        public override int Count => banners != null ? banners.Count : 0;

        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            var bannerFragment = new BannerFragment();
            bannerFragment.SetImageList(banners[position].ImageUrl);
            return bannerFragment;
        }
    }
}
