/*
 * Caches a payment row's views: the outer layout, the payment-type image, the amount text and its
 * icon.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Java.Lang;
using Square.Picasso;
using RalriLin.Entities;
using RalriLin.EntitiesV1;
using IxtaLia.Helpers;
using Android.Graphics;

namespace IxtaLia
{
    public class PaymentMethodViewHolder : Java.Lang.Object
    {
        public LinearLayout ActualPaymentLinearLayout { get; set; }
        public ImageView PaymentTypeImage { get; set; }
        public TextView Amount { get; set; }
        public ImageView AmountIcon { get; set; }

    }
}
