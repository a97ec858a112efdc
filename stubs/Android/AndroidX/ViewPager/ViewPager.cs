// Stand-in for androidx.viewpager.widget.ViewPager and PagerAdapter: pages side by side, of which
// the current one is on screen. The pager asks its adapter for the current page and its neighbours
// (OffscreenPageLimit each side) after its adapter is set, and tells its page change listeners
// when the current page changes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidStandIn;
using Java.Lang;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            throw new UnsupportedOperationException("Required method instantiateItem was not overridden");
        }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new UnsupportedOperationException("Required method destroyItem was not overridden");
        }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual ICharSequence GetPageTitleFormatted(int position)
        {
            return null;
        }
    }

    public class ViewPager : ViewGroup
    {
        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }

        PagerAdapter adapter;
        int current;
        int offscreenPageLimit = 1;
        bool populatePosted;
        readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                if (adapter != null)
                {
                    foreach (var page in pages.ToList())
                    {
                        adapter.DestroyItem(this, page.Key, page.Value);
                    }
                    pages.Clear();
                    RemoveAllViews();
                }
                adapter = value;
                current = 0;
                PostPopulate();
                AdapterChanged?.Invoke();
            }
        }

        public int OffscreenPageLimit
        {
            get { return offscreenPageLimit; }
            set
            {
                offscreenPageLimit = Math.Max(1, value);
                PostPopulate();
            }
        }

        public int CurrentItem
        {
            get { return current; }
            set { SetCurrentItem(value, true); }
        }

        /// <summary>
        /// smoothScroll is ignored here, so the page changes at once and listeners hear of it
        /// straight away; in AndroidX they hear of it as the scroll is animated.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0)
            {
                return;
            }
            item = Math.Max(0, Math.Min(item, adapter.Count - 1));
            bool changed = item != current;
            current = item;
            Populate();
            if (changed)
            {
                foreach (var listener in listeners.ToArray())
                {
                    listener.OnPageSelected(item);
                }
                foreach (var listener in listeners.ToArray())
                {
                    listener.OnPageScrolled(item, 0, 0);
                    listener.OnPageScrollStateChanged(0);
                }
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            listeners.Add(listener);
        }

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener)
        {
            listeners.Remove(listener);
        }

        // A tab layout set up with this pager remakes its tabs.
        internal event Action AdapterChanged;

        internal int PageCount
        {
            get { return adapter?.Count ?? 0; }
        }

        void PostPopulate()
        {
            if (populatePosted)
            {
                return;
            }
            populatePosted = true;
            UiLooper.Instance.Post(() =>
            {
                populatePosted = false;
                Populate();
            }, 0, null);
        }

        // The current page and its neighbours are made; pages further away are let go.
        void Populate()
        {
            if (adapter == null)
            {
                return;
            }
            int count = adapter.Count;
            int first = Math.Max(0, current - offscreenPageLimit);
            int last = Math.Min(count - 1, current + offscreenPageLimit);
            foreach (var page in pages.Where(p => p.Key < first || p.Key > last).ToList())
            {
                adapter.DestroyItem(this, page.Key, page.Value);
                pages.Remove(page.Key);
            }
            for (int position = first; position <= last; position++)
            {
                if (!pages.ContainsKey(position))
                {
                    pages[position] = adapter.InstantiateItem(this, position);
                }
            }
            if (pages.TryGetValue(current, out var primary))
            {
                adapter.SetPrimaryItem(this, current, primary);
            }
        }

        // Only the current page is on screen.
        internal override IEnumerable<View> ShownChildren
        {
            get
            {
                if (adapter == null || !pages.TryGetValue(current, out var page))
                {
                    return Enumerable.Empty<View>();
                }
                return Children.Where(child => adapter.IsViewFromObject(child, page));
            }
        }

        internal string PageTitle(int position)
        {
            return adapter?.GetPageTitleFormatted(position)?.ToString();
        }
    }
}
