/*
 * Shows a member's orders as an expandable list: each group is one MemberOrderWrapper, drawn as a
 * status header, and its MemberOrders are drawn as child rows, the last of which becomes a footer.
 * The owning screen fills the list through FeedData and empties it through ClearData. A tap on the
 * footer calls a fetch method on the fragment that orderType selects. Expanding a group collapses
 * every other one, so at most one group is open.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using IxtaLia.Activities;
using IxtaLia.Activities.Content;
using IxtaLia.Activities.OrderTracking;
using IxtaLia.Fragments;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Wrappers;
using RalriLin;
using RalriLin.Entities;
using RalriLin.EntitiesV1;

namespace IxtaLia.Adapters
{
public class MemberOrdersAdapter : BaseExpandableListAdapter
{
/// <summary>
/// Tapping the span opens the FreshDesk support screen when the app setting enables it, otherwise
/// the main support screen; any exception while starting it is ignored.
/// </summary>
private class OrderStatusClickableSpan : ClickableSpan
{
Activity activityInstance;
public OrderStatusClickableSpan(Activity activityInstance)
{
this.activityInstance = activityInstance;
}
public override void OnClick(Android.Views.View widget)
{
try
{
Intent intent;
if (IxtaLialication.Current.AppSettings.isFreshDeskSupportEnabled)
intent = new Intent(Application.Context, typeof(SupportFreshDeskActivity));
else
intent = new Intent(Application.Context, typeof(SupportMainActivity));

activityInstance.StartActivity(intent);
}
catch (Exception)
{
}
}
}

/// <summary>
/// Later code only dereferences the fragment that matches orderType, so the other one is never
/// used.
/// </summary>
public MemberOrdersAdapter(Activity activityContext, LanraNiaOrderTrackingFragment lanraNiaOrderTrackingFragment, WeSellOrderTrackingFragment weSellOrderTrackingFragment, EnumOrderType orderType) : base()
{
this.context = activityContext;
this.memberOrderList = new List<MemberOrderWrapper>();
this.lanraNiaOrderTrackingFragmentRef = lanraNiaOrderTrackingFragment;
this.weSellOrderTrackingFragmentRef = weSellOrderTrackingFragment;
this.orderType = orderType;
}

public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
{
View view = convertView;

if (view == null)
view = context.LayoutInflater.Inflate(Resource.Layout.MemberOrderRow, null);
// Maps TrackingStatus to a label: "active" and "completed" get their own strings, and any other
// value, null included, gets the trade-in box string.
view.FindViewById<TextView>(Resource.Id.trackingStatusText).Text = memberOrderList[groupPosition].TrackingStatus == "active" ? Common.GetStringResource(context, Resource.String.emailPreferenceActive) : memberOrderList[groupPosition].TrackingStatus == "completed" ? Common.GetStringResource(context, Resource.String.order_status_completed) : Common.GetStringResource(context, Resource.String.trade_in_box_status);
if (isExpanded)
view.FindViewById<ImageView>(Resource.Id.expandImage).SetImageResource(Resource.Drawable.upArrow);
else
view.FindViewById<ImageView>(Resource.Id.expandImage).SetImageResource(Resource.Drawable.downArrow);

return view;
}



public override void OnGroupExpanded(int groupPosition)
{
// The ExpandableListView comes from whichever fragment orderType selects, so that fragment's
// menuList must already be set.
ExpandableListView listView = orderType == EnumOrderType.LanraNia ? lanraNiaOrderTrackingFragmentRef.menuList : weSellOrderTrackingFragmentRef.menuList;
for (int i = 0, count = GroupCount; i < count; i++)
{
if (i != groupPosition)
listView.CollapseGroup(i);
}

listView.SetItemChecked(groupPosition, true);
listView.SetSelectedGroup(groupPosition);
}

public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
{
View view = convertView;
// A fresh row is inflated on every call and convertView is overwritten, so the click handlers
// below never accumulate on a reused view.
view = context.LayoutInflater.Inflate(Resource.Layout.MemberOrderChildRow, null);
// The order block is filled only for an entry whose WebOrderNumber is positive. A null entry or a
// null MemberOrders list falls through to the empty-orders layout below.
if (memberOrderList[groupPosition].MemberOrders != null && memberOrderList[groupPosition].MemberOrders[childPosition] != null && memberOrderList[groupPosition].MemberOrders.Count > 0)
{
MemberOrder item = memberOrderList[groupPosition].MemberOrders[childPosition];
if (memberOrderList[groupPosition].MemberOrders != null && memberOrderList[groupPosition].MemberOrders.Count > 0 && memberOrderList[groupPosition].MemberOrders[childPosition].WebOrderNumber > 0)
{
view.FindViewById<LinearLayout>(Resource.Id.emptyOrders).Visibility = ViewStates.Gone;
view.FindViewById<LinearLayout>(Resource.Id.completedOrders).Visibility = ViewStates.Visible;
view.FindViewById<TextView>(Resource.Id.webOrderNumber).Text = item.WebOrderNumber.ToString();
view.FindViewById<TextView>(Resource.Id.webOrderDate).Text = item.Date.ToString("yyyy-MM-dd");
view.FindViewById<TextView>(Resource.Id.webOrderStatus).Text = item.OrderStatus;
}

// The last child of a group is drawn as the footer instead of an order row: it is the placeholder
// (WebOrderNumber -1) that the fragments add after each group's orders.
if (memberOrderList != null && memberOrderList.Count > 0 && childPosition == GetChildrenCount(groupPosition) - 1)
{

view = context.LayoutInflater.Inflate(Resource.Layout.MemberOrderRowfooter, null);
LinearLayout footerLoaderLinearLayout = (LinearLayout)view.FindViewById(Resource.Id.loaderLinearLayout);
footerLoaderLinearLayout.Visibility = ViewStates.Gone;
LinearLayout footerTextLinearLayout = (LinearLayout)view.FindViewById(Resource.Id.footerTextLinearLayout);
TextView lblListFooter = (TextView)view.FindViewById(Resource.Id.loadMore);
TextView lblListRetryFooter = (TextView)view.FindViewById(Resource.Id.retryLoading);
lblListRetryFooter.Visibility = ViewStates.Gone;

// When more pages remain, both footer labels get handlers. Each handler swaps the text for the
// spinner, stores the group in OrderTrackingActivity.previousGroup, and asks for the next page of
// that TrackingStatus: "dropOrders" goes to GetDropMemberOrders, other LanraNia statuses go to
// GetLanraNiaMemberOrders, and WeSell statuses go to GetSellMemberOrders. When no more pages
// remain, the footer only says loading is finished.
if (memberOrderList[groupPosition].LoadMoreRecords == true)
{
if (lblListFooter != null)
{
lblListFooter.Click += async (sender, e) =>
{
footerTextLinearLayout.Visibility = ViewStates.Gone;
footerLoaderLinearLayout.Visibility = ViewStates.Visible;
OrderTrackingActivity.previousGroup = groupPosition;

if (orderType == EnumOrderType.LanraNia)
if (item.TrackingStatus == "dropOrders")
await lanraNiaOrderTrackingFragmentRef.GetDropMemberOrders(item.TrackingStatus);
else
await lanraNiaOrderTrackingFragmentRef.GetLanraNiaMemberOrders(item.TrackingStatus);
else
await weSellOrderTrackingFragmentRef.GetSellMemberOrders(item.TrackingStatus);
};
}

if (lblListRetryFooter != null)
{
lblListRetryFooter.Click += async (sender, e) =>
{
footerTextLinearLayout.Visibility = ViewStates.Gone;
footerLoaderLinearLayout.Visibility = ViewStates.Visible;
OrderTrackingActivity.previousGroup = groupPosition;

if (orderType == EnumOrderType.LanraNia)
if (memberOrderList[groupPosition].TrackingStatus == "dropOrders")
await lanraNiaOrderTrackingFragmentRef.GetDropMemberOrders(memberOrderList[groupPosition].TrackingStatus);
else
await lanraNiaOrderTrackingFragmentRef.GetLanraNiaMemberOrders(item.TrackingStatus);
else
await weSellOrderTrackingFragmentRef.GetSellMemberOrders(item.TrackingStatus);
};
}

// An error kept from the last FeedData turns the label gray, shows the message in its place, and
// reveals the retry label.
if (!string.IsNullOrEmpty(errorMessage))
{
lblListFooter.SetTextColor(Color.Rgb(102, 102, 102));
lblListFooter.Text = this.errorMessage;
lblListRetryFooter.Visibility = ViewStates.Visible;
}
else
lblListFooter.Text = Common.GetStringResource(context, Resource.String.loadingOrders);
}

else
lblListFooter.Text = Common.GetStringResource(context, Resource.String.finishedLoadingOrders);
}
}
else
{
// Reached when MemberOrders is null or the entry is null; GetChildrenCount reports one child for
// such a group, so this row is the one drawn.
view.FindViewById<LinearLayout>(Resource.Id.completedOrders).Visibility = ViewStates.Gone;
view.FindViewById<LinearLayout>(Resource.Id.emptyOrders).Visibility = ViewStates.Visible;
}


// FindViewById returns null when the current layout has no such button, and then no handler is
// added; a tap opens HomeActivity.
Button getStartedButton = view.FindViewById<Button>(Resource.Id.getStarted);
if (getStartedButton != null)
{
getStartedButton.Click += (sender, e) =>
{
var intent = new Intent(Application.Context, typeof(HomeActivity));
context.StartActivity(intent);
};
}

return view;
}

/// <summary>
/// Appends rather than replaces, so pages accumulate. The error message is overwritten on each
/// call, so passing null or empty clears a previous error. The change notice is posted to the UI
/// thread, so callers may feed data from a background task.
/// </summary>
public void FeedData(IEnumerable<MemberOrderWrapper> newData, string errorMessage)
{
this.errorMessage = errorMessage;
foreach (var item in newData)
memberOrderList.Add(item);


context.RunOnUiThread(() => NotifyDataSetChanged());
}

public void ClearData()
{
// Does not notify the list view; the view only refreshes at the next notification, such as the one
// FeedData posts.
this.memberOrderList.Clear();
}

/// <summary>
/// A group with a null MemberOrders list still reports one child, so the empty-orders row can be
/// drawn; an empty list reports zero children.
/// </summary>
public override int GetChildrenCount(int groupPosition) => (memberOrderList != null && memberOrderList.Count > 0 && memberOrderList[groupPosition].MemberOrders != null) ? memberOrderList[groupPosition].MemberOrders.Count : 1;

public override int GroupCount => memberOrderList.Count;

public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

public override long GetChildId(int groupPosition, int childPosition) => childPosition;

public override Java.Lang.Object GetGroup(int groupPosition) => null;

public override long GetGroupId(int groupPosition) => groupPosition;

public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

public override bool HasStableIds => true;

private Activity context;
private List<MemberOrderWrapper> memberOrderList;
private EnumOrderType orderType;
private LanraNiaOrderTrackingFragment lanraNiaOrderTrackingFragmentRef;
private WeSellOrderTrackingFragment weSellOrderTrackingFragmentRef;
/// <summary>
/// Error text from the latest FeedData, shown in a group's footer while more records remain.
/// </summary>
private string errorMessage;
}


}
