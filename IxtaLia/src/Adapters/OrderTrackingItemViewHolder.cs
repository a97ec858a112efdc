/*
 * Caches the child views of one order-tracking card for a RecyclerView. A card holds three product
 * box slots, each with an image, name, category line, quantity, price and delivery status, plus
 * divider views, order id, date, total, a details button and two linear layouts. All lookups run
 * once in the constructor, so binding code can set these properties without calling FindViewById
 * again on each bind.
 */
using System;

using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace IxtaLia.Adapters
{
    /// <summary>
    /// Holds view references only; it has no binding logic of its own.
    /// </summary>
    public class OrderTrackingItemViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        //common variables
        public ImageView BoxImage1 { get; set; }

        public TextView BoxName1 { get; set; }

        public TextView BoxCatSuperCat1 { get; set; }

        public TextView Tv_deleteQuantity1 { get; set; }

        public TextView BoxPrice1 { get; set; }

        public TextView Delivery1 { get; set; }

        public TextView BoxStatus1 { get; set; }

        public View View1 { get; set; }

        public View View2 { get; set; }

        public ImageView BoxImage2 { get; set; }

        public TextView BoxName2 { get; set; }

        public TextView BoxCatSuperCat2 { get; set; }

        public TextView Tv_deleteQuantity2 { get; set; }

        public TextView BoxPrice2 { get; set; }

        public TextView Delivery2 { get; set; }

        public TextView BoxStatus2 { get; set; }

        public ImageView BoxImage3 { get; set; }

        public TextView BoxName3 { get; set; }

        public TextView BoxCatSuperCat3 { get; set; }

        public TextView Tv_deleteQuantity3 { get; set; }

        public TextView BoxPrice3 { get; set; }

        public TextView Delivery3 { get; set; }

        public TextView BoxStatus3 { get; set; }

        public View View3 { get; set; }

        public View View4 { get; set; }

        public View View5 { get; set; }

        public TextView OrderId { get; set; }

        public TextView OrderDate { get; set; }

        public TextView OrderTotal { get; set; }

        public Button OrderDetailsButton { get; set; }

        public LinearLayout LinearLayout2 { get; set; }

        public LinearLayout LinearLayout3 { get; set; }

        /// <summary>
        /// FindViewById returns null for any id missing from the inflated layout, so a property can
        /// be null if a card layout leaves out a slot.
        /// </summary>
        public OrderTrackingItemViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            BoxImage1 = itemView.FindViewById<ImageView>(Resource.Id.imageViewBoxImage1);
            BoxName1 = itemView.FindViewById<TextView>(Resource.Id.boxName1);
            BoxCatSuperCat1 = itemView.FindViewById<TextView>(Resource.Id.boxCatSuperCat1);
            Tv_deleteQuantity1 = itemView.FindViewById<TextView>(Resource.Id.tvDeleteQuantity1);
            BoxPrice1 = itemView.FindViewById<TextView>(Resource.Id.boxPrice1);
            // Each BoxStatus property reads the matching deliveryStatus id rather than an id with
            // Status in its name.
            BoxStatus1 = itemView.FindViewById<TextView>(Resource.Id.deliveryStatus1);
            // View1 and View2 belong to the first slot group, and View3 to View5 are looked up
            // with the third slot. Each property reads the view id with the same number.
            View1 = itemView.FindViewById<View>(Resource.Id.view1);
            View2 = itemView.FindViewById<View>(Resource.Id.view2);

            BoxImage2 = itemView.FindViewById<ImageView>(Resource.Id.imageViewBoxImage2);
            BoxName2 = itemView.FindViewById<TextView>(Resource.Id.boxName2);
            BoxCatSuperCat2 = itemView.FindViewById<TextView>(Resource.Id.boxCatSuperCat2);
            Tv_deleteQuantity2 = itemView.FindViewById<TextView>(Resource.Id.tvDeleteQuantity2);
            BoxPrice2 = itemView.FindViewById<TextView>(Resource.Id.boxPrice2);
            BoxStatus2 = itemView.FindViewById<TextView>(Resource.Id.deliveryStatus2);

            BoxImage3 = itemView.FindViewById<ImageView>(Resource.Id.imageViewBoxImage3);
            BoxName3 = itemView.FindViewById<TextView>(Resource.Id.boxName3);
            BoxCatSuperCat3 = itemView.FindViewById<TextView>(Resource.Id.boxCatSuperCat3);
            Tv_deleteQuantity3 = itemView.FindViewById<TextView>(Resource.Id.tvDeleteQuantity3);
            BoxPrice3 = itemView.FindViewById<TextView>(Resource.Id.boxPrice3);
            BoxStatus3 = itemView.FindViewById<TextView>(Resource.Id.deliveryStatus3);
            View3 = itemView.FindViewById<View>(Resource.Id.view3);
            View4 = itemView.FindViewById<View>(Resource.Id.view4);
            View5 = itemView.FindViewById<View>(Resource.Id.view5);

            // Header fields: OrderDate reads the tvDateTime view and OrderTotal reads
            // orderWorthTotal.
            OrderId = itemView.FindViewById<TextView>(Resource.Id.tvOrderId);
            OrderDate = itemView.FindViewById<TextView>(Resource.Id.tvDateTime);
            OrderTotal = itemView.FindViewById<TextView>(Resource.Id.orderWorthTotal);
            OrderDetailsButton = itemView.FindViewById<Button>(Resource.Id.orderDetailsButton);

            // The numbers are offset by one: LinearLayout2 reads the linearLayout id and
            // LinearLayout3 reads linearLayout2.
            LinearLayout2 = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayout);
            LinearLayout3 = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayout2);
        }
    }
}
