/*
 * Page indicator contract that is itself a ViewPager page-change listener, bound to a pager,
 * optionally at a starting position.
 */
using AndroidX.ViewPager.Widget;

namespace IxtaLia.Helpers.PageIndicator
{
	public interface IPageIndicator : ViewPager.IOnPageChangeListener
	{
		void SetViewPager (ViewPager view);

		void SetViewPager (ViewPager view, int initialPosition);

		void SetCurrentItem (int item);

		void SetOnPageChangeListener (ViewPager.IOnPageChangeListener listener);

		void NotifyDataSetChanged ();
	}
}
