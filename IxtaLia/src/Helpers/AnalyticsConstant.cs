/*
 * Holds the string keys for analytics logging: AnalyticsEvents supplies event names and
 * AnalyticsParams supplies the parameter names sent with those events. Callers use these fields
 * instead of literal strings, so each key is spelled one way across the app. The string values are
 * the keys themselves and the identifiers are only compile-time names. Renaming a field therefore
 * leaves the keys unchanged, but editing a value changes the key that is emitted. Neither class
 * has an access modifier, so both are internal to this assembly.
 */
namespace IxtaLia.Helpers
{
    class AnalyticsEvents
    {
        /// <summary>
        /// The three search events differ only by input method: typed key, barcode scanner or
        /// voice.
        /// </summary>
        public const string SearchByKeyEvent = "search_by_key";
        public const string SerachByScanner = "search_by_scanner";
        public const string SerachByVoice = "search_by_voice";
        public const string ProductDetailView = "product_detail_view";

        public const string productList = "product_list_view";
        /// <summary>
        /// Basket, checkout, order review and purchase events come in pairs, one suffixed lanrania
        /// and one suffixed wesell, so a new step in that flow normally needs both variants.
        /// </summary>
        public const string AddToBaskeyLanraNia = "add_to_basket_lanrania";
        public const string AddToBasketWeSell = "add_to_basket_wesell";
        public const string AddToSaveForLater = "add_to_save_for_later";
        public const string RemoveFromSaveLater = "remove_from_save_for_later";
        public const string BeginCheckoutLanrania = "begin_checkout_lanrania";
        public const string BeginCheckoutWeSell = "begin_checkout_wesell";
        public const string OrderReviewLanraNia = "order_review_lanrania";
        public const string OrderReviewWeSell = "order_review_wesell";
        public const string EcommercePurchaseLanraNia = "ecommerce_purchase_lanrania";
        public const string EcommercePurchaseWeSell = "ecommerce_purchase_wesell";
        /// <summary>
        /// The drop-and-go purchase has its own key, and no basket, checkout or review counterpart
        /// is listed for it.
        /// </summary>
        public const string EcommercePurchaseLanraNiaDropnGo = "ecommerce_purchase_lanrania_dropngo";
        public const string AddToBackinstockAlerts = "add_to_backinstock_alerts";
        public const string RemoveFromBackinstockAlerts = "remove_from_backinstock_alerts";
        public const string SearchByCategory = "search_by_category";
        /// <summary>
        /// The two adding events record how a card was entered, scan or typing, and are separate
        /// keys from JalteNorCardAdded.
        /// </summary>
        public const string AddJaltenorCardByScan = "adding_jaltenor_card_by_scan";
        public const string AddJaltenorCardByTyping = "adding_jaltenor_card_by_typing";
        public const string shakeToDisplay = "shake_to_display_jaltenor_card";
        public const string RemoveJaltenorCard = "remove_jaltenor_card";
        public const string JalteNorCardAdded = "jaltenor_card_added";
        /// <summary>
        /// These values keep the mixed case shown, such as CTA_PDP, so the emitted key differs from
        /// the lowercase style used elsewhere.
        /// </summary>
        public const string clicknCollectBetaCTA_PDP = "clickandcollect_beta_CTA_PDP";
        public const string clicknCollectBetaCTA_StoreList = "clickandcollect_beta_CTA_StoreList";
        public const string clicknCollectBetaPopupClose = "clickandcollect_beta_popupclose";
        public const string clicknCollectBetaRequest = "clickandcollect_beta_request";
        public const string DeepLinking_URL = "deeplinking";
    }

    class AnalyticsParams
    {
        public const string SearchTerm = "search_term";
        public const string BoxId = "box_id";
        public const string BoxName = "box_name";
        public const string Quantity = "quantity";
        /// <summary>
        /// Unlike its neighbours, this field is static rather than const, so it can be reassigned
        /// at run time and cannot be used where a constant expression is required, such as a switch
        /// case label.
        /// </summary>
        public static string Items = "items";
        public const string TransactionId = "transaction_id";
        public const string Affiliation = "affiliation";
        public const string Shipping = "shipping";
        public const string Currency = "currency";
        public const string SellPrice = "sell_price";
        public const string CashPrice = "cash_price";
        public const string CategoryName = "category_name";
        public const string SuperCategoryName = "supercat_name";
        public const string ExchangePrice = "exchange_price";
        public const string TotalSellCost = "total_sell_cost";
        public const string DeliveryCharges = "delivery_charges";
        public const string SellCost = "sell_cost";
        public const string TotalCashAmount = "total_cash_amount";
        public const string TotalVoucherAmount = "total_voucher_amount";
        public const string payment_id = "payment_id";
        public const string payment_name = "payment_name";
        public const string Cat_id = "category_id";
        public const string Super_cat_id = "supercat_id";
        public const string ProductLine_name = "productline_name";
        public const string ProductLine_id = "productline_id";
        public const string Store_id = "store_id";
        /// <summary>
        /// The identifier says Box_amount, but the key sent is plain "amount".
        /// </summary>
        public const string Box_amount = "amount";
        public const string Delivery_MethodId = "delivery_MethodId";
        public const string Delivery_Method = "delivery_method";
        public const string StoreName = "store_name";
        /// <summary>
        /// This key is separate from Store_id ("store_id"), so the same store can be logged under
        /// two different names depending on which field a caller picks.
        /// </summary>
        public const string StoreId = "ClicknCollect_storeId";
        public const string FallbackMethodId = "ClicknCollect_fallbackMethodId";
        /// <summary>
        /// Delivery and collection are reported as parallel count and total pairs.
        /// </summary>
        public const string DeliveryCount = "delivery_count";
        public const string CollectionCount = "collection_count";
        public const string totalDeliveryAmount = "total_delivery_amount";
        public const string totalCollectionAmount = "total_collection_amount";
        public const string Screen_Name = "screen_name";
        public const string Search_Text = "search_text";
        public const string url_logged = "url";
        public const string Blog_id = "blog_id";
        public const string Referrer = "referrer";
        /// <summary>
        /// The last four keys use camelCase values rather than the snake_case used above.
        /// </summary>
        public const string AttributesData = "attributesData";
        public const string InStockOnline = "inStockOnline";
        public const string StoreDetail = "storeDetail";
        public const string Store = "store";

    }
}
