/*
 * Makes a span of text open an order-details screen when tapped, passing the web order number,
 * user ID, order type and a public status label as intent extras. The constructor fixes the status
 * label once from the order type. OnClick picks the target screen from the order type and the
 * app's click-and-collect setting, and that setting is read at tap time, not at construction.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using IxtaLia.Helpers;
using IxtaLia.Helpers.Models;
using RalriLin.Entities;
using System;

namespace IxtaLia.Activities.Checkout
{
    class ClickableSpanText: ClickableSpan
    {
        private Activity activityInstance;
        private int userID;
        private EnumOrderType enumOrderType;
        private int webOrderID;
        private string orderStatusPublic;

        public ClickableSpanText(Activity activityInstance,int userID, EnumOrderType enumOrderType,int webOrderID)
        {
            this.activityInstance = activityInstance;
            this.userID = userID;
            this.enumOrderType = enumOrderType;
            this.webOrderID = webOrderID;

            // WeSell orders get the Picked string as their public status and every other order
            // type gets the accepted string, looked up once from the activity's resources.
            if (enumOrderType == EnumOrderType.WeSell)
                orderStatusPublic = Common.GetStringResource(activityInstance, Resource.String.Picked);
            else
                orderStatusPublic = Common.GetStringResource(activityInstance, Resource.String.OrderTypeStatusPublicAccepted);

        }

        /// <summary>
        /// WeSell orders open the WeSell details screen only when click and collect is enabled;
        /// everything else opens the LanraNia details screen.
        /// </summary>
        public override void OnClick(View widget)
        {
            Intent intent;
            if (enumOrderType == EnumOrderType.WeSell)
            {
                if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                {
                    intent = new Intent(Android.App.Application.Context, typeof(Activities.OrderTracking.WeSellOrderDetailsActivity));
                }
                else
                {
                    intent = new Intent(Android.App.Application.Context, typeof(Activities.OrderTracking.LanraNiaOrderDetailsActivity));
                }
            }
            else
            {
                intent = new Intent(Android.App.Application.Context, typeof(Activities.OrderTracking.LanraNiaOrderDetailsActivity));
            }
            
            intent.PutExtra("WebOrderNumber", webOrderID);
            intent.PutExtra("UserID", userID);
            intent.PutExtra("OrderType", Convert.ToInt32(enumOrderType));
            // OrderStatus comes from the checkout data's current order type at tap time, not from
            // this span's own enumOrderType field, so the two extras can differ.
            intent.PutExtra("OrderStatus", Convert.ToInt32(IxtaLialication.Current.CheckoutData.OrderType));
            intent.PutExtra("OrderStatusPublic", orderStatusPublic);
            // This flag tells the receiving screen that it was opened from this thank-you link.
            intent.PutExtra("isFromThankYou", true);           
            activityInstance.StartActivity(intent);
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);
            // The base call applies the default link paint; only the underline is then removed, so
            // the link colour is kept.
            ds.UnderlineText = false;
        }
    }
}
