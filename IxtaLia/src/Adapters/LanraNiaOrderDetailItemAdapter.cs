/*
 * Supplies the rows of an order-detail list, one per BoxDetailWrapper, and draws each into a
 * recycled row view. FeedData stores an order type and appends items. GetView reads that order
 * type on every call to decide which of the delivery charge, status, status time and notes lines
 * appear, and whether the subtotal is struck through. Each row view keeps its looked-up TextViews
 * in an OrderDetailItemViewHolder held in the view's Tag, so a reused view skips inflating and
 * lookups. Values are wrapped in small HTML fragments and passed to Html.FromHtml to show them
 * bold and dark grey.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using IxtaLia.Activities;
using IxtaLia.Helpers;
using RalriLin.Entities;
using System.Collections.Generic;
using System;
using Android.Content;
using Android.Text;
using Android.Graphics;

namespace IxtaLia.Adapters
{
    public class LanraNiaOrderDetailItemAdapter : BaseAdapter<BoxDetailWrapper>
    {
        readonly List<BoxDetailWrapper> items;
        readonly string countryCode, currencySymbol;
        readonly Activity context;
        /// <summary>
        /// Set by FeedData and read on every GetView call; it applies to all rows at once, not per
        /// item.
        /// </summary>
        EnumOrderType enumOrderType;
        bool displayOrderDetail;

        public LanraNiaOrderDetailItemAdapter(Activity act)
        {
            context = act;
            // Both values are read from the application's current settings once, at construction.
            countryCode = IxtaLialication.Current.CountryCode;
            currencySymbol = IxtaLialication.Current.CurrencySymbol;
            items = new List<BoxDetailWrapper>();
        }

        public override long GetItemId(int position) { return position; }

        public override BoxDetailWrapper this[int position] { get { return items[position]; } }

        public override int Count { get { return items.Count; } }

        /// <summary>
        /// Notifying here makes any attached list redraw with no rows.
        /// </summary>
        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Adds to whatever is already held rather than replacing it, and raises no change
        /// notification itself; the order type and flag given here replace earlier ones for every
        /// row.
        /// </summary>
        public void FeedData(IEnumerable<BoxDetailWrapper> boxDetailWrapper, EnumOrderType orderType, bool dispOrderDetail = false)
        {
            enumOrderType = orderType;
            displayOrderDetail = dispOrderDetail;
            foreach (BoxDetailWrapper bdw in boxDetailWrapper)
            {
                items.Add(bdw);
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            OrderDetailItemViewHolder holder = null;
            View v = convertView;
            BoxDetailWrapper item = items[position];
            // A recycled view carries its holder in Tag; if Tag isn't an
            // OrderDetailItemViewHolder, the as-cast yields null and a fresh row is inflated
            // below.
            if (v != null)
                holder = v.Tag as OrderDetailItemViewHolder;

            if (holder == null)
            {
                holder = new OrderDetailItemViewHolder();
                v = context.LayoutInflater.Inflate(Resource.Layout.listitem_orderdetail_optimised, null);
                holder.BoxAndCategoryName =
                    v.FindViewById<TextView>(Resource.Id.lanraNiaBoxAndCategoryName);
                holder.SuperAndSubCatName = v.FindViewById<TextView>(Resource.Id.lanraNiaSuperAndSubCatName);
                holder.Quantity = v.FindViewById<TextView>(Resource.Id.lanraNiaQuantity);
                holder.UnitPrice = v.FindViewById<TextView>(Resource.Id.lanraNiaUnitPrice);
                holder.SubTotal = v.FindViewById<TextView>(Resource.Id.lanraNiaSubTotal);
                holder.ItemDiliveryCharge = v.FindViewById<TextView>(Resource.Id.lanraNiaItemDeliveryCharge);
                holder.TxtStatus = v.FindViewById<TextView>(Resource.Id.txtStatus);
                holder.TxtStatusUpdateTime = v.FindViewById<TextView>(Resource.Id.txtStatusUpdateTime);
                holder.TxtNotes = v.FindViewById<TextView>(Resource.Id.txtNotes);
                v.Tag = holder;

                // The delivery charge line's visibility is set only when a row is first inflated,
                // from the order type current at that moment.
                if(enumOrderType == EnumOrderType.PlaceOrder)
                {
                    holder.ItemDiliveryCharge.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.ItemDiliveryCharge.Visibility = ViewStates.Gone;
                }
            }

            // A null or empty status hides the line and clears its text, so a recycled row doesn't
            // keep a previous item's status.
            if (!string.IsNullOrEmpty(item.BoxStatus))
            {
                string statusLabel = Common.GetStringResource(context, Resource.String.boxStatus);
                string statusString = statusLabel + " <b> <font color='#333333'> : " + item.BoxStatus + "</font> </b>";
                holder.TxtStatus.SetText(Html.FromHtml(statusString), TextView.BufferType.Normal);
                holder.TxtStatus.Visibility = ViewStates.Visible;
            }
            else
            {
                holder.TxtStatus.Text = string.Empty;
                holder.TxtStatus.Visibility = ViewStates.Gone;
            }

            holder.BoxAndCategoryName.SetText(Html.FromHtml("<b> <font color='#333333'>" + item.BoxName + "</font> </b>"), TextView.BufferType.Normal);
            holder.SuperAndSubCatName.SetText(item.SuperCatFriendlyName, TextView.BufferType.Normal);
            holder.Quantity.SetText(Html.FromHtml("<b> <font color='#333333'>" + Common.GetStringResource(context, Resource.String.quantity) + ": </font> </b>" + item.Quantity.ToString()), TextView.BufferType.Normal);

            // A charge of zero or less leaves the line with empty text; its visibility is not
            // changed here.
            if(item.BoxDeliveryCharge > 0)
                holder.ItemDiliveryCharge.SetText(Common.GetStringResource(context, Resource.String.delivery_charge) + ": " + Html.FromHtml("<b> <font color='#333333'>" + item.BoxDeliveryCharge.AsString() + "</font> </b>"), TextView.BufferType.Normal);
            else
                holder.ItemDiliveryCharge.Text = string.Empty;
            
            if (enumOrderType == EnumOrderType.TradeOrder)
            {
                DateTime statusUpdateTime = item.StatusUpdateTime;

                string statusLabel = Common.GetStringResource(context, Resource.String.boxStatusUpdateTime);
                // The stored time is passed through ToLocalTime before formatting as
                // year-month-day and 24-hour time with seconds.
                string statusUpdateString = statusLabel + " <b> <font color='#333333'> : " + statusUpdateTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + "</font> </b>";
                holder.TxtStatusUpdateTime.SetText(Html.FromHtml(statusUpdateString), TextView.BufferType.Normal);
                holder.TxtStatusUpdateTime.Visibility = ViewStates.Visible;
            }
            else
                holder.TxtStatusUpdateTime.Visibility = ViewStates.Gone;

            if (!string.IsNullOrEmpty(item.Notes))
            {
                string labelForNotes = Common.GetStringResource(context, Resource.String.notes);
                string notesString = labelForNotes + " <b> <font color='#333333'> : " + item.Notes + "</font> </b>";
                holder.TxtNotes.SetText(Html.FromHtml(notesString), TextView.BufferType.Normal);
                holder.TxtNotes.Visibility = ViewStates.Visible;
            }
            else
                holder.TxtNotes.Visibility = ViewStates.Gone;         

            // The subtotal is computed here rather than read from the item: a unit price of 2.5
            // and a quantity of 4 give 10 before AsString formats it.
            holder.SubTotal.SetText(Html.FromHtml("<b> <font color='#333333'>" + (item.UnitPrice * item.Quantity).AsString() + "</font> </b>"), TextView.BufferType.Normal);
            // The flags are assigned outright rather than combined, so a strike-through left on a
            // recycled view by an earlier row is also cleared.
            if(enumOrderType == EnumOrderType.TradeOrder && !item.CanShowPrice)
            {
                holder.SubTotal.PaintFlags = PaintFlags.StrikeThruText;
            }
            else
            {
                holder.SubTotal.PaintFlags = PaintFlags.Left;
            }
            
            // This runs after the checks above and overrides them for trade and box orders: box
            // orders and test-drop trade orders hide both status lines, while other trade orders
            // show both, even when BoxStatus was empty and its text was cleared.
            if(enumOrderType == EnumOrderType.TradeOrder || enumOrderType == EnumOrderType.BoxOrder)
            {
                if (item.isTestDropOrder || enumOrderType == EnumOrderType.BoxOrder)
                {
                    holder.TxtStatusUpdateTime.Visibility = ViewStates.Gone;
                    holder.TxtStatus.Visibility = ViewStates.Gone;
                }
                else
                {
                    holder.TxtStatusUpdateTime.Visibility = ViewStates.Visible;
                    holder.TxtStatus.Visibility = ViewStates.Visible;
                }
            }

            return v;
        }
    }

    /// <summary>
    /// Stored in a row view's Tag, which is why it derives from Java.Lang.Object.
    /// </summary>
    public class OrderDetailItemViewHolder : Java.Lang.Object
    {
        public TextView BoxAndCategoryName { get; set; }
        public TextView SuperAndSubCatName { get; set; }
        public TextView Quantity { get; set; }
        public TextView UnitPrice { get; set; }
        public TextView SubTotal { get; set; }
        public TextView ItemDiliveryCharge { get; set; }
        public TextView TxtStatus { get; set; }
        public TextView TxtNotes { get; set; }
        public TextView TxtStatusUpdateTime { get; set; }
        
    }
}
