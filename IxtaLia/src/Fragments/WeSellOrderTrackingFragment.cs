/*
 * Shows a member's "we sell" orders in an expandable list, with groups keyed by tracking status
 * ("active" or "completed"), and fetches further pages of either group on request. The list
 * supplied at construction is shared with the adapter. GetSellMemberOrders appends each fetched
 * page to the matching group and moves a WebOrderNumber -1 "load more" row to the end.
 * UpdateAdapterData then refills the adapter on the UI thread, passing any error text. Tapping a
 * real order opens a details activity. The expanded-group position lives in a static field on
 * OrderTrackingActivity, so only one group stays open across refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using IxtaLia.Activities.OrderTracking;
using IxtaLia.Adapters;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Wrappers;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using RalriLin.Messages.OrderTracking;

namespace IxtaLia.Fragments
{
    public class WeSellOrderTrackingFragment : Fragment
    {
        private MemberOrdersAdapter adapter;
        private List<MemberOrderWrapper> orderList;
        private int userID;
        /// <summary>
        /// Readonly, but the three-argument constructor can still overwrite the default of 10.
        /// </summary>
        private readonly int pageSize = 10;
        public ExpandableListView menuList;
        /// <summary>
        /// These page counters are static, so they are shared by every instance of this fragment
        /// and persist beyond any single one.
        /// </summary>
        public static int weSellActivePageNumber = 1;
        public static int weSellCompletedPageNumber = 1;

        public WeSellOrderTrackingFragment(int userID, List<MemberOrderWrapper> orderList, int pageSize)
        {
            this.userID = userID;
            this.orderList = orderList;
            this.pageSize = pageSize;
        }

        /// <summary>
        /// Android recreates fragments through a parameterless constructor; an instance made this
        /// way has userID 0 and an empty order list.
        /// </summary>
        public WeSellOrderTrackingFragment()
        {
            this.orderList = new List<MemberOrderWrapper>();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The adapter starts with no data; rows only appear once UpdateAdapterData feeds it
            // orderList.
            adapter = new MemberOrdersAdapter(Activity, null, this, EnumOrderType.WeSell);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View fragView = inflater.Inflate(Resource.Layout.FragmentWeSellOrderTracking, container, false);

            menuList = fragView.FindViewById<ExpandableListView>(Resource.Id.ordersExpandableList);
            menuList.SetAdapter(adapter);

            menuList.ChildClick += delegate (object sender, ExpandableListView.ChildClickEventArgs ev)
            {
                // Group and child positions index straight into orderList, so the adapter must
                // present the groups and rows in the same order as this list.
                int orderNumber = orderList[ev.GroupPosition].MemberOrders[ev.ChildPosition].WebOrderNumber;

                // Filters out the -1 "load more" row, and any other non-positive number, so only
                // real orders open details.
                if (orderNumber > 0)
                {
                    IxtaLialication.Current.CheckoutData.OrderType = EnumOrderType.WeSell;

                    var orderStatusPublic = orderList[ev.GroupPosition].MemberOrders[ev.ChildPosition].OrderStatus;

                    Intent orderDetailsActivityIntent;

                    // The app setting decides which details screen opens; both get the same four
                    // extras.
                    if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                    {
                        orderDetailsActivityIntent = new Intent(Application.Context, typeof(WeSellOrderDetailsActivity));                      
                    }
                    else
                    {
                        orderDetailsActivityIntent = new Intent(Application.Context, typeof(LanraNiaOrderDetailsActivity));
                    }
                    orderDetailsActivityIntent.PutExtra("WebOrderNumber", orderNumber);
                    orderDetailsActivityIntent.PutExtra("UserID", userID);
                    orderDetailsActivityIntent.PutExtra("OrderType", Convert.ToInt32(EnumOrderType.WeSell));
                    orderDetailsActivityIntent.PutExtra("OrderStatusPublic", orderStatusPublic);
                    StartActivity(orderDetailsActivityIntent);
                }
            };

            menuList.GroupExpand += delegate (object sender, ExpandableListView.GroupExpandEventArgs e)
            {
                // Collapsing the previously expanded group keeps at most one group open at a time.
                if (e.GroupPosition != OrderTrackingActivity.previousGroup)
                    menuList.CollapseGroup(OrderTrackingActivity.previousGroup);
                OrderTrackingActivity.previousGroup = e.GroupPosition;
            };


            return fragView;
        }


        public async Task GetSellMemberOrders(string trackingStatus)
        {
            var errorSubtitle = "";      
            try
            {
                // FirstRecord is one past the rows already counted by the page number: with
                // pageSize 10 and weSellActivePageNumber 1 it is 11, and 21 after the next
                // successful load.
                MemberOrderParams memberOrderParams = new MemberOrderParams()
                {
                    MemberId = userID,
                    FirstRecord = trackingStatus == "active" ? (weSellActivePageNumber * pageSize) + 1 : (weSellCompletedPageNumber * pageSize) + 1,
                    OrderCount = pageSize,
                    Mode = 2,
                    TrackingStatus = trackingStatus,
                    SortBy = "",
                    SortOrder = ""
                };

                MemberOrderWrapper activeOrderList = orderList.FirstOrDefault(order => order.TrackingStatus == "active"); // sell order list
                MemberOrderWrapper completedOrderList = orderList.FirstOrDefault(order => order.TrackingStatus == "completed"); // sell order list

                var data = (MemberOrderData)await UserSession.PerformTask("GetMemberOrders", memberOrderParams, Activity);

                if (data.WesellOrders != null && data.WesellOrders.Count > 0)
                {
                    if (trackingStatus == "active")
                    {
                        weSellActivePageNumber++;
                        // The old "load more" row is removed before the new orders are added, so
                        // that it can be added again after them and remain the last row.
                        activeOrderList.MemberOrders.Remove(activeOrderList.MemberOrders.FirstOrDefault(memberOrder => memberOrder.WebOrderNumber == -1));
                        foreach (MemberOrder member in data.WesellOrders)
                        {
                            activeOrderList.MemberOrders.Add(member);
                        }
                        
                        // This marker row has WebOrderNumber -1, so the click handler above
                        // ignores it.
                        var loadMoreRecordsObj = new MemberOrder
                        {
                            WebOrderNumber = -1,
                            TrackingStatus = "active",
                            OrderType = EnumOrderType.WeSell,
                        };
                        activeOrderList.MemberOrders.Add(loadMoreRecordsObj);
                    }
                    else
                    {
                        weSellCompletedPageNumber++;
                        completedOrderList.MemberOrders.Remove(completedOrderList.MemberOrders.FirstOrDefault(memberOrder => memberOrder.WebOrderNumber == -1));
                        foreach (MemberOrder member in data.WesellOrders)
                        {
                            completedOrderList.MemberOrders.Add(member);
                        }
                        var loadMoreRecordsObj = new MemberOrder()
                        {
                            WebOrderNumber = -1,
                            TrackingStatus = "completed",
                            OrderType = EnumOrderType.WeSell,
                        };
                        completedOrderList.MemberOrders.Add(loadMoreRecordsObj);
                    }
                }

                // A short page ends paging for that group. For example, 7 results with pageSize 10
                // are still appended, along with a new marker row, but LoadMoreRecords becomes
                // false.
                if (data.WesellOrders == null || data.WesellOrders.Count == 0 || data.WesellOrders.Count < pageSize)
                {
                    if (trackingStatus == "active")
                        activeOrderList.LoadMoreRecords = false;
                    else
                        completedOrderList.LoadMoreRecords = false;
                }
            }

            catch (TimeoutException exp)
            {
                Common.TrackError(exp);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.errMsgTimeOutExceptionForDisplayOrder);
            }
            catch (System.Net.WebException exp)
            {
                // The message depends on connectivity: with a connection it is the general error
                // text, without one it is the connection text. This branch does not call
                // TrackError.
                if (await Common.IsConnectedToInternet() == true)
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.generalExceptionMessage);
                }
                else
                {
                    errorSubtitle = Common.GetStringResource(Activity, Resource.String.errMsgUnableToConnectToServerOrCheckYourInternetConnection);
                }
            }
            catch (ApplicationException exp)
            {
                Common.TrackError(exp);
                // An ApplicationException's own message is shown to the user unchanged.
                errorSubtitle = exp.Message;
            }
            catch (System.Exception exp)
            {
                Common.TrackError(exp);
                Log.Debug("Error", exp.Message);
                errorSubtitle = Common.GetStringResource(Activity, Resource.String.generalExceptionMessage);
            }

            // This runs on success and on failure alike; on success errorSubtitle is still empty,
            // so no error is passed to the adapter.
            UpdateAdapterData(errorSubtitle);
        }

         // Display the orders in the expadable list view

        public void UpdateAdapterData(string errorMessage = "")
        {
            if (adapter != null)
            {
                // The adapter is cleared on the calling thread, but refilled only on the UI
                // thread. If Activity is null, the adapter is cleared and never refilled.
                adapter.ClearData();
                Activity?.RunOnUiThread(() =>
                {
                    adapter.FeedData(orderList,errorMessage);
                    adapter.NotifyDataSetChanged();
                    // Re-expands the group recorded in OrderTrackingActivity.previousGroup, so the
                    // open group survives the refresh.
                    menuList.ExpandGroup(OrderTrackingActivity.previousGroup);
                });
            }
        }

        public override void OnPause()
        {
            // Cancels any toast still showing so that it does not outlast the paused screen.
            Common.CancelToast();
            base.OnPause();
        }      
    }
}
