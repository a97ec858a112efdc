namespace RalriLin.Entities
{
    /// <summary>
    /// The kind of an order or of a checkout. The shop buys from the member in a LanraNia
    /// (trade-in) order and sells to the member in a WeSell order; several names stand for the
    /// same kind, so they share a value: 0 sale, 1 trade-in, 4 drop at a store. A sale's value is
    /// also the payment id of a split payment (vouchers and another method), as the checkout
    /// compares them. The payment details screen names the drop at a store INSTORE (it loads the
    /// member's bank details, wallet and drop-off membership for it).
    /// </summary>
    public enum EnumOrderType
    {
        None = 0,
        WeSell = 0,
        We_Sell = 0,
        WeSellOrder = 0,
        Sell = 0,
        Web = 0,
        BoxOrder = 0,
        Ecommerce = 0,
        LanraNia = 1,
        LanraNiaOrder = 1,
        TradeOrder = 1,
        Buy = 1,
        BUY = 1,
        WebBuy = 1,
        PackNShip = 1,
        Drop = 4,
        DropStore = 4,
        DropOff = 4,
        Dropngo = 4,
        DropAndGo = 4,
        BuyAndSell = 5,
        PlaceOrder = 6,
        TestDrop = 7,
        Collect = 8,
        INSTORE = 4,
        Bank = 10,
        ClubcashWithdraw = 11,
        Marketplace = 12,
        ShipReceive = 13,
        Advertisement = 14,
        UK = 15,
        Ireland = 16,
        LanraNiaOnline = 17,
        EasyBuy = 18,
        EasySell = 19
    }

    /// <summary>
    /// The basket an item belongs to: 1 the trade-in basket (the shop buys), 2 the basket the
    /// shop sells from. The local database stores the number.
    /// </summary>
    public enum Mode
    {
        LanraNia = 1,
        LANRANIA = 1,
        Buy = 1,
        Live = 1,
        WeSell = 2,
        WESELL = 2,
        Sell = 2
    }

    /// <summary>
    /// Payment ids as the server numbers its payment methods (GetPaymentMethods). A trade-in is
    /// paid by voucher (1), cheque (3), PayPal (5) or bank transfer (6); a sale by PayPal (8),
    /// bitcoin (10), voucher (12), card through Barclays (18) or Worldpay (20), or split (0).
    /// The checkout names the Worldpay page's payment ApplePay: it is the sale method, besides
    /// PayPal, Barclays and voucher, that goes on to the order review (and from there to Worldpay).
    /// </summary>
    public enum EnumPaymentType
    {
        None = 0,
        Gift = 1,
        Cheque = 3,
        LanraNiaPayPal = 5,
        BankTransfer = 6,
        PayPal = 8,
        Voucher = 12,
        Barclays_Card = 18,
        ApplePay = 20
    }

    /// <summary>
    /// The payment ids that add payment data to an order (Voucher: a trade-in paid by voucher).
    /// </summary>
    public enum EnumPaymentMethod
    {
        Voucher = 1,
        Paypal = 8,
        BitCoin = 10,
        JalteNorVoucher = 12,
        Worldpay = 20
    }

    /// <summary>
    /// Named payment ids of the checkout steps; constants, as the callers switch on the int id.
    /// The order review sends a trade-in paid out by voucher (1), cheque (3), PayPal (5), bank
    /// transfer (6) or bitcoin (10) on to the result screen, where the order is placed: the
    /// payouts 3, 5 and 6 go under the names Collection, ReserveAndCollect and DropOff.
    /// </summary>
    public static class Enums
    {
        public static class OrderPaymentId
        {
            public const int PartialPaymentType = 0;
            public const int InstanceCredit = 1;
            public const int GiftCardInstanceCredit = 2;
            public const int Paypal = 8;
            public const int BitCoinPayment = 10;
            public const int Collection = 3;
            public const int ReserveAndCollect = 5;
            public const int DropOff = 6;
            public const int Barclay = 18;
            public const int WorldPay = 20;
        }

        public static class OrderType
        {
            public const EnumOrderType EasyBuy = EnumOrderType.EasyBuy;
            public const EnumOrderType EasySell = EnumOrderType.EasySell;
        }
    }

    /// <summary>
    /// How a sold item reaches the member (BasketItem.DeliveryMethodId).
    /// </summary>
    public enum EnumDeliveryMethod
    {
        Delivery = 1,
        Collection = 2,
        CollectInStore = 2,
        Other = 3
    }

    /// <summary>
    /// The delivery method id that means the item is paid and collected in a store.
    /// </summary>
    public enum EnumCheckoutOption
    {
        PayOnClickandCollect = 2
    }

    /// <summary>
    /// The basket mode of items moved between delivery and collection before the store is
    /// confirmed.
    /// </summary>
    public enum EnumStoreDeliveryMode
    {
        Temp = 3
    }

    /// <summary>
    /// A sell order's status as its details screen is told it: the order list sends the index of
    /// the group it was in (0 active, 1 completed, 2 drop-offs), the thank-you page the order's
    /// type (1 for a new sell order).
    /// </summary>
    public enum EnumOrderStatus
    {
        Requested = 0,
        NewOrder = 1,
        Voided = 2
    }

    /// <summary>
    /// The wallet kinds a member can keep an address for (ids of the payment types).
    /// </summary>
    public enum EnumWalletPaymentTypes
    {
        Paypal = 5,
        Bitcoin = 10
    }

    /// <summary>
    /// What an image shows, for the picture loader.
    /// </summary>
    public enum EnumImageType
    {
        BasketImage = 1
    }

    /// <summary>
    /// The size of a box picture (the server keeps small, medium and large ones).
    /// </summary>
    public enum ImageLoadSize
    {
        Small,
        Medium,
        Large
    }
}

namespace RalriLin.Entities.ClicknCollect
{
    /// <summary>
    /// The platform ids the server knows; the app is Android.
    /// </summary>
    public enum EnumPlatform
    {
        Android = 5
    }
}

namespace RalriLin.Entities.Response.Cart
{
    /// <summary>
    /// The payment id of PayPal in a cart.
    /// </summary>
    public enum PaymentMethodType
    {
        PayPal = 8
    }
}

namespace RalriLin.EntitiesV1
{
    /// <summary>
    /// The payment id of a voucher payout.
    /// </summary>
    public enum PaymentID
    {
        Voucher = 1
    }
}

namespace RalriLin.EntitiesV1.Content
{
    /// <summary>
    /// How the shop pays a member for a trade-in.
    /// </summary>
    public enum PaymentOption
    {
        Vouchers = 1,
        CASH = 2,
        PAYPAL = 5,
        Bank = 6,
        BITBUY = 9,
        BITCOIN = 10
    }

    /// <summary>
    /// How a member pays for a sale order.
    /// </summary>
    public enum WeSellPaymentOption
    {
        PARTIAL = 0,
        PAYPAL = 8,
        BITCOIN = 10,
        Vouchers = 12,
        Invoice = 18,
        ExternalInvoice = 20
    }

    /// <summary>
    /// How the rest of a partly voucher-paid order is paid: PayPal, or card through Barclays (18)
    /// or Worldpay (20).
    /// </summary>
    public enum PartialPaymentOption
    {
        PayPal = 8,
        Card = 18,
        Invoice = 20
    }

    /// <summary>
    /// The card payment page of a country (WeSellData.SubpaymentId), as the Barclays (iDeal,
    /// DotPay) and Worldpay (PaymentSense iDeal, Przelewy24, BillDesk) sub types number them:
    /// 1 card, 2 the Netherlands, 3 Poland, 4 India.
    /// </summary>
    public enum SubPaymentOption
    {
        Worldpay = 1,
        ParamIDeal = 2,
        PaymentSense = 2,
        ParamDotPay = 3,
        Przelewy24 = 3,
        BillDesk = 4
    }

    /// <summary>
    /// The CMS category of a content key; 5 is the app's pages, SiteStrings the site's texts.
    /// </summary>
    public enum ContentCategory
    {
        App = 5,
        SiteStrings = 6
    }
}

namespace RalriLin.EntitiesV1.OrderTracking
{
    /// <summary>
    /// The payment ids an order's payment details carry.
    /// </summary>
    public static class eJaltenorPaymentOption
    {
        public enum PaymentTypesId
        {
            paypal = 8,
            bitcoin = 10,
            prepaid = 12,
            dotpay = 18,
            worldpay = 20
        }
    }
}

namespace RalriLin.EntitiesV1.Stores
{
    /// <summary>
    /// How a sold item is fulfilled: sent, or collected in a store.
    /// </summary>
    public enum JalteNor_EcomDeliveryMethod
    {
        Void = 0,
        Delivery = 1,
        ClicknCollect = 2
    }

    /// <summary>
    /// Which list the filter values screen shows.
    /// </summary>
    public enum FilterValuesActivityType
    {
        LOAD_COMING_FROM_STORES = 1,
        LOAD_COMING_FROM_CATEGORIES = 2,
        LOAD_COMING_FROM_ATTRIBUTES = 3
    }

    /// <summary>
    /// The basket tab a click &amp; collect checkout returns to: the sale basket.
    /// </summary>
    public enum WeSellCheckOutState
    {
        WeSellOrder = 2
    }
}

namespace RalriLin.Helpers.Models
{
    /// <summary>
    /// The basket tab the basket screen opens on (the tab's index): the trade-in tab first, then
    /// the sale basket, which is the third tab when the save-for-later tab stands between them.
    /// </summary>
    public enum BasketType
    {
        Trade = 0,
        Save = 1,
        SaveforLater = 2
    }
}

namespace RalriLin.Messages
{
    /// <summary>
    /// How a basket quantity changes.
    /// </summary>
    public enum ModificationType
    {
        Add = 0,
        Increment = 1
    }
}
