/*
 * Draws one dot per page of a ViewPager's adapter and fills the current one. Attaching a pager
 * registers this view as its page-change listener. The scroll and select callbacks update
 * currentPage, pageOffset or snapPage, call Invalidate, then forward to the optional listener.
 * OnDraw reads the adapter count at draw time, so NotifyDataSetChanged only has to redraw.
 * SetCurrentItem writes to viewPager and so needs SetViewPager first.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace IxtaLia.Helpers.PageIndicator
{
    /// <summary>
    /// A row of dots under a pager, one per page, the current page's dot filled. With snap on the
    /// filled dot jumps when a page is selected; otherwise it follows the swipe.
    /// </summary>
    public class CirclePageIndicator : View, IPageIndicator
    {
        const float Radius = 8f;

        ViewPager viewPager;
        ViewPager.IOnPageChangeListener listener;
        int currentPage;
        /// <summary>
        /// Read only when snap is on; it changes in OnPageSelected, not while scrolling.
        /// </summary>
        int snapPage;
        float pageOffset;
        bool snap;
        readonly Paint pagePaint = new Paint { Color = Color.ParseColor("#CCCCCC") };
        readonly Paint fillPaint = new Paint { Color = Color.ParseColor("#666666") };

        public CirclePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetSnap(bool snap)
        {
            this.snap = snap;
            Invalidate();
        }

        public void SetViewPager(ViewPager view)
        {
            viewPager = view;
            viewPager.AddOnPageChangeListener(this);
            Invalidate();
        }

        public void SetViewPager(ViewPager view, int initialPosition)
        {
            SetViewPager(view);
            SetCurrentItem(initialPosition);
        }

        public void SetCurrentItem(int item)
        {
            viewPager.CurrentItem = item;
            currentPage = item;
            Invalidate();
        }

        public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
        {
            this.listener = listener;
        }

        public void NotifyDataSetChanged()
        {
            Invalidate();
        }

        public void OnPageScrollStateChanged(int state)
        {
            listener?.OnPageScrollStateChanged(state);
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            currentPage = position;
            // The offset grows from 0 toward 1 as the next page slides in, so the filled dot
            // slides between dots. For example, position 1 with offset 0.5 draws it halfway
            // between dots 1 and 2.
            pageOffset = positionOffset;
            Invalidate();
            listener?.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        }

        public void OnPageSelected(int position)
        {
            if (snap)
            {
                currentPage = position;
                snapPage = position;
                Invalidate();
            }
            listener?.OnPageSelected(position);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // No pager or no adapter counts as zero pages, and nothing is drawn.
            int count = viewPager?.Adapter != null ? viewPager.Adapter.Count : 0;
            if (count == 0)
            {
                return;
            }

            // Dot centres are three radii apart and the row is centred. With width 200 and 3 dots,
            // spacing is 24 and left = (200 - 48) / 2 = 76, giving centres at 76, 100 and 124.
            float spacing = Radius * 3;
            float left = (Width - spacing * (count - 1)) / 2f;
            float top = Height / 2f;
            for (int i = 0; i < count; i++)
            {
                canvas.DrawCircle(left + i * spacing, top, Radius, pagePaint);
            }
            float filled = snap ? snapPage : currentPage + pageOffset;
            canvas.DrawCircle(left + filled * spacing, top, Radius, fillPaint);
        }
    }
}
