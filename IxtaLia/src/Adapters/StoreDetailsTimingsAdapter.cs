/*
 * Shows a store's weekly opening hours as seven fixed rows, from Saturday through Friday. Each
 * bind picks that day's opening, closing and break times from StoreDetailsData and passes them to
 * setDayTimeText. setDayTimeText fills the row's text, highlights the row for today, and reports
 * whether a break line applies. The bind then reveals the break layout when it does.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using RalriLin;
using RalriLin.Entities;
using RalriLin.Messages.Stores;

namespace IxtaLia.Adapters
{
public class StoreDetailsTimingsAdapter : RecyclerView.Adapter
{
public Activity activity;
StoreDetailsData storeDetails;

public StoreDetailsTimingsAdapter(Activity activity, StoreDetailsData storeDetails)
{
this.activity = activity;
this.storeDetails = storeDetails;
}

/// <summary>
/// Always seven rows, one per weekday, whatever the store data holds.
/// </summary>
public override int ItemCount => 7;

public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
{
StoreTimingsViewHolder vh = holder as StoreTimingsViewHolder;

bool LL_BreakTimingsLayout = false;



// Position 0 is Saturday and 6 is Friday; the default branch repeats Saturday and cannot be
// reached with seven rows.
switch (position)
{
case 0:
LL_BreakTimingsLayout = setDayTimeText(vh.tvDayText, vh.tvDayTimeText, Resource.String.dg_Saturday, DayOfWeek.Saturday, storeDetails.Store.Timings.Open.Saturday, storeDetails.Store.Timings.Close.Saturday, storeDetails.Store.BreakTimings.Starts.Saturday, storeDetails.Store.BreakTimings.Ends.Saturday, vh.tvBreakDayText, vh.tvBreakDayTimeText);
break;
case 1:
LL_BreakTimingsLayout = setDayTimeText(vh.tvDayText, vh.tvDayTimeText, Resource.String.dg_Sunday, DayOfWeek.Sunday, storeDetails.Store.Timings.Open.Sunday, storeDetails.Store.Timings.Close.Sunday, storeDetails.Store.BreakTimings.Starts.Sunday, storeDetails.Store.BreakTimings.Ends.Sunday, vh.tvBreakDayText, vh.tvBreakDayTimeText);
break;
case 2:
LL_BreakTimingsLayout = setDayTimeText(vh.tvDayText, vh.tvDayTimeText, Resource.String.dg_Monday, DayOfWeek.Monday, storeDetails.Store.Timings.Open.Monday, storeDetails.Store.Timings.Close.Monday, storeDetails.Store.BreakTimings.Starts.Monday, storeDetails.Store.BreakTimings.Ends.Monday, vh.tvBreakDayText, vh.tvBreakDayTimeText);
break;
case 3:
LL_BreakTimingsLayout = setDayTimeText(vh.tvDayText, vh.tvDayTimeText, Resource.String.dg_Tuesday, DayOfWeek.Tuesday, storeDetails.Store.Timings.Open.Tuesday, storeDetails.Store.Timings.Close.Tuesday, storeDetails.Store.BreakTimings.Starts.Tuesday, storeDetails.Store.BreakTimings.Ends.Tuesday, vh.tvBreakDayText, vh.tvBreakDayTimeText);
break;
case 4:
LL_BreakTimingsLayout = setDayTimeText(vh.tvDayText, vh.tvDayTimeText, Resource.String.dg_Wednesday, DayOfWeek.Wednesday, storeDetails.Store.Timings.Open.Wednesday, storeDetails.Store.Timings.Close.Wednesday, storeDetails.Store.BreakTimings.Starts.Wednesday, storeDetails.Store.BreakTimings.Ends.Wednesday, vh.tvBreakDayText, vh.tvBreakDayTimeText);
break;
case 5:
LL_BreakTimingsLayout = setDayTimeText(vh.tvDayText, vh.tvDayTimeText, Resource.String.dg_Thursday, DayOfWeek.Thursday, storeDetails.Store.Timings.Open.Thursday, storeDetails.Store.Timings.Close.Thursday, storeDetails.Store.BreakTimings.Starts.Thursday, storeDetails.Store.BreakTimings.Ends.Thursday, vh.tvBreakDayText, vh.tvBreakDayTimeText);
break;
case 6:
LL_BreakTimingsLayout = setDayTimeText(vh.tvDayText, vh.tvDayTimeText, Resource.String.dg_Friday, DayOfWeek.Friday, storeDetails.Store.Timings.Open.Friday, storeDetails.Store.Timings.Close.Friday, storeDetails.Store.BreakTimings.Starts.Friday, storeDetails.Store.BreakTimings.Ends.Friday, vh.tvBreakDayText, vh.tvBreakDayTimeText);
break;
default:
LL_BreakTimingsLayout = setDayTimeText(vh.tvDayText, vh.tvDayTimeText, Resource.String.dg_Saturday, DayOfWeek.Saturday, storeDetails.Store.Timings.Open.Saturday, storeDetails.Store.Timings.Close.Saturday, storeDetails.Store.BreakTimings.Starts.Saturday, storeDetails.Store.BreakTimings.Ends.Saturday, vh.tvBreakDayText, vh.tvBreakDayTimeText);
break;
}

// Shown only when setDayTimeText wrote a break line for this day.
if (LL_BreakTimingsLayout)
vh.ll_BreakTimingsLayout.Visibility = ViewStates.Visible;






}

public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
{
View itemView = LayoutInflater.From(parent.Context).
Inflate(Resource.Layout.store_timings, parent, false);
return new StoreTimingsViewHolder(itemView);
}

/// <summary>
/// Builds the hours line from the opening and closing strings, matching "closed" in any letter
/// case. Examples: "9:00" and "21:00" give "9:00    -    21:00"; "9:00" and "closed" give the
/// Timming_Closed string alone; "Closed" and "Closed" also give the Timming_Closed string alone; an
/// empty opening time with "21:00" gives " 21:00".
/// </summary>
private bool setDayTimeText(TextView day, TextView time, int dayTextResource, dynamic dayOfWeekText, string openingTime, string closingTime, string breakStartTime, string breakEndTime, TextView tvBreakDayText, TextView tvBreakDayTimeText)
{
string closedText = "closed";

day.Text = Common.GetStringResource(activity, dayTextResource);

time.Text = (!string.IsNullOrEmpty(openingTime) ? (openingTime.ToLower() != closedText && closingTime.ToLower() != closedText ? openingTime + "    -    " : Common.GetStringResource(activity, Resource.String.Timming_Closed)) : " ") + (!string.IsNullOrEmpty(closingTime) ? (closingTime.ToLower() != closedText ? closingTime : "") : " ");
// Today's row is drawn green at text size 20. Because dayOfWeekText is dynamic, its comparison
// with today's DayOfWeek is resolved at run time.
if (DateTime.Today.DayOfWeek == dayOfWeekText)
{
day.SetTextColor(Color.Rgb(64, 176, 0));
time.SetTextColor(Color.Rgb(64, 176, 0));
day.TextSize = 20;
time.TextSize = 20;
}

// A break line is written only when both break times are present, neither is "closed", and the
// hours line is not exactly the closed string; the true result tells the bind to reveal the break
// layout. Example: "13:00" and "14:00" give "13:00    -    14:00".
if (!string.IsNullOrEmpty(breakStartTime) && !string.IsNullOrEmpty(breakEndTime) && breakStartTime.ToLower() != closedText && breakEndTime.ToLower() != closedText && time.Text != Common.GetStringResource(activity, Resource.String.Timming_Closed))
{

tvBreakDayText.Text = Common.GetStringResource(activity, Resource.String.closedBetween);
tvBreakDayTimeText.Text = breakStartTime + "    -    " + breakEndTime;

return true;
}

return false;
}
}




/// <summary>
/// Holds the day, hours and break views of one store_timings row, looked up once when the holder is
/// created.
/// </summary>
public class StoreTimingsViewHolder : RecyclerView.ViewHolder
{
public TextView tvDayText { get; set; }

public TextView tvDayTimeText { get; set; }

public TextView tvBreakDayText { get; set; }

public TextView tvBreakDayTimeText { get; set; }

public LinearLayout ll_BreakTimingsLayout { get; set; }

public StoreTimingsViewHolder(View itemView) : base(itemView)
{
tvDayText = itemView.FindViewById<TextView>(Resource.Id.tvDayText);
tvDayTimeText = itemView.FindViewById<TextView>(Resource.Id.tvDayTimeText);
tvBreakDayText = itemView.FindViewById<TextView>(Resource.Id.tvBreakDayText);
tvBreakDayTimeText = itemView.FindViewById<TextView>(Resource.Id.tvBreakDayTimeText);
ll_BreakTimingsLayout = itemView.FindViewById<LinearLayout>(Resource.Id.ll_BreakTimingsLayout);
}

}
}
