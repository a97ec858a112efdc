/*
 * A fragment that lists a member's orders in an ExpandableListView. Orders are grouped into
 * MemberOrderWrapper entries keyed by tracking status ("active", "completed", "dropOrders"). The
 * group list comes from the constructor and is also fed to the adapter. The paging methods request
 * the next page through UserSession.PerformTask, append the results to the matching group and keep
 * an order with WebOrderNumber -1 at the end of it. UpdateAdapterData then refeeds the adapter on
 * the UI thread, passing an error message when a step failed. Tapping a real order opens the
 * details activity, and only one group stays expanded at a time.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxtaLia.Helpers.Wrappers;
using RalriLin.Messages.OrderTracking;
using AppUtil = IxtaLia.Helpers.Common;
using IxtaLia.Adapters;
using IxtaLia.Activities.OrderTracking;
using IxtaLia.Helpers;
using Android.Content;
using RalriLin.Entities;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace IxtaLia.Fragments
{
    public class LanraNiaOrderTrackingFragment : Fragment
    {
        /// <summary>
        /// These counters are static, so all instances share them and they outlive the fragment.
        /// Each one goes up only after a fetch that returns orders.
        /// </summary>
        public static int lanraNiaActivePageNumber = 1;
        public static int lanraNiaCompletedPageNumber = 1;
        public static int lanraNiaDropAndGoActivePageNumber = 1;
        private MemberOrdersAdapter adapter;
        /// <summary>
        /// The reference never changes. Groups and their MemberOrders lists are changed in place,
        /// which the adapter sees on its next feed.
        /// </summary>
        private readonly List<MemberOrderWrapper> orderList;
        private readonly int userID;
        public ExpandableListView menuList;
        /// <summary>
        /// The value 10 applies only with the parameterless constructor. The other constructor sets
        /// its own value.
        /// </summary>
        private readonly int pageSize = 10;
        private TextView disclaimerText;
        private View disclaimerBottomView;
        private View disclaimerTopView;

        public LanraNiaOrderTrackingFragment(int userID, List<MemberOrderWrapper> orderList,int pageSize)
        {
            this.userID = userID;
            this.orderList = orderList;
            this.pageSize = pageSize;
        }

        /// <summary>
        /// With this constructor userID stays 0 and there are no groups, so the status lookups in
        /// the paging methods find nothing.
        /// </summary>
        public LanraNiaOrderTrackingFragment()
        {
            this.orderList = new List<MemberOrderWrapper>();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The adapter exists before any view and starts with no data. Orders reach it only
            // through UpdateAdapterData.
            adapter = new MemberOrdersAdapter(Activity, this, null, RalriLin.Entities.EnumOrderType.LanraNiaOrder);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_lanraNiaOrderTracking, container, false);

            menuList = view.FindViewById<ExpandableListView>(Resource.Id.menu_list);
            
            // Disclaimer
            disclaimerText = view.FindViewById<TextView>(Resource.Id.disclaimerText);
            disclaimerBottomView = view.FindViewById<View>(Resource.Id.disclaimerBottomView);
            disclaimerTopView = view.FindViewById<View>(Resource.Id.disclaimerTopView);

            // initDisclaimer is not awaited. The view is returned at once, and the disclaimer
            // views are made visible later, only if content arrives.
            if (IxtaLialication.Current.AppSettings.IsDisclaimerOn)
            {
                initDisclaimer();
            }

            menuList.SetAdapter(adapter);

            menuList.ChildClick += (object sender, ExpandableListView.ChildClickEventArgs ev) =>
            {
                
                // The group and child indexes map directly into orderList, which works because the
                // adapter is fed from this same list.
                int webOrderNumber = orderList[ev.GroupPosition].MemberOrders[ev.ChildPosition].WebOrderNumber;

                // Rows with WebOrderNumber -1 (or 0) are skipped, so tapping the placeholder at
                // the end of a group opens nothing.
                if(webOrderNumber > 0)
                {
                    IxtaLialication.Current.CheckoutData.OrderType = EnumOrderType.LanraNiaOrder;

                    string orderTrackingStatus = orderList[ev.GroupPosition].MemberOrders[ev.ChildPosition].OrderStatus;

                    var lanraNiaOrderDetailsActivity = new Intent(Application.Context, typeof(LanraNiaOrderDetailsActivity));
                    lanraNiaOrderDetailsActivity.PutExtra("WebOrderNumber", webOrderNumber);
                    lanraNiaOrderDetailsActivity.PutExtra("UserID", userID);
                    lanraNiaOrderDetailsActivity.PutExtra("OrderType", Convert.ToInt32(EnumOrderType.LanraNiaOrder));
                    // The "OrderStatus" extra holds the group index. The status text goes in
                    // "OrderStatusPublic".
                    lanraNiaOrderDetailsActivity.PutExtra("OrderStatus", ev.GroupPosition);
                    lanraNiaOrderDetailsActivity.PutExtra("OrderStatusPublic", orderTrackingStatus);

                    StartActivity(lanraNiaOrderDetailsActivity);
                }

            };

            // OrderTrackingActivity.previousGroup is static shared state. Expanding a new group
            // collapses the one recorded there, so only one stays open.
            menuList.GroupExpand += delegate (object sender, ExpandableListView.GroupExpandEventArgs e)
            {
                if (e.GroupPosition != OrderTrackingActivity.previousGroup)
                    menuList.CollapseGroup(OrderTrackingActivity.previousGroup);

                OrderTrackingActivity.previousGroup = e.GroupPosition;
            };

            return view;
        }


        /// <summary>
        /// This loads the next page for "active" or "completed". Any other status reads the
        /// completed counter and updates the completed group. A failure turns into an error message
        /// instead of being thrown, and UpdateAdapterData runs at the end in every case.
        /// </summary>
        public async Task GetLanraNiaMemberOrders(string trackingStatus)
        {
            string errorSubtitle = string.Empty;

            try
            {
                // FirstRecord is 1-based, so page counter 1 with pageSize 10 asks from record 11,
                // just after the first page. OrderCount follows pageSize.
                var p = new MemberOrderParams
                {
                    MemberId = userID,
                    FirstRecord = trackingStatus == "active" ? lanraNiaActivePageNumber * pageSize + 1 : lanraNiaCompletedPageNumber * pageSize + 1,
                    OrderCount = pageSize,
                    Mode = 1,
                    TrackingStatus = trackingStatus,
                    SortBy = "",
                    SortOrder = ""
                };

                // Both groups are looked up on every call. A status with no group gives null here.
                var activeOrderList = orderList.FirstOrDefault(order => order.TrackingStatus == "active");
                var completedOrderList = orderList.FirstOrDefault(order => order.TrackingStatus == "completed");

                var memberOrders = (MemberOrderData)await UserSession.PerformTask("GetMemberOrders", p, Activity);

                // Only a non-empty page moves the counter, so after an empty page the next call
                // asks for the same range again.
                if (memberOrders.LanraniaOrders != null && memberOrders.LanraniaOrders.Count > 0)
                {
                    if (trackingStatus == "active")
                    {
                        lanraNiaActivePageNumber++;

                        // The old -1 placeholder is removed before the new orders are appended, so
                        // the placeholder is always the last child.
                        activeOrderList.MemberOrders.Remove(activeOrderList.MemberOrders.FirstOrDefault(memberOrder => memberOrder.WebOrderNumber == -1));

                        foreach (var activeOrder in memberOrders.LanraniaOrders)
                        {
                            activeOrderList.MemberOrders.Add(activeOrder);
                        }

                        // A fresh -1 entry closes the group. The child-click handler ignores it.
                        var loadingItem = new RalriLin.EntitiesV1.MemberOrder()
                        {
                            WebOrderNumber = -1,
                            TrackingStatus = "active",
                            OrderType = EnumOrderType.LanraNiaOrder
                        };

                        activeOrderList.MemberOrders.Add(loadingItem);
                    }
                    else
                    {
                        lanraNiaCompletedPageNumber++;

                        completedOrderList.MemberOrders.Remove(completedOrderList.MemberOrders.FirstOrDefault(memberOrder => memberOrder.WebOrderNumber == -1));

                        foreach (var orderToAdd in memberOrders.LanraniaOrders)
                        {
                            completedOrderList.MemberOrders.Add(orderToAdd);
                        }

                        var loadingItem = new RalriLin.EntitiesV1.MemberOrder()
                        {
                            WebOrderNumber = -1,
                            TrackingStatus = "completed",
                            OrderType = EnumOrderType.LanraNiaOrder
                        };

                        completedOrderList.MemberOrders.Add(loadingItem);
                    }
                }

                // A short page means the server has no more orders, so paging stops for this
                // group. With pageSize per request, a full last page leaves paging on until an empty
                // page comes back.
                if (memberOrders.LanraniaOrders == null || memberOrders.LanraniaOrders.Count == 0 || memberOrders.LanraniaOrders.Count < pageSize)
                {
                    // With pageSize 10 and the active counter at 2, FirstRecord is 21. A reply of
                    // 10 orders moves the counter to 3 and leaves paging on. A reply of 4 still
                    // appends them and moves the counter, but sets LoadMoreRecords to false.
                    if (trackingStatus == "active")
                    {
                        activeOrderList.LoadMoreRecords = false;
                    }
                    else
                    {
                        completedOrderList.LoadMoreRecords = false;
                    }
                }
            }
            catch (TimeoutException te)
            {
                AppUtil.TrackError(te);
                errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_load_data);
            }
            catch (System.Net.WebException webex)
            {
                // The same WebException gives a different message depending on whether the device
                // is online.
                if (await AppUtil.IsConnectedToInternet())
                {
                    errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_service_down);
                }
                else
                {
                    errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_service_not_internet);
                }
            }
            catch (ApplicationException ex)
            {
                AppUtil.TrackError(ex);
                // The exception's own message is shown to the user as is.
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                AppUtil.TrackError(ex);
                Android.Util.Log.Debug("Error", ex.Message);
                errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_service_down);
            }

            // This runs after success too; then the message is empty.
            UpdateAdapterData(errorSubtitle);
        }

        /// <summary>
        /// Fetches the single content item named "lanrania/payment/disclaimer" and shows the first
        /// result. Newlines are replaced with spaces so the text reads as one line of flowing text.
        /// On failure the disclaimer views are left untouched.
        /// </summary>
        public async Task GetdisclaimerContent()
        {
            string errorSubtitle = string.Empty;

            try
            {
                List<string> contentNames = new List<string>();
                contentNames.Add("lanrania/payment/disclaimer");
                var contents = await RalriLin.RepositoriesV1.Content.ContentRepository.GetContent(contentNames, 5);
                if (contents != null && !string.IsNullOrEmpty(contents.First().content.ToString()))
                {
                    disclaimerText.Visibility = ViewStates.Visible;
                    disclaimerBottomView.Visibility = ViewStates.Visible;
                    disclaimerTopView.Visibility = ViewStates.Visible;
                    // The cleaned text is written back into the content object before it is shown.
                    contents.First().content = contents.First().content.ToString().Replace("\n", " ");
                    disclaimerText.Text = contents.First().content.ToString() ?? "";
                }
            }
            catch (TimeoutException te)
            {
                AppUtil.TrackError(te);
                errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_load_data);
            }
            catch (System.Net.WebException webex)
            {
                if (await AppUtil.IsConnectedToInternet())
                {
                    errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_service_down);
                }
                else
                {
                    errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_service_not_internet);
                }
            }
            catch (ApplicationException ex)
            {
                AppUtil.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                AppUtil.TrackError(ex);
                Android.Util.Log.Debug("Error", ex.Message);
                errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_service_down);
            }
        }
        /// <summary>
        /// This is async void, so callers cannot await it. Errors are caught inside
        /// GetdisclaimerContent.
        /// </summary>
        public async void initDisclaimer()
        {
            await GetdisclaimerContent();
        }
        /// <summary>
        /// This works like GetLanraNiaMemberOrders but for the "dropOrders" group, with its own
        /// static counter and Mode 4. Orders are appended and LoadMoreRecords is changed only when
        /// trackingStatus is "dropOrders".
        /// </summary>
        public async Task GetDropMemberOrders(string trackingStatus)
        {
            string errorSubtitle = string.Empty;
            try
            {
                var p = new MemberOrderParams
                {
                    MemberId = userID,
                    FirstRecord = lanraNiaDropAndGoActivePageNumber * pageSize + 1,
                    OrderCount = pageSize,
                    Mode = 4,
                    TrackingStatus = trackingStatus,
                    SortBy = "",
                    SortOrder = ""
                };

                var dropOrderList = orderList.FirstOrDefault(order => order.TrackingStatus == "dropOrders");

                var memberOrders = (MemberOrderData)await UserSession.PerformTask("GetMemberOrders", p, Activity);


                // The counter moves only when orders came back and the status matches. A
                // mismatched status fetches but changes nothing.
                if (memberOrders.DropOrders != null && memberOrders.DropOrders.Count > 0 && trackingStatus == "dropOrders")
                {
                    lanraNiaDropAndGoActivePageNumber++;

                    dropOrderList.MemberOrders.Remove(dropOrderList.MemberOrders.FirstOrDefault(memberOrder => memberOrder.WebOrderNumber == -1));

                    foreach (var dropOrder in memberOrders.DropOrders)
                    {
                        dropOrderList.MemberOrders.Add(dropOrder);
                    }

                    var loadingItem = new RalriLin.EntitiesV1.MemberOrder()
                    {
                        WebOrderNumber = -1,
                        TrackingStatus = "dropOrders",
                        OrderType = EnumOrderType.DropAndGo
                    };

                    dropOrderList.MemberOrders.Add(loadingItem);
                }

                if (memberOrders.DropOrders == null || memberOrders.DropOrders.Count == 0 || memberOrders.DropOrders.Count < pageSize)
                {
                    if (trackingStatus == "dropOrders")
                    {
                        dropOrderList.LoadMoreRecords = false;
                    }
                }
            }
            catch (TimeoutException te)
            {
                AppUtil.TrackError(te);
                errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_load_data);
            }
            catch (System.Net.WebException webex)
            {
                if (await AppUtil.IsConnectedToInternet())
                {
                    errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_service_down);
                }
                else
                {
                    errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_service_not_internet);
                }
            }
            catch (ApplicationException ex)
            {
                AppUtil.TrackError(ex);
                errorSubtitle = ex.Message;
            }
            catch (Exception ex)
            {
                AppUtil.TrackError(ex);
                Android.Util.Log.Debug("Error", ex.Message);
                errorSubtitle = AppUtil.GetStringResource(Activity, Resource.String.tost_service_down);
            }

            UpdateAdapterData(errorSubtitle);
        }

        /// <summary>
        /// Nothing happens once the fragment has no Activity or adapter. ClearData runs on the
        /// calling thread, then the adapter is refilled from the whole orderList on the UI thread.
        /// </summary>
        public void UpdateAdapterData(string errorMessage = "")
        {
            var activity = Activity;
            if (adapter != null && activity != null)
            {
                adapter.ClearData();
                activity.RunOnUiThread(() =>
                {
                    adapter.FeedData(orderList, errorMessage);
                    adapter.NotifyDataSetChanged();
                    // Expanding the recorded group again keeps the group being paged open after
                    // the full refresh.
                    menuList.ExpandGroup(OrderTrackingActivity.previousGroup);
                });
            }
        }

        public override void OnPause()
        {
            // Pending toasts are cancelled so they do not outlive the visible fragment.
            AppUtil.CancelToast();
            base.OnPause();
        }


    }
}
