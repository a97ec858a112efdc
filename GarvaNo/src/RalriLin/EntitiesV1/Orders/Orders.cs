using System;
using System.Collections.Generic;
using RalriLin.Entities;
using RalriLin.EntitiesV1.Checkout.OrderTracking;
using RalriLin.EntitiesV1.OrderTracking;

namespace RalriLin.Messages.OrderTracking
{
    /// <summary>
    /// A page of a member's orders, by kind (trade-in, sale, drop); the lists can be added to.
    /// </summary>
    public class MemberOrderData
    {
        public List<RalriLin.EntitiesV1.MemberOrder> LanraniaOrders { get; set; }
        public List<RalriLin.EntitiesV1.MemberOrder> WesellOrders { get; set; }
        public List<RalriLin.EntitiesV1.MemberOrder> DropOrders { get; set; }
        public int TotalWesellOrders { get; set; }
    }
}

namespace RalriLin.EntitiesV1
{
    /// <summary>
    /// An order of the order list: its number, kind, date, status, total and lines.
    /// TrackingStatus is "active" or "completed".
    /// </summary>
    public class MemberOrder
    {
        public int WebOrderNumber { get; set; }
        public string TrackingStatus { get; set; }
        public EnumOrderType OrderType { get; set; }
        public DateTime Date { get; set; }
        public string OrderStatus { get; set; }
        public decimal TotalOrderAmount { get; set; }
        public List<OrderInfo> OrderInfo { get; set; }
    }
}

namespace RalriLin.EntitiesV1.Checkout.OrderTracking
{
    /// <summary>
    /// A line of an order in the order list.
    /// </summary>
    public class OrderInfo
    {
        public string BoxName { get; set; }
        public int Quantity { get; set; }
        public decimal SellPrice { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public OrderImage Image { get; set; }
        public List<string> ImageNames { get; set; }
        public bool IsImageTypeInternal { get; set; }
        public int DeliveryMethodId { get; set; }
        public int CollectionStoreId { get; set; }
        public string CollectionStoreName { get; set; }
    }

    public class OrderImage
    {
        public string small { get; set; }
        public string medium { get; set; }
        public string large { get; set; }
    }

    /// <summary>
    /// The store a sale order is collected from.
    /// </summary>
    public class CollectionStoreInfo
    {
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string Postcode { get; set; }
        public RalriLin.EntitiesV1.Stores.Timings StoreTiming { get; set; }
    }

    /// <summary>
    /// The address a sale order is sent to.
    /// </summary>
    public class WeSellAddressInfo
    {
        public string CustomerName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }
    }
}

namespace RalriLin.EntitiesV1.OrderTracking
{
    /// <summary>
    /// A sale order's details: the order with its lines, its payments, its parcels and the
    /// delivery charge.
    /// </summary>
    public class WeSellOrderDetailsData
    {
        public WeSellOrderDetails WeSellOrderDetails { get; set; }
        public List<PaymentDetail> PaymentDetails { get; set; }
        public List<TrackingDetail> TrackingDetails { get; set; }
        public decimal DeliveryCharge { get; set; }
    }

    public class WeSellOrderDetails
    {
        public DateTime OrderDate { get; set; }
        public string PaymentTypeName { get; set; }
        public string OrderStatus { get; set; }
        public decimal Amount { get; set; }
        public CollectionStoreInfo CollectionStoreInfo { get; set; }
        public WeSellAddressInfo WesellAddressInfo { get; set; }
        public List<WeSellOrderBox> WeSellOrderBoxes { get; set; }
    }

    /// <summary>
    /// A line of a sale order; DeliveryMethod 1 is sent, 2 collected (with its collection status
    /// and expiry).
    /// </summary>
    public class WeSellOrderBox
    {
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public string CategoryName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public string SuperCatName { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public int Quantity { get; set; }
        public decimal SellPrice { get; set; }
        public decimal ItemDeliveryCharge { get; set; }
        public int DeliveryMethod { get; set; }
        public string CollectionStatus { get; set; }
        public DateTime CollectionExpiryTime { get; set; }
        public RalriLin.EntitiesV1.Boxes.ImageUrls ImageUrl { get; set; }
        public List<string> ImageNames { get; set; }
        public bool IsImageTypeInternal { get; set; }
    }

    /// <summary>
    /// A payment of an order (its payment id, name, reference and amounts).
    /// </summary>
    public class PaymentDetail
    {
        public int PaymentId { get; set; }
        public string PaymentTypeName { get; set; }
        public string PaymentReference { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal AmountActual { get; set; }
        public decimal LastBitcoinConversionRate { get; set; }
    }

    /// <summary>
    /// A parcel of an order and where to follow it.
    /// </summary>
    public class TrackingDetail
    {
        public string TrackingNumber { get; set; }
        public int DeliveryMethod { get; set; }
        public string TrackingLink { get; set; }
    }

    /// <summary>
    /// A trade-in order's details, read late-bound by the order screen: whether its address can
    /// still change (CanUpdateAddress 0 = no), the address, payment, donation, drop store,
    /// bitcoin rates and the boxes with their grading status and price.
    /// </summary>
    public class LanraNiaOrderDetails
    {
        public int CanUpdateAddress { get; set; }
        public Address AddressInfo { get; set; }
        public DateTime Date { get; set; }
        public string PaymentType { get; set; }
        public string CharityName { get; set; }
        public decimal DonationAmount { get; set; }
        public int DropStoreId { get; set; }
        public string DropStoreName { get; set; }
        public bool ShowBitcoinDisclaimer { get; set; }
        public LanraNiaOrderBitcoinInfo BitcoinInfo { get; set; }
        public List<LanraNiaOrderBox> LanraniaOrderBoxes { get; set; }
    }

    public class LanraNiaOrderBitcoinInfo
    {
        public decimal LastConversionRate { get; set; }
        public decimal AmountActual { get; set; }
        public int ExchangeRateDays { get; set; }
        public decimal CurrentConversionRate { get; set; }
    }

    public class LanraNiaOrderBox
    {
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public string Status { get; set; }
        public string SuperCatFriendlyName { get; set; }
        public string CategoryFriendlyName { get; set; }
        public decimal Price { get; set; }
        public decimal OriginalPrice { get; set; }
        public bool CanShowPrice { get; set; }
        public string Notes { get; set; }
        public DateTime StatusUpdateTime { get; set; }
    }
}
