/*
 * Shows a paged list of a member's WeSell orders in a RecyclerView and loads more as the user
 * scrolls. OnCreate finds the views, reads the user id from the intent, builds the adapter, scroll
 * listener and progress dialog, then fetches the first page. When the user scrolls to the end, the
 * scroll listener raises LoadMoreEvent, and LoadMoreItems requests the next block of records
 * through GetMemberOrders. UpdateUIElements then feeds the rows to the adapter and decides whether
 * more can be loaded. The loadMoreBoxes and loadingMoreBoxes flags are shared between these steps
 * and stop duplicate or useless requests.
 */
using AndroidX.RecyclerView.Widget;
using IxtaLia.Helpers;
using RalriLin.Common;
using RalriLin.EntitiesV1;
using RalriLin.Messages;
using RalriLin.Messages.OrderTracking;
using Google.Android.Material.Snackbar;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using IxtaLia.Adapters;
using IxtaLia.Helpers.Wrappers;
using Microsoft.AppCenter.Crashes;

namespace IxtaLia.Activities.OrderTracking
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    public class WeSellOrderTrackingActivity : BaseActivity
    {
        TextView subTitleText;
        TextView textOrderDetailsNotFound;
        TextView mainToolbarTitleTextView;
        ProgressBar progressBar;
        private RecyclerView orderDetailsRecyclerView;
        private RecyclerView.LayoutManager layoutManager;

        private int userID;

        /// <summary>
        /// Static, so every instance of the activity shares it; it is also the threshold step used
        /// in UpdateUIElements to decide whether more records remain.
        /// </summary>
        public static int pageSize = 10;
        /// <summary>
        /// Static and shared; holds the FirstRecord value of the most recently loaded block, not a
        /// page count (1, then 11, 21 and so on).
        /// </summary>
        public static int pageNumber = 1;
        private ProgressDialog progressDialog;
        /// <summary>
        /// True while the server may still have records past the loaded ones; set only in
        /// UpdateUIElements.
        /// </summary>
        private bool loadMoreBoxes;
        /// <summary>
        /// True from the moment a load-more request starts until UpdateUIElements finishes; it
        /// makes LoadMoreItems ignore repeated scroll events and tells UpdateUIElements to keep the
        /// existing rows.
        /// </summary>
        private bool loadingMoreBoxes;
        private int totalRecords;

        private WeSellOrderTrackingAdapter weSellOrderTrackingAdapter;
        private List<MemberOrderWrapper> memberOrderList;
        private MemberOrderData weSellOrderData;

        private List<MemberOrder> weSellMemberOrderList;
        private WeSellOrderTrackingRecyclerViewOnScrollListener onScrollListener;
        private LinearLayout NoOrderFound;
        private Button btnStartShopping;

        protected override int layoutResource => Resource.Layout.activity_weSellOrderTracking;
        protected override string screenName => "Order Tracking Screen";

        /// <summary>
        /// The order matters: InitVariables uses the RecyclerView found by FindControls, and the
        /// fetch uses the userID read by GetIntentData. If the intent has no userID, the default of
        /// 0 means nothing is fetched and the list stays empty.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FindControls();
            GetIntentData();
            InitVariables();
            SetupActivity();
            if (userID > 0)
            {
                await GetMemberOrders(pNum: 1);
            }
        }

        private void FindControls()
        {
            subTitleText = FindViewById<TextView>(Resource.Id.txtSubtitle);
            mainToolbarTitleTextView = FindViewById<TextView>(Resource.Id.txtmainToolbarTitle);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            textOrderDetailsNotFound = FindViewById<TextView>(Resource.Id.textOrderDetailsNotFound);
            orderDetailsRecyclerView = FindViewById<RecyclerView>(Resource.Id.rvWeSellOrdersTracking);
            NoOrderFound = FindViewById<LinearLayout>(Resource.Id.NoOrderFound);
            btnStartShopping = FindViewById<Button>(Resource.Id.btnStartShopping);
        }

        /// <summary>
        /// Handlers are attached here and detached in OnPause, so scroll and click events reach the
        /// activity only while it is in the foreground. Each subscription is matched by one
        /// removal, which keeps handlers from piling up over repeated resume cycles.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (onScrollListener != null)
                onScrollListener.LoadMoreEvent += LoadMoreItems;
            if (btnStartShopping != null)
            {
                btnStartShopping.Click += OnStartShoppingClick;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (onScrollListener != null)
                onScrollListener.LoadMoreEvent -= LoadMoreItems;
            if (btnStartShopping != null)
            {
                btnStartShopping.Click -= OnStartShoppingClick;
            }
        }

        /// <summary>
        /// The listener fires on every scroll event near the end of the list. This guard lets only
        /// one request start at a time, and only while the list is shown and more records are
        /// expected.
        /// </summary>
        private async void LoadMoreItems(object sender, EventArgs e)
        {
            if (orderDetailsRecyclerView.Visibility == ViewStates.Visible && orderDetailsRecyclerView.Enabled
                    && loadMoreBoxes && !loadingMoreBoxes)
            {
                loadingMoreBoxes = true;
                // Advances FirstRecord by 10 from the last loaded block. For example, with 25
                // orders the blocks start at 1, 11 and 21.
                await GetMemberOrders(pNum: pageNumber + 10, pageSize);
            }
        }

        private void OnStartShoppingClick(object sender, EventArgs e)
        {
            StartActivity(typeof(HomeActivity));
        }

        private void InitVariables()
        {

            // API level 21 is Lollipop; below it, the nested scrolling flag is left as it is.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                orderDetailsRecyclerView.NestedScrollingEnabled = true;
            }

            // The listener keeps a reference to the RecyclerView. Its LoadMoreEvent is hooked up
            // in OnResume, which runs after OnCreate, so the listener exists by then.
            onScrollListener = new WeSellOrderTrackingRecyclerViewOnScrollListener(orderDetailsRecyclerView);
            weSellOrderData = new MemberOrderData();
            weSellMemberOrderList = new List<MemberOrder>();
            orderDetailsRecyclerView.AddOnScrollListener(onScrollListener);
            layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            orderDetailsRecyclerView.SetLayoutManager(layoutManager);

            // The adapter and this activity share weSellMemberOrderList as the adapter's initial
            // data.
            weSellOrderTrackingAdapter = new WeSellOrderTrackingAdapter(this, weSellMemberOrderList);
            orderDetailsRecyclerView.SetAdapter(weSellOrderTrackingAdapter);

            progressDialog = new ProgressDialog(this);
            progressDialog.Indeterminate = true;
            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            progressDialog.SetMessage(Common.GetStringResource(this, Resource.String.loading_please_wait));
            // The dialog cannot be dismissed by the user; only the finally block in
            // GetMemberOrders closes it.
            progressDialog.SetCancelable(false);


        }

        private void SetupActivity()
        {
            // Writes the order tracking title into the main toolbar when the layout has one;
            // otherwise it puts a different string into the subtitle view.
            if (mainToolbarTitleTextView != null)
                mainToolbarTitleTextView.SetText(Common.GetStringResource(this, Resource.String.orderTracking), TextView.BufferType.Normal);
            else
                subTitleText.SetText(Common.GetStringResource(this, Resource.String.lanraNia), TextView.BufferType.Normal);
        }

        private void GetIntentData()
        {
            userID = Intent.GetIntExtra("userID", 0);
        }

        #region API Methods

        /// <summary>
        /// Both the first load and load-more use this method; pNum is sent as the first record to
        /// return and pSize as how many records to return. Every failure is tracked and shown in an
        /// indefinite Snackbar with a retry action, and the dialog is closed in all cases.
        /// </summary>
        public async Task GetMemberOrders(int pNum = 1, int pSize = 10)
        {
            string snackBarMsg = "";
            try
            {
                RunOnUiThread(() =>
                {
                    // The dialog is shown on the UI thread.
                    if (progressDialog != null)
                    {
                        progressDialog.Show();
                    }
                });

                MemberOrderParams memberOrderParams = new MemberOrderParams
                {
                    MemberId = userID,
                    FirstRecord = pNum,
                    OrderCount = pSize,
                    Mode = 2,
                    TrackingStatus = "",
                    SortBy = "",
                    SortOrder = ""
                };

                // PerformTask returns an untyped result, which is cast to the order data type
                // here.
                weSellOrderData = (MemberOrderData)await UserSession.PerformTask("GetMemberOrders", memberOrderParams, this);

                // The total order count decides between filling the list and showing the
                // empty-state layout with its start-shopping button.
                if (weSellOrderData != null && weSellOrderData.TotalWesellOrders > 0)
                {
                    totalRecords = weSellOrderData.TotalWesellOrders;
                    UpdateUIElements(weSellOrderData, pNum, pSize);
                }
                else
                {
                    NoOrderFound.Visibility = ViewStates.Visible;
                }
            }
            catch (TimeoutException tex)
            {
                Common.TrackError(tex);
                snackBarMsg = Common.GetStringResource(this, Resource.String.service_request_timeout_generic);
                Snackbar.Make(subTitleText, snackBarMsg, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.retry), new Action<View>(v =>
                    {
                        RetryGettingOrders();
                    })).Show();
            }
            catch (System.Net.WebException wex)
            {
                Common.TrackError(wex);
                // The message tells apart a reachable network where the server failed from no
                // connection at all.
                if (await Common.IsConnectedToInternet())
                    snackBarMsg = Common.GetStringResource(this, Resource.String.ServerNotFound);
                else
                    snackBarMsg = Common.GetStringResource(this, Resource.String.ConnectNetworkAlert);
                Snackbar.Make(subTitleText, snackBarMsg, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.retry), new Action<View>(view =>
                    {
                        RetryGettingOrders();
                    })).Show();
            }
            catch (ApplicationException applicationException)
            {
                Common.TrackError(applicationException);
                // For this exception type, the exception's own message is shown to the user as is.
                snackBarMsg = applicationException.Message;
                Snackbar.Make(subTitleText, snackBarMsg, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.retry), new Action<View>(v =>
                    {
                        RetryGettingOrders();
                    })).Show();
            }
            catch (Exception ex)
            {
                Common.TrackError(ex);
                snackBarMsg = Common.GetStringResource(this, Resource.String.generic_error_msg);
                Snackbar.Make(subTitleText, snackBarMsg, Snackbar.LengthIndefinite)
                    .SetAction(Common.GetStringResource(this, Resource.String.retry), new Action<View>(v =>
                    {
                        RetryGettingOrders();
                    })).Show();
            }
            finally
            {
                // Dismissal is posted to the UI thread and skipped when the activity is finishing,
                // so a dialog is not dismissed after its window is gone. Any error here is only
                // tracked, so it cannot escape the finally block.
                try
                {
                    RunOnUiThread(() =>
                    {
                        if (progressDialog != null && progressDialog.IsShowing && !IsFinishing)
                        {
                            progressDialog.Dismiss();
                        }
                    });
                }
                catch (Exception ex)
                {
                    Common.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Clears the load-more flag so the reload is treated as a fresh first load.
        /// UpdateUIElements then clears the adapter instead of keeping stale rows.
        /// </summary>
        private async void RetryGettingOrders()
        {
            loadingMoreBoxes = false;
            await GetMemberOrders(pNum: 1);
        }

        /// <summary>
        /// Sets the paging state before passing the rows to the adapter. A block shorter than pSize
        /// means the server has no more records. Otherwise, more are expected only while pageNumber
        /// + pageSize stays within totalRecords. For example, with a total of 25 orders: first
        /// record 11 gives 21 &lt;= 25, so loading continues; first record 21 returns 5 rows, fewer
        /// than 10, so loading stops.
        /// </summary>
        private void UpdateUIElements(MemberOrderData weSellOrderData, int pNum = 1, int pSize = 10)
        {
            pageNumber = pNum;

            if (weSellOrderData != null && weSellOrderData.WesellOrders != null && weSellOrderData.WesellOrders.Count > 0)
            {
                // On a first load or a retry the old rows are dropped. During load-more they are
                // kept, so the new block joins the existing list.
                if (!loadingMoreBoxes)
                    this.weSellOrderTrackingAdapter.ClearData();
                if (weSellOrderData.WesellOrders.Count < pSize)
                {
                    loadMoreBoxes = false;
                }
                else if ((pageNumber + pageSize) <= totalRecords)
                {
                    loadMoreBoxes = true;
                }
                else
                    loadMoreBoxes = false;

                if (orderDetailsRecyclerView.Visibility == ViewStates.Gone)
                {

                    orderDetailsRecyclerView.Visibility = ViewStates.Visible;
                }

                weSellOrderTrackingAdapter.FeedData(weSellOrderData.WesellOrders, loadMoreBoxes, userID);
            }
            else
            {
                this.weSellOrderTrackingAdapter.ClearData();
                this.weSellOrderTrackingAdapter.NotifyDataSetChanged();
            }

            // Reset at the end of every successful update so the next scroll to the bottom can
            // start another request.
            progressBar.Visibility = ViewStates.Gone;
            loadingMoreBoxes = false;
        }

        #endregion
    }


    /// <summary>
    /// Detects when the last item of the list is on screen and raises LoadMoreEvent. It has no
    /// guard of its own, so the subscriber must ignore events while a load is in progress.
    /// </summary>
    public class WeSellOrderTrackingRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
    {
        private RecyclerView recyclerView;

        public event LoadMoreEventHandler LoadMoreEvent;

        int pastVisiblesItems;
        public RecyclerView.LayoutManager lytManager;

        public WeSellOrderTrackingRecyclerViewOnScrollListener(RecyclerView recyclerView)
        {
            this.recyclerView = recyclerView;
        }

        /// <summary>
        /// Checks the position each time the list scrolls. For example, with 5 children laid out,
        /// the first visible item at index 5 and 10 items in total, 5 + 5 &gt;= 10, so the event
        /// fires.
        /// </summary>
        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            int visibleItemCount = recyclerView.ChildCount;
            int totalItemCount = recyclerView.GetAdapter().ItemCount;
            // The exact type is compared, so a GridLayoutManager, which derives from
            // LinearLayoutManager, takes the else branch. Any other manager type would fail the
            // cast there.
            if (recyclerView.GetLayoutManager().GetType() == typeof(LinearLayoutManager))
            {
                LinearLayoutManager linLytMgr = (LinearLayoutManager)recyclerView.GetLayoutManager();
                pastVisiblesItems = linLytMgr.FindFirstVisibleItemPosition();
            }
            else
            {
                GridLayoutManager gridLytMgr = (GridLayoutManager)recyclerView.GetLayoutManager();
                pastVisiblesItems = gridLytMgr.FindFirstVisibleItemPosition();
            }

            if ((visibleItemCount + pastVisiblesItems) >= totalItemCount)
            {
                if (LoadMoreEvent != null)
                    LoadMoreEvent(this, null);
            }

        }

        public delegate void LoadMoreEventHandler(object sender, EventArgs e);
    }
}
