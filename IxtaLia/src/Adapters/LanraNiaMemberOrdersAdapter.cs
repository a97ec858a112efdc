/*
 * Drives an Android ExpandableListView of member orders grouped by tracking status. Each
 * MemberOrderWrapper in memberOrderList is one group and its MemberOrders are that group's
 * children. Callers empty the list with ClearData and append with FeedData, which also stores a
 * shared error message and refreshes the list on the UI thread. For the last child of each group
 * the row becomes a footer that offers more records, shows the stored error with a retry, or says
 * all records are shown. Load-more and retry taps call back into one of the two tracking
 * fragments, chosen by orderType.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using IxtaLia.Activities;
using IxtaLia.Activities.Content;
using IxtaLia.Activities.OrderTracking;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Wrappers;

using RalriLin.Entities;

using Java.Lang;

namespace IxtaLia.Adapters
{
    public class LanraNiaMemberOrdersAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Activity used to inflate rows, read string resources, find the list view when a group
        /// expands, run refreshes on the UI thread and start other activities.
        /// </summary>
        private Activity context;

        /// <summary>
        /// Backing data: one entry per group, in display order. Entries are only appended by
        /// FeedData or removed all at once by ClearData.
        /// </summary>
        private List<MemberOrderWrapper> memberOrderList;

        /// <summary>
        /// Picks the load target: WebBuy sends requests to the lanrania fragment, and any other
        /// value sends them to the we-sell fragment.
        /// </summary>
        private EnumOrderType orderType;

        private LanraNiaOrderTrackingFragment lanraNiaOrderTrackingFragmentRef = null;

        private WeSellOrderTrackingFragment weSellOrderTrackingFragmentRef = null;

        /// <summary>
        /// One message shared by every group. It is overwritten on each FeedData call, including
        /// with null or empty, which brings back the normal load-more text.
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanraNiaMemberOrdersAdapter"/> class.
        /// </summary>
        /// <param name="activityContext">The activity context.</param>
        /// <param name="lanraNiaOrderTrackingFragment">The lanrania order tracking fragment.</param>
        /// <param name="weSellOrderTrackingFragment">The we sell order tracking fragment.</param>
        /// <param name="orderType">Type of the order.</param>
        public LanraNiaMemberOrdersAdapter(
            Activity activityContext,
            LanraNiaOrderTrackingFragment lanraNiaOrderTrackingFragment,
            WeSellOrderTrackingFragment weSellOrderTrackingFragment,
            EnumOrderType orderType)
        {
            this.context = activityContext;
            this.memberOrderList = new List<MemberOrderWrapper>();
            this.lanraNiaOrderTrackingFragmentRef = lanraNiaOrderTrackingFragment;
            this.weSellOrderTrackingFragmentRef = weSellOrderTrackingFragment;
            this.orderType = orderType;
        }

        public override Android.Views.View GetGroupView(int groupPosition, bool isExpanded, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            // Group headers always use the same layout, so a recycled convertView can be rebound
            // directly.
            View rowView = convertView;
            if (rowView == null)
            {
                rowView = context.LayoutInflater.Inflate(Resource.Layout.track_order_group_item, null);
            }

            // "dropOrders" gets the trade-in box title; any other status than "active" or
            // "completed" falls through to the abandoned title.
            rowView.FindViewById<TextView>(Resource.Id.textViewOrderCategoriesTitle).Text = memberOrderList[groupPosition].TrackingStatus == "active" ? Common.GetStringResource(context, Resource.String.orders_tracking_status_active) : (memberOrderList[groupPosition].TrackingStatus == "completed" ? Common.GetStringResource(context, Resource.String.orders_tracking_status_completed) : (memberOrderList[groupPosition].TrackingStatus == "dropOrders" ? Common.GetStringResource(context, Resource.String.trade_in_box_status) : Common.GetStringResource(context, Resource.String.orders_tracking_status_abandoned)));

            // The arrow follows the expanded state: up when the group is open, down when it is
            // closed.
            if (isExpanded)
            {
                rowView.FindViewById<ImageView>(Resource.Id.trackingGroupIndicator).SetImageResource(Resource.Drawable.uparrow);
            }
            else
            {
                rowView.FindViewById<ImageView>(Resource.Id.trackingGroupIndicator).SetImageResource(Resource.Drawable.downarrow);
            }

            return rowView;
        }

        /// <summary>
        /// Collapses every other group so only the one just opened stays expanded. The list is
        /// found through the activity by id, so this throws if the activity layout has no
        /// lanraniaExpandbleListView.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            ExpandableListView expandableListView = context.FindViewById<ExpandableListView>(Resource.Id.lanraniaExpandbleListView);
            // Collapsing every index except groupPosition keeps at most one group open at a time,
            // like an accordion. With 4 groups and group 2 opened, groups 0, 1 and 3 are
            // collapsed.
            int count = GroupCount;
            for (int i = 0; i < count; i++)
            {
                if (i != groupPosition)
                {
                    expandableListView.CollapseGroup(i);
                }
            }

            // Marks the opened group as checked and moves the list so the group is shown.
            expandableListView.SetItemChecked(groupPosition, true);
            expandableListView.SetSelectedGroup(groupPosition);
        }

        public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            View rowView = convertView;
            // convertView is not reused, so each call inflates a fresh row. The Click handlers
            // added below therefore never pile up on a recycled view. This also lets the row be
            // swapped for a different layout further down.
            rowView = context.LayoutInflater.Inflate(Resource.Layout.track_order_child_item, null);

            // GetChildrenCount reports one child for a group whose MemberOrders is null. That
            // child fails this test and goes to the else branch, which shows the no-order layout.
            if (memberOrderList[groupPosition].MemberOrders != null && memberOrderList[groupPosition].MemberOrders[childPosition] != null && memberOrderList[groupPosition].MemberOrders.Count > 0)
            {
                var item = memberOrderList[groupPosition].MemberOrders[childPosition];

                // Order fields are filled in only when WebOrderNumber is positive. Otherwise the
                // child row keeps the visibility it had when it was inflated.
                if (memberOrderList[groupPosition].MemberOrders != null && memberOrderList[groupPosition].MemberOrders.Count > 0 && memberOrderList[groupPosition].MemberOrders[childPosition].WebOrderNumber > 0)
                {
                    rowView.FindViewById<LinearLayout>(Resource.Id.layoutNoOrder).Visibility = ViewStates.Gone;
                    rowView.FindViewById<LinearLayout>(Resource.Id.layoutChildHolder).Visibility = ViewStates.Visible;

                    rowView.FindViewById<TextView>(Resource.Id.webOrderId).Text = item.WebOrderNumber.ToString();
                    rowView.FindViewById<TextView>(Resource.Id.webOrderPlacedDate).Text = item.Date.ToString("yyyy-MM-dd");
                    // In WebBuy mode, orders in the drop group show a fixed dropped-off label
                    // instead of the order's own status text.
                    if (orderType == EnumOrderType.WebBuy && memberOrderList[groupPosition].TrackingStatus == "dropOrders")
                    {
                        rowView.FindViewById<TextView>(Resource.Id.webOrderStatus).Text = Common.GetStringResource(context, Resource.String.lanrania_dropped_off);
                    }
                    else
                    {
                        rowView.FindViewById<TextView>(Resource.Id.webOrderStatus).Text = item.OrderStatus;
                    }
                }

                // The last child of a group is replaced by the footer layout, and the order values
                // bound above are not carried into it. For example, a group with 3 orders has
                // GetChildrenCount 3, so childPosition 2 becomes the footer.
                if (memberOrderList != null && memberOrderList.Count > 0 && childPosition == GetChildrenCount(groupPosition) - 1)
                {
                    rowView = context.LayoutInflater.Inflate(Resource.Layout.track_order_child_footer_item, null);

                    LinearLayout footerLoaderLinearLayout = (LinearLayout)rowView.FindViewById(Resource.Id.layoutForLoader);
                    // The loader stays hidden until a load-more or retry tap swaps it in for the
                    // text.
                    footerLoaderLinearLayout.Visibility = ViewStates.Gone;

                    LinearLayout footerTextLinearLayout = (LinearLayout)rowView.FindViewById(Resource.Id.layoutForText);

                    TextView loadMoreTextView = (TextView)rowView.FindViewById(Resource.Id.txtOrderTrackingStatus);
                    TextView tryAgainTextView = (TextView)rowView.FindViewById(Resource.Id.loadMoreTryAgain);
                    // Try-again stays hidden unless an error message is shown below.
                    tryAgainTextView.Visibility = ViewStates.Gone;

                    if (memberOrderList[groupPosition].LoadMoreRecords)
                    {
                        if (loadMoreTextView != null)
                        {
                            // The handler captures this bind's item and groupPosition. It hides
                            // the footer text, shows the loader, records the group in a static
                            // field on LanraNiaOrderTrackingActivity, and then awaits the fragment
                            // request.
                            loadMoreTextView.Click += async (sender, e) =>
                            {
                                footerTextLinearLayout.Visibility = ViewStates.Gone;
                                footerLoaderLinearLayout.Visibility = ViewStates.Visible;
                                LanraNiaOrderTrackingActivity.previousGroup = groupPosition;
                                if (orderType == EnumOrderType.WebBuy)
                                {
                                    // lanraNia and Drop active orders fetched in two different requests
                                    if (item.TrackingStatus == "dropOrders")
                                    {
                                        await this.lanraNiaOrderTrackingFragmentRef.GetDropMemberOrders(item.TrackingStatus);
                                    }
                                    else
                                    {
                                        await this.lanraNiaOrderTrackingFragmentRef.GetLanraNiaMemberOrders(item.TrackingStatus);
                                    }
                                }
                                else
                                {
                                    await this.weSellOrderTrackingFragmentRef.GetSellMemberOrders(item.TrackingStatus);
                                }
                            };
                        }

                        if (tryAgainTextView != null)
                        {
                            // Retry follows the same steps as load-more: it swaps the text for the
                            // loader, records the group and re-requests through the fragment
                            // chosen by orderType.
                            tryAgainTextView.Click += async (sender, e) =>
                            {
                                footerTextLinearLayout.Visibility = ViewStates.Gone;
                                footerLoaderLinearLayout.Visibility = ViewStates.Visible;
                                LanraNiaOrderTrackingActivity.previousGroup = groupPosition;
                                if (orderType == EnumOrderType.WebBuy)
                                {
                                    // Like the load-more handler, retry routes drop groups to the
                                    // drop request.
                                    if (memberOrderList[groupPosition].TrackingStatus == "dropOrders")
                                    {
                                        // lanraNia and Drop active orders fetched in two different requests
                                        await this.lanraNiaOrderTrackingFragmentRef.GetDropMemberOrders(memberOrderList[groupPosition].TrackingStatus);
                                    }
                                    else
                                    {
                                        await this.lanraNiaOrderTrackingFragmentRef.GetLanraNiaMemberOrders(item.TrackingStatus);
                                    }
                                }
                                else
                                {
                                    await this.weSellOrderTrackingFragmentRef.GetSellMemberOrders(item.TrackingStatus);
                                }
                            };
                        }

                        // Because errorMessage is shared, a stored error appears in the footer of
                        // every group that still has more records to load. The text turns grey and
                        // the try-again link becomes visible.
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            loadMoreTextView.SetTextColor(Color.Rgb(102, 102, 102));
                            loadMoreTextView.Text = errorMessage;
                            tryAgainTextView.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            loadMoreTextView.Text = Common.GetStringResource(context, Resource.String.load_more_transactions);
                        }
                    }
                    else
                    {
                        // When there are no more records to load, the footer only says that
                        // everything is being shown.
                        loadMoreTextView.Text = Common.GetStringResource(context, Resource.String.you_are_viewing);
                    }
                }
            }
            else
            {
                // Null MemberOrders, or a null order at this position, shows the no-order layout
                // instead of order details.
                rowView.FindViewById<LinearLayout>(Resource.Id.layoutChildHolder).Visibility = ViewStates.Gone;
                rowView.FindViewById<LinearLayout>(Resource.Id.layoutNoOrder).Visibility = ViewStates.Visible;
            }

            // Only layouts that contain orderStartShoppingButton get this handler. For other
            // layouts FindViewById returns null and the step is skipped.
            Button createInvoiceButton = rowView.FindViewById<Button>(Resource.Id.orderStartShoppingButton);
            if (createInvoiceButton != null)
            {
                createInvoiceButton.Click += (sender, e) =>
                {
                    Intent intent = new Intent(Android.App.Application.Context, typeof(HomeActivity));
                    context.StartActivity(intent);
                };
            }

            return rowView;
        }

        /// <summary>
        /// Appends to the existing groups rather than replacing them, so a fresh load needs
        /// ClearData first. The refresh is posted with RunOnUiThread, so callers can invoke this
        /// after an await on another thread.
        /// </summary>
        public void FeedData(IEnumerable<MemberOrderWrapper> newData, string errorMessage)
        {
            this.errorMessage = errorMessage;

            foreach (var item in newData)
            {
                this.memberOrderList.Add(item);
            }

            this.context.RunOnUiThread(() =>
            {
                NotifyDataSetChanged();
            });
        }

        public void ClearData()
        {
            // Does not notify the list view. The visible rows change only once a later FeedData
            // triggers NotifyDataSetChanged.
            this.memberOrderList.Clear();
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // A null MemberOrders yields one child so the group can show its no-order row. An
            // empty non-null list falls through and yields 0 children.
            if (memberOrderList == null || memberOrderList.Count <= 0 || memberOrderList[groupPosition].MemberOrders == null)
            {
                return 1; //for 0 items
            }
            return memberOrderList[groupPosition].MemberOrders.Count; //for count of items in logged in member for lanrania
        }

        public override int GroupCount
        {
            get { return this.memberOrderList.Count; }
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Returns no objects, so rows are always built from memberOrderList by index and never
            // from GetChild or GetGroup.
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            // Ids are just positions, and HasStableIds reports them as stable, so the ids follow
            // positions whenever data is cleared or appended.
            return (long)groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        /// <summary>
        /// A clickable text span that opens the support screen. It picks SupportFreshDeskActivity
        /// when the app setting enables FreshDesk support and SupportMainActivity otherwise. Any
        /// exception thrown while building or starting the intent is caught and ignored.
        /// </summary>
        private class OrderStatusClickableSpan : ClickableSpan
        {
            private Activity activityInstance = null;

            public OrderStatusClickableSpan(Activity activityInstance)
            {
                this.activityInstance = activityInstance;
            }

            public override void OnClick(Android.Views.View widget)
            {
                try
                {
                    Intent supportActivity;
                    if(IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
                    {
                        supportActivity = new Intent(Android.App.Application.Context, typeof(SupportFreshDeskActivity));
                    }
                    else
                    {
                        supportActivity = new Intent(Android.App.Application.Context, typeof(SupportMainActivity));
                    }
                    
                    this.activityInstance.StartActivity(supportActivity);
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
