/*
 * Records app usage and checkout activity as named analytics events. A single shared helper comes
 * from GetInstance, which also re-runs the inherited InitializeAnalytics with the given activity
 * on every call. Each Log method packs its arguments, or values read from the shared
 * IxtaLialication.Current state, into an Android Bundle under fixed keys, then passes it with a
 * fixed event name to the inherited WriteEvent. Money fields are tagged with a currency code that
 * GetCurrencyCode derives from the current country code. Every Log method swallows any exception,
 * so a missing product, basket or setting drops that one event and does not fail the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using IxtaLia.Helpers.Models;
using RalriLin.Entities;
using Firebase.Analytics;
using Firebase.Messaging;
using Java.Lang;

namespace IxtaLia.Helpers.AppAnalytics
{
    public class AnalyticsHelper : BaseAnalyticsHelper
    {
        /// <summary>
        /// Lazily created shared instance. This class declares no other fields, so every caller
        /// works through the same object.
        /// </summary>
        static AnalyticsHelper instance;
        /// <summary>
        /// InitializeAnalytics runs before the null check, so it runs with each caller's activity
        /// and not only on first creation. The helper object itself is built once and then reused.
        /// </summary>
        public static AnalyticsHelper GetInstance(Activity activity)
        {
            InitializeAnalytics(activity);
            if (instance == null)
            {
                instance = new AnalyticsHelper();
            }
            return instance;
        }

        /// <summary>
        /// Logs a typed search term under search_term. The term is stored as given, including null
        /// or empty. Because the catch is empty, a failure here is never seen by the caller.
        /// </summary>
        public void LogEventSearch(string search)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("search_term", search);
                WriteEvent("search_by_key", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Same payload shape as LogEventSearch. Only the event name differs.
        /// </summary>
        public void LogEventSearchByScanner(string search)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("search_term", search);
                WriteEvent("search_by_scanner", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Same payload shape as the other search events. Only the event name marks it as a voice
        /// search.
        /// </summary>
        internal void LogEventSearchByVoice(string search)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("search_term", search);
                WriteEvent("search_by_voice", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Sends all three prices of the product. Each decimal price is converted to double before
        /// it is stored in the Bundle, so very precise decimal values may be rounded. A null
        /// product throws on the first property access, and the event is skipped.
        /// </summary>
        internal void LogEventProductDetailView(Product product)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("box_id", product.BoxId);
                bundle.PutDouble("sell_price", (double)product.SellPrice);
                bundle.PutDouble("cash_price", (double)product.CashPrice);
                bundle.PutDouble("exchange_price", (double)product.ExchangePrice);
                // The currency comes from the app-wide country code at call time, not from the
                // product.
                bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                WriteEvent("product_detail_view", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Sign-in and sign-up always report the method as email. No argument can change this.
        /// </summary>
        internal void LogEventUserSignIn()
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("method", "email");
                WriteEvent("login", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        internal void LogEventUserSignUp()
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("method", "email");
                WriteEvent("sign_up", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// The share event stores the box id under item_id, unlike the box_id key used by the other
        /// product events.
        /// </summary>
        internal void LogEventProductShare(Product product)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("item_id", product.BoxId);
                bundle.PutString("box_name", product.BoxName);
                bundle.PutString("category_name", product.CategoryName);
                bundle.PutString("supercat_name", product.SuperCatName);
                WriteEvent("share", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// The names come from the arguments, while the three ids come from the category, and
        /// nothing checks that they match. A null category throws, and the event is skipped.
        /// </summary>
        internal void LogEventCategorySearch(Category category, string SuperCatName, string ProductLineName)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("supercat_name", SuperCatName);
                bundle.PutInt("supercat_id", category.SuperCatId);
                bundle.PutString("productline_name", ProductLineName);
                bundle.PutInt("productline_id", category.ProductLineId);
                bundle.PutString("category_name", category.CategoryFriendlyName);
                bundle.PutInt("category_id", category.CategoryId);
                WriteEvent("search_by_category", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Add and remove alert events carry only the box id, so the two can be paired by box id
        /// and event name.
        /// </summary>
        internal void LogAddEventInstockAlert(string boxId)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("box_id", boxId);
                WriteEvent("add_to_backinstock_alerts", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        internal void LogRemoveEventInstockAlert(string boxId)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("box_id", boxId);
                WriteEvent("remove_from_backinstock_alerts", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Quantity is fixed at 1 whatever the product. Both the cash and exchange prices are sent,
        /// and this event records no choice between them.
        /// </summary>
        internal void LogEventAddToBasketLanraNia(Product product)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("box_id", product.BoxId);
                bundle.PutInt("quantity", 1);
                bundle.PutDouble("cash_price", (double)product.CashPrice);
                bundle.PutDouble("exchange_price", (double)product.ExchangePrice);
                bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                WriteEvent("add_to_basket_lanrania", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// The WeSell basket event sends only the sell price, with quantity fixed at 1.
        /// </summary>
        internal void LogEventAddToBasketWeSell(Product product)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                bundle.PutString("box_id", product.BoxId);
                bundle.PutInt("quantity", 1);
                bundle.PutDouble("sell_price", (double)product.SellPrice);
                WriteEvent("add_to_basket_wesell", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// A currency code is sent even though the event contains no amount.
        /// </summary>
        internal void LogEventAddToSaveForLater(string boxId)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                bundle.PutString("box_id", boxId);
                WriteEvent("add_to_save_for_later", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        internal void LogEventRemoveFromSaveForLater(string boxId)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                bundle.PutString("box_id", boxId);
                WriteEvent("remove_from_save_for_later", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// The cash and voucher totals are sent side by side, each converted from decimal to
        /// double.
        /// </summary>
        public void LogEventBeginCheckoutLanraNia()
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                bundle.PutDouble("total_cash_amount", (double)IxtaLialication.Current.CheckoutData.Basket.TotalCashAmount);
                bundle.PutDouble("total_voucher_amount", (double)IxtaLialication.Current.CheckoutData.Basket.TotalVoucherAmount);
                WriteEvent("begin_checkout_lanrania", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// The three WeSell amounts are sent exactly as read from the basket. Nothing here adds
        /// them together.
        /// </summary>
        public void LogEventBeginCheckoutWeSell()
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                bundle.PutDouble("total_sell_cost", (double)IxtaLialication.Current.CheckoutData.Basket.TotalSellCost);
                bundle.PutDouble("sell_cost", (double)IxtaLialication.Current.CheckoutData.Basket.SellCost);
                bundle.PutDouble("delivery_charges", (double)IxtaLialication.Current.CheckoutData.Basket.DeliveryCharge);
                WriteEvent("begin_checkout_wesell", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// paymentId picks the price sent for each line. A value of 1 sends exchange_price, and any
        /// other value, including 0 or a negative number, sends cash_price. Example: paymentId 1
        /// and a line with ExchangePrice 12.50 and Quantity 2 produce box_id, box_name,
        /// exchange_price 12.5, currency and quantity 2 for that line.
        /// </summary>
        public void LogEventOrderReviewLanraNia(int paymentId)
        {
            try
            {
                IList<IParcelable> items = new List<IParcelable>();
                // All checkout and order methods read the shared IxtaLialication.Current checkout
                // basket at call time. They must run before the basket is cleared or replaced. An
                // empty basket logs an empty items list. A null basket throws, and the catch skips
                // the event.
                for (int i = 0; i < IxtaLialication.Current.CheckoutData.Basket.BasketItems.Count; i++)
                {
                    // Each basket line becomes its own Bundle. A Bundle is parcelable, so it can
                    // go into the items list.
                    var parcelable = new Bundle();
                    parcelable.PutString("box_id", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxId);
                    parcelable.PutString("box_name", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxName);
                    if (paymentId == 1)
                    {
                        parcelable.PutDouble("exchange_price", (double)IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].ExchangePrice); 
                    }
                    else
                    {
                        parcelable.PutDouble("cash_price", (double)IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].CashPrice);
                    }
                    parcelable.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                    parcelable.PutLong("quantity", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].Quantity);
                    items.Add(parcelable);
                }
                var bundle = new Bundle();
                // items holds one Bundle per basket line, in basket order. paymentId is widened to
                // long for payment_id.
                bundle.PutParcelableArrayList("items", items);
                bundle.PutLong("payment_id", paymentId);
                WriteEvent("order_review_lanrania", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Works like the LanraNia review but always sends sell_price for each line. Here paymentId
        /// is only recorded and is not used to pick prices.
        /// </summary>
        public void LogEventOrderReviewWeSell(int paymentId)
        {
            try
            {
                IList<IParcelable> items = new List<IParcelable>();
                for (int i = 0; i < IxtaLialication.Current.CheckoutData.Basket.BasketItems.Count; i++)
                {
                    var parcelable = new Bundle();
                    parcelable.PutString("box_id", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxId);
                    parcelable.PutString("box_name", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxName);
                    parcelable.PutDouble("sell_price", (double)IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].SellPrice);
                    parcelable.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                    parcelable.PutLong("quantity", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].Quantity);
                    items.Add(parcelable);
                }
                var bundle = new Bundle();
                bundle.PutParcelableArrayList("items", items);
                bundle.PutLong("payment_id", paymentId);
                WriteEvent("order_review_wesell", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Builds the WeSell purchase event from one item Bundle per basket line plus the order
        /// totals. When click and collect is enabled, it also adds delivery and collection
        /// breakdowns that are added up while walking the lines.
        /// </summary>
        public void LogEventEcommercePurchaseWeSell()
        {
            try
            {
                IList<IParcelable> items = new List<IParcelable>();
                // deliveryMethod becomes true if at least one line is for delivery. The two
                // decimals add up amounts for delivery lines and for collection lines.
                var deliveryMethod = false;
                var deliverMethodIdDelivery = 0.0M;
                var deliverMethodIdCollection = 0.0M;
                for (int i = 0; i < IxtaLialication.Current.CheckoutData.Basket.BasketItems.Count; i++)
                {
                    var parcelable = new Bundle();
                    parcelable.PutString("box_id", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxId);
                    parcelable.PutString("box_name", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxName);
                    parcelable.PutDouble("sell_price", (double)IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].SellPrice);
                    parcelable.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                    parcelable.PutLong("quantity", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].Quantity);
                    // Delivery fields are added to a line only when this setting is on. With the
                    // setting off, lines carry no delivery keys and the order skips the breakdown
                    // below.
                    if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                    {
                        //0 - Not selected, 1- Delivery, 2 - Click and Collect
                        if (IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].DeliveryMethodId == 1)
                        {
                            deliveryMethod = true;
                            // Delivery lines add price times quantity. Example: lines of 10.00 x 2
                            // and 5.00 x 1, both with method 1, give 25.00.
                            deliverMethodIdDelivery += (IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].SellPrice*IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].Quantity);                 
                        }
                        else if (IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].DeliveryMethodId == 2)
                        {
                            // Collection lines add SellPrice once per line, without multiplying by
                            // Quantity.
                            deliverMethodIdCollection += IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].SellPrice;
                        }
                        parcelable.PutLong("delivery_MethodId", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].DeliveryMethodId);
                        // Any method id other than 1, including 0 for not selected, is labelled
                        // collection.
                        parcelable.PutString("delivery_method", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].DeliveryMethodId == 1 ? "delivery" : "collection");
                    }
                    items.Add(parcelable);
                }
                var bundle = new Bundle();
                // The key here is the AnalyticsParams.Items constant, while the review events use
                // the literal key items.
                bundle.PutParcelableArrayList(AnalyticsParams.Items, items);
                // The transaction id comes from WeSellData.WebOrderNumber. A null WeSellData
                // throws, and the event is skipped.
                bundle.PutString("transaction_id", IxtaLialication.Current.CheckoutData.WeSellData.WebOrderNumber.ToString() ?? "");
                // affiliation carries the raw country code, or an empty string when the code is
                // null.
                bundle.PutString("affiliation", IxtaLialication.Current.CountryCode ?? "");
                bundle.PutDouble("sell_cost", (double)IxtaLialication.Current.CheckoutData.Basket.SellCost);
                bundle.PutDouble("shipping", (double)IxtaLialication.Current.CheckoutData.Basket.DeliveryCharge);
                bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                bundle.PutDouble("total_sell_cost", (double)IxtaLialication.Current.CheckoutData.Basket.TotalSellCost);
                // value repeats total_sell_cost, so the order amount is also under the generic
                // key.
                bundle.PutDouble("value", (double)IxtaLialication.Current.CheckoutData.Basket.TotalSellCost);
                if (IxtaLialication.Current.AppSettings.IsClickandCollectEnabled)
                {
                    // delivery_count is 0 or 1. It shows whether any line was for delivery, not
                    // how many were.
                    bundle.PutDouble("delivery_count", deliveryMethod ? 1 : 0);
                    // Collection fields are sent only when a store is chosen. With no store,
                    // collection_count is 0 and no store name, ids or collection amount are sent.
                    if (IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null)
                    {
                        bundle.PutDouble("collection_count", IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store != null ? 1 : 0);
                        bundle.PutString("store_name", IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreName??"");
                        // The store id and the fallback method id are stored as doubles.
                        bundle.PutDouble("ClicknCollect_storeId", IxtaLialication.Current.CheckoutData.ClicknCollectStoreDetails.Store.StoreId);
                        bundle.PutDouble("ClicknCollect_fallbackMethodId", IxtaLialication.Current.CheckoutData.ClicknCollectDeliveryFallbackMethodId);
                        bundle.PutDouble("total_collection_amount", (double)deliverMethodIdCollection);
                    } else {
                        bundle.PutDouble("collection_count", 0);
                    }
                    // Adds the basket delivery charge to the sum of the delivery lines. Continuing
                    // the example, 25.00 plus a charge of 3.50 gives 28.5. This is sent whenever
                    // click and collect is enabled, so with no delivery lines it holds the charge
                    // alone.
                    bundle.PutDouble("total_delivery_amount", (double)(deliverMethodIdDelivery + IxtaLialication.Current.CheckoutData.Basket.DeliveryCharge));
                    
                }
                WriteEvent("ecommerce_purchase_wesell", bundle);
               
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Unlike the review event, this reads CheckoutData.PaymentId and takes no payment
        /// argument. That value picks both the price sent for each line and the order total. A
        /// PaymentId of 1 sends exchange prices and the voucher total, and any other value sends
        /// cash prices and the cash total.
        /// </summary>
        public void LogEventEcommercePurchaseLanraNia(int webOrderNumber)
        {
            try
            {
            IList<IParcelable> items = new List<IParcelable>();
            for (int i = 0; i < IxtaLialication.Current.CheckoutData.Basket.BasketItems.Count; i++)
            {
                var parcelable = new Bundle();
                parcelable.PutString("box_id", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxId);
                parcelable.PutString("box_name", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxName);
                if (IxtaLialication.Current.CheckoutData.PaymentId == 1)
                {
                    parcelable.PutDouble("exchange_price", (double)IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].ExchangePrice);
                }
                else
                {
                    parcelable.PutDouble("cash_price", (double)IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].CashPrice);
                }
                parcelable.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                parcelable.PutLong("quantity", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].Quantity);

                items.Add(parcelable);
            }
            var bundle = new Bundle();
            bundle.PutParcelableArrayList(AnalyticsParams.Items, items);
                // transaction_id is the passed order number as text. For example, 1234 becomes
                // "1234".
                bundle.PutString("transaction_id", webOrderNumber.ToString() ?? "");
                bundle.PutString("affiliation", IxtaLialication.Current.CountryCode ?? "");
            // The same PaymentId test used for the lines decides which total is sent, so the line
            // prices and the total always come from the same payment type.
            if (IxtaLialication.Current.CheckoutData.PaymentId == 1)
            {
                bundle.PutDouble("total_voucher_amount", (double)IxtaLialication.Current.CheckoutData.Basket.TotalVoucherAmount);
                    // value mirrors the chosen total, so one key holds the order amount whichever
                    // payment was used.
                    bundle.PutDouble("value", (double)IxtaLialication.Current.CheckoutData.Basket.TotalVoucherAmount);
                }
            else
            {
                bundle.PutDouble("total_cash_amount", (double)IxtaLialication.Current.CheckoutData.Basket.TotalCashAmount);
                    bundle.PutDouble("value", (double)IxtaLialication.Current.CheckoutData.Basket.TotalCashAmount);
                }
            bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                WriteEvent("ecommerce_purchase_lanrania", bundle);
               
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// The payload matches LogEventEcommercePurchaseLanraNia exactly. Only the event name
        /// differs.
        /// </summary>
        public void LogEventEcommercePurchaseLanraNiaDropnGo(int webOrderNumber)
        {
            try
            {

                IList<IParcelable> items = new List<IParcelable>();
                for (int i = 0; i < IxtaLialication.Current.CheckoutData.Basket.BasketItems.Count; i++)
                {
                    var parcelable = new Bundle();
                    parcelable.PutString("box_id", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxId);
                    parcelable.PutString("box_name", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].BoxName);
                    if (IxtaLialication.Current.CheckoutData.PaymentId == 1)
                    {
                        parcelable.PutDouble("exchange_price", (double)IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].ExchangePrice);
                    }
                    else
                    {
                        parcelable.PutDouble("cash_price", (double)IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].CashPrice);
                    }
                    parcelable.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                    parcelable.PutLong("quantity", IxtaLialication.Current.CheckoutData.Basket.BasketItems[i].Quantity);

                    items.Add(parcelable);
                }
                var bundle = new Bundle();
                bundle.PutParcelableArrayList(AnalyticsParams.Items, items);
                bundle.PutString("transaction_id", webOrderNumber.ToString() ?? "");
                bundle.PutString("affiliation", IxtaLialication.Current.CountryCode ?? "");
                if (IxtaLialication.Current.CheckoutData.PaymentId == 1)
                {
                    bundle.PutDouble("total_voucher_amount", (double)IxtaLialication.Current.CheckoutData.Basket.TotalVoucherAmount);
                    bundle.PutDouble("value", (double)IxtaLialication.Current.CheckoutData.Basket.TotalVoucherAmount);
                }
                else
                {
                    bundle.PutDouble("total_cash_amount", (double)IxtaLialication.Current.CheckoutData.Basket.TotalCashAmount);
                    bundle.PutDouble("value", (double)IxtaLialication.Current.CheckoutData.Basket.TotalCashAmount);
                }
                bundle.PutString("currency", GetCurrencyCode(IxtaLialication.Current.CountryCode));
                WriteEvent("ecommerce_purchase_lanrania_dropngo", bundle);

            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Maps a country code to a currency code. Callers pass the country code even though the
        /// parameter is named countryName. Matching is exact and case-sensitive: "ES" gives EUR,
        /// but "es", null, or any code not listed, such as "US", falls through to the default GBP.
        /// </summary>
        public string GetCurrencyCode(string countryName)
        {
            switch (countryName)
            {
                case "GB": //United Kingdom
                    return "GBP";
                case "ES": //Spain
                    return "EUR";
                case "IE": //Ireland
                    return "EUR";
                case "IN"://India
                    return "INR";
                case "IC":
                    return "EUR";
                case "PT"://Portugal
                    return "EUR";
                case "NL"://Netherland
                    return "EUR";
                case "AU":
                    return "AUD";
                case "MX"://Mexico
                    return "MXN";
                case "IT"://Italy
                    return "EUR";
                default:
                    return "GBP";

            }
        }

        /// <summary>
        /// Sends an event with an empty Bundle under whatever name the caller passes. The name is
        /// not checked here.
        /// </summary>
        public void LogEventByEventName(string eventname)
        {
            try
            {
                var bundle = new Bundle();
                WriteEvent(eventname, bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        internal void LogEventClicknCollectBetaCTA_PDP(string boxId)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("box_id", boxId);
                WriteEvent("clickandcollect_beta_CTA_PDP", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// The store-list and popup-close variants add the store id as an int next to the box id.
        /// </summary>
        internal void LogEventClicknCollectBetaCTA_StoreList(string boxId,int store_id)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("box_id", boxId);
                bundle.PutInt("store_id", store_id);
                WriteEvent("clickandcollect_beta_CTA_StoreList", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        internal void LogEventClicknCollectBetaPopupClose(string boxId, int store_id)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("box_id", boxId);
                bundle.PutInt("store_id", store_id);
                WriteEvent("clickandcollect_beta_popupclose", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// A null clicknCollectData throws, and the event is skipped. WesellPrice is sent as
        /// amount.
        /// </summary>
        internal void LogEventClicknCollectBetaRequest(ClicknCollectBeta clicknCollectData)
        {
            try
            {
                var bundle = new Bundle();
                bundle.PutString("box_id", clicknCollectData.BoxId);
                bundle.PutInt("store_id", clicknCollectData.CollectionBetaStoreId);
                bundle.PutDouble("amount", clicknCollectData.WesellPrice);
                WriteEvent("clickandcollect_beta_request", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Copies selected query parameters from a deep link into the event. Some keys are renamed,
        /// such as id to box_id, stext to search_text, categoryIds to category_id and superCatId to
        /// supercat_id. Others keep their names, and any parameter not listed is ignored.
        /// </summary>
        internal void LogEventDeepLinking(System.Uri uri, string screenName)
        {
            try
            {
                var bundle = new Bundle();

                // ParseQueryString URL-decodes the values. A repeated key gives its values joined
                // by commas, so ?id=1&id=2 gives box_id "1,2". A null uri throws, and the event is
                // skipped.
                var collection = System.Web.HttpUtility.ParseQueryString(uri.Query);
                foreach (var key in collection.AllKeys.ToList())
                {
                    // The switch is case-sensitive, so a parameter spelled Id is dropped. A query
                    // part with no '=' has a null key, which matches no case.
                    switch (key)
                    {
                        case "id":
                            bundle.PutString("box_id", collection.Get("id"));
                            break;
                        case "stext":
                            bundle.PutString("search_text", collection.Get("stext"));
                            break;
                        case "categoryName":
                            bundle.PutString("category_name", collection.Get("categoryName"));
                            break;
                        case "categoryIds":
                            bundle.PutString("category_id", collection.Get("categoryIds"));
                            break;
                        case "referrer":
                            bundle.PutString("referrer", collection.Get("referrer"));
                            break;
                        case "superCatId":
                            bundle.PutString("supercat_id", collection.Get("superCatId"));
                            break;
                        case "attributesData":
                            bundle.PutString("attributesData", collection.Get("attributesData"));
                            break;
                        case "inStockOnline":
                            bundle.PutString("inStockOnline", collection.Get("inStockOnline"));
                            break;
                        case "storeDetail":
                            bundle.PutString("storeDetail", collection.Get("storeDetail"));
                            break;
                        case "store":
                            bundle.PutString("store", collection.Get("store"));
                            break;
                    }
                }
                // screen_name is added after the query parameters, so it is always present, even
                // when the link has no query.
                bundle.PutString("screen_name", screenName);
                WriteEvent("deeplinking", bundle);
            }
            catch (System.Exception ex)
            {

            }
        }
    }
}
