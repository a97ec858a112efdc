/*
 * Watches a RecyclerView's scrolling and raises LoadMoreEvent once the last adapter item is within
 * view, so a subscriber can load more entries. Each scroll callback reads the view's current
 * adapter and layout manager afresh.
 */
using Android.App;
using Android.Widget;
using System;
using AndroidX.RecyclerView.Widget;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace IxtaLia.Activities.MyAccount
{
    public class BackInStockRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
    {
        RecyclerView recyclerView;

        int pastVisiblesItems;
        public RecyclerView.LayoutManager lytManager;

        public delegate void LoadMoreEventHandler(object sender, EventArgs e);
        public event LoadMoreEventHandler LoadMoreEvent;

        public BackInStockRecyclerViewOnScrollListener(RecyclerView recyclerView)
        {
            this.recyclerView = recyclerView;
        }
        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            int visibleItemCount = recyclerView.ChildCount;
            int totalItemCount = recyclerView.GetAdapter().ItemCount;
            // The exact type is compared, so GridLayoutManager, a subclass of LinearLayoutManager,
            // takes the else branch.
            if (recyclerView.GetLayoutManager().GetType() == typeof(LinearLayoutManager))
            {
                LinearLayoutManager layoutMgr = (LinearLayoutManager)recyclerView.GetLayoutManager();
                pastVisiblesItems = layoutMgr.FindFirstVisibleItemPosition();
            }
            else
            {
                GridLayoutManager layoutMgr = (GridLayoutManager)recyclerView.GetLayoutManager();
                pastVisiblesItems = layoutMgr.FindFirstVisibleItemPosition();
            }

            // Example: 10 visible children starting at position 40 of 50 gives 50 >= 50, so the
            // event fires. It fires on every scroll callback while the end stays in view.
            if ((visibleItemCount + pastVisiblesItems) >= totalItemCount)
            {
                LoadMoreEvent?.Invoke(this, null);
            }
        }
    }
}
