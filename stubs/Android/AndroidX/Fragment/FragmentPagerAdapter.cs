// Stand-in for androidx.fragment.app's FragmentPagerAdapter and FragmentStatePagerAdapter: pager
// pages that are fragments. A page's fragment is added to the pager through the activity's
// FragmentManager, brought to the activity's state, and told whether it is the page in view
// (UserVisibleHint).
using System.Collections.Generic;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager manager;
        // Fragments kept when their page goes out of reach (FragmentPagerAdapter keeps them).
        readonly Dictionary<long, Fragment> kept = new Dictionary<long, Fragment>();
        Fragment primary;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        // Whether a page's fragment is dropped entirely (state adapter) or kept for later.
        internal virtual bool KeepsFragments
        {
            get { return true; }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            long id = position;
            if (!kept.TryGetValue(id, out var fragment))
            {
                fragment = GetItem(position);
            }
            kept.Remove(id);
            if (fragment != primary)
            {
                fragment.UserVisibleHint = false;
            }
            manager.Attach(fragment, container.Id, "android:switcher:" + container.Id + ":" + id, container);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            manager.Detach(fragment, KeepsFragments);
            if (KeepsFragments)
            {
                kept[position] = fragment;
            }
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            if (fragment == primary)
            {
                return;
            }
            if (primary != null)
            {
                primary.UserVisibleHint = false;
            }
            fragment.UserVisibleHint = true;
            primary = fragment;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return ((Fragment)@object).View == view;
        }
    }

    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm)
        {
        }

        internal override bool KeepsFragments
        {
            get { return false; }
        }
    }
}
